/*
 * Plays sound effects by rotating through a list of audio sources and passes music and effect
 * volume changes to an audio mixer, also storing them in the game settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : SingletonDDOL<AudioManager>
{
    [Header("References")]
    public AudioSource musicSource;
    
    [SerializeField]
    private AudioMixer audioMixer;
    [SerializeField]
    private List<AudioSource> sfxSources = new();
    
    [Header("Private")]
    private int currentSourceIndex = 0;
    
    public override void Init()
    {
        
    }

    public void PlaySound(AudioClip audioClip, float volume, float pitch)
    {
        sfxSources[currentSourceIndex].clip = audioClip;
        sfxSources[currentSourceIndex].pitch = pitch;
        sfxSources[currentSourceIndex].volume = volume;
        sfxSources[currentSourceIndex].Play();

        // With three sources, successive calls use 0, 1, 2, then 0 again, reusing the oldest
        // source.
        currentSourceIndex = (currentSourceIndex + 1) % sfxSources.Count;
    }

    public void SetMusicVolume(float value)
    {
        // Exactly 0 is replaced by -80 before reaching the mixer and the settings.
        if (value == 0)
            value = -80f;
        audioMixer?.SetFloat("MusicVolume", value);
        GameManager.instance.settings.musicVolume = value;
    }

    public void SetSFXVolume(float value)
    {
        if (value == 0)
            value = -80f;
        audioMixer?.SetFloat("SFXVolume", value);
        GameManager.instance.settings.sfxVolume = value;
    }
}
