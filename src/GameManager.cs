/*
 * Holds the player settings and the current run stats on a persistent instance that the other
 * managers read and write. Settings are loaded once at Awake. Each change handler then saves the
 * whole Settings object to Settings.txt. Scene loads reset the time scale and pass control by
 * build index: index 1 goes to MenuManager.Init, and higher indices go to LevelManager.Init.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : SingletonDDOL<GameManager>
{
    [Header("Settings")]
    public bool debugMode;

    [Header("References")]
    public Settings settings;

    [Header("Accessors")]
    public RunStats runStats = new RunStats();
    public bool isOnSpeedRunMode = false;

    private void Awake()
    {
        // If the load throws for any reason, the game falls back to a Settings object that keeps
        // its field initializer defaults.
        try
        {
            settings = ES3.Load<Settings>("Settings", "Settings.txt");
        }
        catch
        {
            settings = new Settings();
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnloaded;
    }
    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    private void OnSceneUnloaded(Scene newScene)
    {
        // Time stays frozen from the unload until the next load, and OnSceneLoaded sets it back to
        // 1.
        Time.timeScale = 0;
    }
    private void OnSceneLoaded(Scene newScene, LoadSceneMode loadMode)
    {
        Time.timeScale = 1;
        // Example: loading index 3 calls LevelManager.Init, and index 1 calls MenuManager.Init.
        // Index 0 calls neither.
        if (newScene.buildIndex > 1)
        {
            Singleton<LevelManager>.instance.Init();
        }
        else if (newScene.buildIndex == 1)
        {
            Singleton<MenuManager>.instance.Init();
        }
    }



    public void OnGameQuit()
    {
        Application.Quit();
    }



    public void OnRotateSpeedChange(float value)
    {
        settings.rotateSpeed = value;
        // Only rotateSpeed is clamped, to the range 1 to 9, so an input of 12 is stored as 9. The
        // other handlers store their values as they arrive.
        settings.rotateSpeed = Mathf.Clamp(settings.rotateSpeed, 1, 9);

        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }
    public void OnInputChange(bool value)
    {
        settings.useCursorRotation = value;

        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }


    public void OnScreenTimerChange(bool value)
    {
        settings.showTimer = value;
        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }

    public void OnFollowCameraChange(bool value)
    {
        settings.followCamera = value;
        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }

    public void OnCameraSpeedChange(float value)
    {
        settings.cameraSpeed = value;
        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }

    public void OnFOVChange(float value)
    {
        settings.fov = value;
        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }


    public void OnBumperHueChange(float value)
    {
        settings.bumperHue = value;
        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }

    public void OnSideHueChange(float value)
    {
        settings.sideHue = value;
        ES3.Save<Settings>("Settings", settings, "Settings.txt");
    }
}
