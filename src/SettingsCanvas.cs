/*
 * Drives the settings menu: while it is enabled, each button, slider and toggle forwards its value
 * to GameManager or AudioManager, and the listeners are removed again on disable. An initial reset
 * copies the saved settings into the controls, applies the saved key bindings and refreshes their
 * displays. Leaving through the back button, or unpausing, reads the current bindings into the
 * settings and saves them to Settings.txt with ES3. Navigation shows either the category list or
 * one sub-panel at a time.
 */
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class SettingsCanvas : MonoBehaviour
{
    [Header("Category Button References")]
    [SerializeField]
    private Button audioButton, gameplayButton, controlsButton;
    
    [Header("Panel References")]
    [SerializeField]
    private GameObject settingsPanel;
    [SerializeField]
    private GameObject audioPanel, gameplayPanel, controlsPanel, settingsPanelBG;

    [Header("Control References")]
    [SerializeField]
    private Slider musicSlider, sfxSlider;
    [SerializeField]
    private Toggle showTimerToggle, followCameraToggle;
    [SerializeField]
    private Slider cameraSpeedSlider, cameraFOVSlider, bumperHueSlider, sideHueSlider;
    [SerializeField]
    private Toggle userCursorToggle;
    [SerializeField]
    private Slider rotateSpeedSlider;
    [SerializeField]
    private Button[] panelBackButtons;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Image bumperHueSliderKnob, sideHueSliderKnob;
    [SerializeField]
    private RebindActionUI[] rebindActionUIs;

    private PlayerInput playerInput;

    private void OnEnable()
    {
        // SaveCurrentBindings and RebindControls read this reference, so they depend on OnEnable
        // having run first.
        playerInput = FindObjectOfType<PlayerInput>();

        LevelManager.instance.OnRestartEvent += OnReset;
        LevelManager.instance.OnPauseEvent += OnPause;

        audioButton.onClick.AddListener(OpenAudioPanel);
        gameplayButton.onClick.AddListener(OpenGameplayPanel);
        controlsButton.onClick.AddListener(OpenControlsPanel);

        musicSlider.onValueChanged.AddListener(SetMusicVolume);
        sfxSlider.onValueChanged.AddListener(SetSFXVolume);

        showTimerToggle.onValueChanged.AddListener(OnScreenTimerChange);
        followCameraToggle.onValueChanged.AddListener(OnFollowCameraChange);
        cameraSpeedSlider.onValueChanged.AddListener(OnCameraSpeedChange);
        cameraFOVSlider.onValueChanged.AddListener(OnFOVChange);
        bumperHueSlider.onValueChanged.AddListener(OnBumperHueChange);
        sideHueSlider.onValueChanged.AddListener(OnSideHueChange);
        userCursorToggle.onValueChanged.AddListener(OnInputChange);
        rotateSpeedSlider.onValueChanged.AddListener(OnRotateSpeedChange);

        // Back-button listeners on the sub-panels are added on every enable and cleared in
        // OnDisable.
        foreach (Button button in panelBackButtons)
        {
            button.onClick.AddListener(BackToSettingsSelection);
        }

        // Added before the close handler, so the bindings are saved before the canvas is closed.
        backButton.onClick.AddListener(SaveCurrentBindings);

        // Need a reference to the canvas manager
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            backButton.onClick.AddListener(MenuManager.instance.CloseSettingsCanvas);
        }
        else
        {
            backButton.onClick.AddListener(FindObjectOfType<CanvasManager>().CloseSettingsCanvas);
        }
    }
    
    private void OnDisable()
    {
        // RemoveAllListeners clears the listeners added in code, so the next OnEnable can add them
        // again without doubling each callback.
        audioButton.onClick.RemoveAllListeners();
        gameplayButton.onClick.RemoveAllListeners();
        controlsButton.onClick.RemoveAllListeners();

        musicSlider.onValueChanged.RemoveAllListeners();
        sfxSlider.onValueChanged.RemoveAllListeners();

        showTimerToggle.onValueChanged.RemoveAllListeners();
        followCameraToggle.onValueChanged.RemoveAllListeners();
        cameraSpeedSlider.onValueChanged.RemoveAllListeners();
        cameraFOVSlider.onValueChanged.RemoveAllListeners();
        bumperHueSlider.onValueChanged.RemoveAllListeners();
        sideHueSlider.onValueChanged.RemoveAllListeners();
        userCursorToggle.onValueChanged.RemoveAllListeners();
        rotateSpeedSlider.onValueChanged.RemoveAllListeners();

        foreach (Button button in panelBackButtons)
        {
            button.onClick.RemoveAllListeners();
        }

        backButton.onClick.RemoveAllListeners();
    }
    
    public void SetCanvasActive(bool value)
    {
        // The sub-panels are always hidden, so opening the canvas starts at the category list.
        settingsPanel.SetActive(value);
        audioPanel.SetActive(false);
        gameplayPanel.SetActive(false);
        controlsPanel.SetActive(false);
        settingsPanelBG.SetActive(value);
    }
    
    public void OnReset(bool isInitReset)
    {
        // Assigning a slider value or toggle state fires its onValueChanged when the value
        // changes, so these lines also push each setting back through the handlers below.
        if (isInitReset)
        {
            musicSlider.value = GameManager.instance.settings.musicVolume;
            sfxSlider.value = GameManager.instance.settings.sfxVolume;
            showTimerToggle.isOn = GameManager.instance.settings.showTimer;
            followCameraToggle.isOn = GameManager.instance.settings.followCamera;
            cameraSpeedSlider.value = GameManager.instance.settings.cameraSpeed;
            cameraFOVSlider.value = GameManager.instance.settings.fov;
            bumperHueSlider.value = GameManager.instance.settings.bumperHue;
            sideHueSlider.value = GameManager.instance.settings.sideHue;
            userCursorToggle.isOn = GameManager.instance.settings.useCursorRotation;
            rotateSpeedSlider.value = GameManager.instance.settings.rotateSpeed;
            // Keeps the interactable states consistent with OnInputChange and
            // OnFollowCameraChange, since a toggle whose value is unchanged fires no event.
            rotateSpeedSlider.interactable = !GameManager.instance.settings.useCursorRotation;
            cameraFOVSlider.interactable = GameManager.instance.settings.followCamera;

            // Dividing by 360 maps the hue into the 0 to 1 range HSVToRGB takes, for example 180
            // gives 0.5; alpha is then forced to 1.
            Color bumperColor = Color.HSVToRGB(GameManager.instance.settings.bumperHue / 360, 0.28f, 0.99f);
            bumperColor.a = 1;
            bumperHueSliderKnob.color = bumperColor;
            Color sideColor = Color.HSVToRGB(GameManager.instance.settings.sideHue / 360, 0.21f, 0.86f);
            sideColor.a = 1;
            sideHueSliderKnob.color = sideColor;

            // Overrides are applied before the rebind UI refreshes, so the displays show the saved
            // keys.
            RebindControls();
            ResetRebindUI();
        }
    }

    public void OnPause(bool isPaused)
    {
        // Bindings are saved only when the game resumes, not when it pauses.
        if (isPaused == false)
        {
            SaveCurrentBindings();
        }
    }
    
    /// <summary>
    /// Hides every sub-panel and returns to the category list, whichever panel was open.
    /// </summary>
    public void BackToSettingsSelection()
    {
        audioPanel.SetActive(false);
        gameplayPanel.SetActive(false);
        controlsPanel.SetActive(false);
        settingsPanel.SetActive(true);
    }

    public void OpenAudioPanel()
    {
        audioPanel.SetActive(true);
        settingsPanel.SetActive(false);
    }

    public void OpenGameplayPanel()
    {
        gameplayPanel.SetActive(true);
        settingsPanel.SetActive(false);
    }

    public void OpenControlsPanel()
    {
        controlsPanel.SetActive(true);
        settingsPanel.SetActive(false);
    }

    public void OnRotateSpeedChange(float value)
    {
        GameManager.instance.OnRotateSpeedChange(value);
    }

    public void OnInputChange(bool value)
    {
        GameManager.instance.OnInputChange(value);
        // Cursor rotation disables the rotate speed slider, and turning it off enables the slider
        // again.
        rotateSpeedSlider.interactable = !value;
    }

    public void OnFollowCameraChange(bool value)
    {
        GameManager.instance.OnFollowCameraChange(value);
        // The FOV slider can only be used while the follow camera is on.
        cameraFOVSlider.interactable = value;
    }

    public void OnCameraSpeedChange(float value)
    {
        GameManager.instance.OnCameraSpeedChange(value);
    }

    public void OnFOVChange(float value)
    {
        GameManager.instance.OnFOVChange(value);
    }

    public void OnBumperHueChange(float value)
    {
        GameManager.instance.OnBumperHueChange(value);
        
        Color bumperColor = Color.HSVToRGB(GameManager.instance.settings.bumperHue / 360, 0.28f, 0.99f);
        bumperColor.a = 1;
        bumperHueSliderKnob.color = bumperColor;

        // When a Unit exists in the scene it is recoloured at once with the new hue.
        FindObjectOfType<Unit>()?.ColorUnit();
    }

    public void OnSideHueChange(float value)
    {
        GameManager.instance.OnSideHueChange(value);

        Color sideColor = Color.HSVToRGB(GameManager.instance.settings.sideHue / 360, 0.21f, 0.86f);
        sideColor.a = 1;
        sideHueSliderKnob.color = sideColor;

        FindObjectOfType<Unit>()?.ColorUnit();
    }

    public void OnScreenTimerChange(bool value)
    {
        GameManager.instance.OnScreenTimerChange(value);
    }

    public void SetMusicVolume(float value)
    {
        AudioManager.instance.SetMusicVolume(value);
    }

    public void SetSFXVolume(float value)
    {
        AudioManager.instance.SetSFXVolume(value); 
    }

    public void SaveCurrentBindings()
    {
        // Left and right are the first two resolved controls of Move. Each control string loses
        // its first 14 characters, so it must be at least that long.
        string leftBinding = playerInput.actions["Player/Move"].controls[0].ToString();
        leftBinding = leftBinding.Substring(14, leftBinding.Length - 14);
        string rightBinding = playerInput.actions["Player/Move"].controls[1].ToString();
        rightBinding = rightBinding.Substring(14, rightBinding.Length - 14);
        string restartBinding = playerInput.actions["Player/Restart"].controls[0].ToString();
        restartBinding = restartBinding.Substring(14, restartBinding.Length - 14);

        GameManager.instance.settings.leftControl = leftBinding;
        GameManager.instance.settings.rightControl = rightBinding;
        GameManager.instance.settings.restartControl = restartBinding;
        // The whole settings object is written under the key Settings, including volumes and the
        // other values changed through this canvas.
        ES3.Save("Settings", GameManager.instance.settings, "Settings.txt");
    }

    /// <summary>
    /// Loads the key names saved by SaveCurrentBindings, adding the keyboard prefix back. Move's
    /// overrides go to binding indices 1 and 2, while Restart's goes to index 0.
    /// </summary>
    public void RebindControls()
    {
        // Each action is disabled while its overrides are applied and enabled afterwards, so it
        // keeps responding to input.
        playerInput.actions["Player/Move"].Disable();
        playerInput.actions["Player/Move"].ApplyBindingOverride(1, "<Keyboard>/" + GameManager.instance.settings.leftControl);
        playerInput.actions["Player/Move"].ApplyBindingOverride(2, "<Keyboard>/" + GameManager.instance.settings.rightControl);
        playerInput.actions["Player/Move"].Enable();
        playerInput.actions["Player/Restart"].Disable();
        playerInput.actions["Player/Restart"].ApplyBindingOverride(0, "<Keyboard>/" + GameManager.instance.settings.restartControl);
        playerInput.actions["Player/Restart"].Enable();
    }

    public void ResetRebindUI()
    {
        foreach (RebindActionUI rebindActionUI in rebindActionUIs)
        {
            // Refreshes each displayed binding so it matches the overrides now in effect.
            rebindActionUI.UpdateBindingDisplay();
        }
    }

    public void ResetSettings()
    {
        // Replaces the settings with a new Settings object, then reapplies them to the controls,
        // handlers and bindings. Nothing is written to Settings.txt until SaveCurrentBindings
        // runs.
        GameManager.instance.settings = new Settings();
        OnReset(true);
    }
}
