/*
 * Sets up the menu scene and starts levels from it. Init runs after GameManager sees build index 1
 * load. It clears speed-run mode, plays the menu music and shows only the main menu canvas. The
 * open and close methods swap which canvas is visible. Both ways of starting a level clear the
 * pause count and the completion flag before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : Singleton<MenuManager>
{
    [Header("Settings")]
    [SerializeField] AudioClip menuMusic;

    [Header("References")]
    public MainMenuCanvas mainMenuCanvas;
    public LevelSelectCanvas levelSelectCanvas;
    public SettingsCanvas settingsCanvas;

    public override void Init()
    {
        // Returning to the menu ends speed-run mode, so a later level entered from level select
        // restarts in place.
        SingletonDDOL<GameManager>.instance.isOnSpeedRunMode = false;

        SingletonDDOL<AudioManager>.instance.musicSource.clip = menuMusic;
        SingletonDDOL<AudioManager>.instance.musicSource.Play();

        mainMenuCanvas.SetCanvasActive(true);
        levelSelectCanvas.SetCanvasActive(false);
        settingsCanvas.SetCanvasActive(false);
        settingsCanvas.OnReset(true);

        Time.timeScale = 1;
    }

    public void OnGameQuit()
    {
        Application.Quit();
    }

    public void LoadScene(int buildIndex)
    {
        SingletonDDOL<GameManager>.instance.runStats.pauseCount = 0;
        SingletonDDOL<GameManager>.instance.runStats.isComplete = false;
        SceneManager.LoadScene(buildIndex);
    }
    public void SpeedRunMode()
    {
        SingletonDDOL<GameManager>.instance.runStats.pauseCount = 0;
        SingletonDDOL<GameManager>.instance.runStats.isComplete = false;
        SingletonDDOL<GameManager>.instance.isOnSpeedRunMode = true;
        // Speed runs start at build index 2, the one index where LevelManager sets the run start
        // time in this mode.
        SceneManager.LoadScene(2);
    }


    public void OpenLevelsCanvas()
    {
        mainMenuCanvas.SetCanvasActive(false);
        levelSelectCanvas.SetCanvasActive(true);
    }
    public void CloseLevelsCanvas()
    {
        mainMenuCanvas.SetCanvasActive(true);
        levelSelectCanvas.SetCanvasActive(false);
    }

    public void OpenSettingsCanvas()
    {
        mainMenuCanvas.SetCanvasActive(false);
        settingsCanvas.SetCanvasActive(true);
    }
    public void CloseSettingsCanvas()
    {
        mainMenuCanvas.SetCanvasActive(true);
        settingsCanvas.SetCanvasActive(false);
    }
}
