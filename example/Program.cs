// The start: a host that does the engine's part for the game on the engine stand-in in stubs/. It
// builds each scene's objects and sets their serialized fields as the engine does when it loads a
// scene, loads scene 0, then reads the player's input as typed commands, one a line, and runs one
// frame after each, until input ends or the game quits. README.md lists the commands and names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every handle into the running game goes by object name through Find, so the names given in the
/// scene builders below are the names that commands must use.
/// </summary>
static class Program
{
    /// <summary>
    /// Each PlayerInput built in Menu and Level parses its own InputActionAsset from this text, so
    /// a rebind applies only to the asset of the PlayerInput it was made on.
    /// </summary>
    private static readonly string controls = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Controls.inputactions"));
    /// <summary>
    /// Set only by Preloader, which runs in the two frames before the command loop, so Show can
    /// read it.
    /// </summary>
    private static AudioMixer mixer;

    private static void Main()
    {
        // Obj resolves the layer names it is given against this list through
        // LayerMask.NameToLayer.
        LayerMask.names = new[] { "Default", "Ground", "Ice", "Water", "Unit" };
        // The builders run by build index, and both levels share Level. Level reads the active
        // scene's build index to tell them apart: index 2 gives Level1Music and index 3 gives
        // Level2Music.
        SceneManager.builders.AddRange(new Action[] { Preloader, Menu, Level, Level });
        SceneManager.LoadScene(0);
        // The first frame loads the preloader; in the second its Start opens the menu.
        Engine.Frame();
        Engine.Frame();

        string line;
        // Quit is checked before reading, so a quit raised by the previous command's frames ends
        // the program without waiting for another line.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // A command that throws still costs one frame. frames stays 1 and the message is
            // printed: "click Foo" with no active Foo prints "click Foo: no active Button named
            // Foo".
            int frames = 1;
            try
            {
                frames = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine($"{line}: {e.Message}");
            }
            // Checking quit inside the loop drops the remaining frames of a "frames N" once the
            // game asks to quit.
            for (int i = 0; i < frames && !Application.quitRequested; i++)
                Engine.Frame();
        }
    }

    /// <summary>Carries out one command; returns how many frames to run after it.</summary>
    private static int Run(string[] word)
    {
        // A blank or all-space line splits to an empty array. FirstOrDefault then gives null,
        // which falls to default and prints an empty unknown command.
        switch (word.FirstOrDefault())
        {
            case "frames":
                // "frames N" replaces the usual single frame with N frames. A zero or negative N
                // runs none.
                return int.Parse(word[1]);
            case "click":
                // Usable has already required the button to be active and interactable, so
                // clicking a locked button throws instead of running its listeners.
                Usable<Button>(word[1]).onClick.Invoke();
                break;
            case "set":
                // Slider is tried first through the shared Selectable type; any other control must
                // be a Toggle. So "set MusicVolume 0.5" moves a slider, "set Timer true" sets a
                // toggle, and naming a button fails with "no active Toggle".
                if (Usable<Selectable>(word[1]) is Slider slider)
                    slider.value = float.Parse(word[2]);
                else
                    Usable<Toggle>(word[1]).isOn = bool.Parse(word[2]);
                break;
            case "key":
                // Any second word other than "down" releases the key. SetKey refreshes the enabled
                // actions at once, so their callbacks fire now, before the frame runs.
                InputSystem.SetKey(word[1], word[2] == "down");
                break;
            case "mouse":
                // Like SetKey, this refreshes the enabled actions immediately, so a pointer-bound
                // action performs before the frame.
                InputSystem.SetPointer(new Vector2(float.Parse(word[1]), float.Parse(word[2])));
                break;
            case "touch":
                // The normal is as the first collider sees it, and the second is told its
                // opposite. "touch BumperBottom Ground 0 1" gives the bumper an upward normal from
                // the next physics step.
                Physics2D.Begin(Find<Collider2D>(word[1]), Find<Collider2D>(word[2]), false, new Vector2(float.Parse(word[3]), float.Parse(word[4])));
                break;
            case "enter":
                // A trigger overlap carries no normal, so the default zero vector is passed.
                Physics2D.Begin(Find<Collider2D>(word[1]), Find<Collider2D>(word[2]), true);
                break;
            case "untouch":
            // Both words end the pair in either order. The next physics step then sends Exit and
            // drops the contact.
            case "exit":
                Physics2D.End(Find<Collider2D>(word[1]), Find<Collider2D>(word[2]));
                break;
            case "rebind":
                // FindObjectOfType picks the first PlayerInput: in a level the Unit's, in the menu
                // the menu's. "rebind Move 1 a" sets binding 1 of Player/Move, the index the
                // LeftKey label shows, to "<Keyboard>/a".
                UnityEngine.Object.FindObjectOfType<PlayerInput>().actions["Player/" + word[1]].ApplyBindingOverride(int.Parse(word[2]), "<Keyboard>/" + word[3]);
                break;
            case "screen":
                // Both sizes are set before any frame runs, so no frame sees only one of them
                // changed.
                Screen.width = int.Parse(word[1]);
                Screen.height = int.Parse(word[2]);
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + string.Join(' ', word));
                break;
        }
        // Every command other than frames, including an unknown one, is followed by exactly one
        // frame.
        return 1;
    }

    /// <summary>
    /// Only objects active in the hierarchy count, and the first in Engine.objects order with a T
    /// wins. So "click Resume" fails while PauseMenu is hidden.
    /// </summary>
    private static T Find<T>(string name) =>
        Engine.objects.Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null)
        ?? throw new ArgumentException($"no active {typeof(T).Name} named {name}");

    /// <summary>
    /// A missing control reports "no active …" before the interactable check is reached.
    /// </summary>
    private static T Usable<T>(string name) where T : Selectable
    {
        T control = Find<T>(name);
        return control.interactable ? control : throw new ArgumentException(name + " is not interactable");
    }

    /// <summary>
    /// The mixer's two volumes are read through out values and printed as they come back, before
    /// one line for each active object.
    /// </summary>
    private static void Show()
    {
        mixer.GetFloat("MusicVolume", out float music);
        mixer.GetFloat("SFXVolume", out float sfx);
        Console.WriteLine($"scene {SceneManager.GetActiveScene().buildIndex} time {Time.time:0.00} timeScale {Time.timeScale} cursor {Cursor.visible} mixer music {music} sfx {sfx}");
        foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
            Console.WriteLine($"  {o.name} {(Vector2)o.transform.position} {o.transform.rotation:0.##}" + string.Concat(o.GetComponents<Component>().Select(State)));
    }

    /// <summary>
    /// Only these component types add text, and any other component adds nothing. A slider or
    /// toggle that is not interactable is marked " locked".
    /// </summary>
    private static string State(Component c) => c switch
    {
        Rigidbody2D body => $" velocity {body.velocity} gravity {body.gravityScale} drag {body.drag}",
        Camera camera => $" size {camera.orthographicSize:0.##} rect {camera.rect}",
        Text text => $" text \"{text.text}\"",
        Slider slider => $" value {slider.value}" + (slider.interactable ? "" : " locked"),
        Toggle toggle => $" on {toggle.isOn}" + (toggle.interactable ? "" : " locked"),
        Image image => $" colour {image.color}",
        SpriteRenderer renderer => $" colour {renderer.color}",
        _ => "",
    };

    // Scene building: objects, and components with their serialized fields.

    private static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string layer = null, bool active = true)
    {
        // With no layer named, the object takes its parent's layer, or 0 at the top. So
        // JetTopFlame under JetTop ends up on Unit without naming it.
        var o = new GameObject(name) { layer = layer == null ? parent?.layer ?? 0 : LayerMask.NameToLayer(layer) };
        // The parent is set first, so x and y are local. BumperTop at y 0.5 sits half a unit above
        // Unit.
        o.transform.parent = parent?.transform;
        o.transform.localPosition = new Vector3(x, y);
        o.SetActive(active);
        return o;
    }

    /// <summary>Adds a component and sets its fields, given as name, value, name, value…</summary>
    private static T Add<T>(GameObject o, params object[] fields) where T : Component
    {
        // Fields are found by name on T itself, public or private, and set after the component is
        // added. A wrong name makes GetField return null, which then throws.
        T component = o.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }

    /// <summary>
    /// The child inherits the parent's layer through Obj.
    /// </summary>
    private static T Child<T>(GameObject parent, string name) where T : Component => Add<T>(Obj(name, parent));

    private static Button Button(GameObject parent, string name, Action onClick = null)
    {
        Button button = Child<Button>(parent, name);
        // A button built without onClick starts with no listener.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    private static GameObject Collider(string name, float x, float y, string layer = "Default", GameObject parent = null)
    {
        GameObject o = Obj(name, parent, x, y, layer);
        Add<Collider2D>(o);
        return o;
    }

    /// <summary>
    /// Only the clip's name is set.
    /// </summary>
    private static AudioClip Clip(string name) => new() { name = name };

    private static void Preloader()
    {
        Add<Preloader>(Obj("Preloader"));
        GameObject audio = Obj("AudioManager");
        // The mixer is kept in the static field as well as handed to AudioManager, so Show can
        // read its volumes.
        mixer = new AudioMixer { name = "Mixer" };
        Add<AudioManager>(audio, "musicSource", Child<AudioSource>(audio, "Music"), "audioMixer", mixer,
            "sfxSources", new List<AudioSource> { Child<AudioSource>(audio, "Sfx1"), Child<AudioSource>(audio, "Sfx2"), Child<AudioSource>(audio, "Sfx3") });
    }

    private static void Menu()
    {
        MenuManager menu = Add<MenuManager>(Obj("MenuManager"), "menuMusic", Clip("MenuMusic"));
        GameObject main = Obj("MainMenu"), levels = Obj("LevelSelect");
        menu.mainMenuCanvas = Add<MainMenuCanvas>(main);
        menu.levelSelectCanvas = Add<LevelSelectCanvas>(levels);
        menu.settingsCanvas = SettingsCanvas();
        Button(main, "Levels", menu.OpenLevelsCanvas);
        Button(main, "SpeedRun", menu.SpeedRunMode);
        Button(main, "Settings", menu.OpenSettingsCanvas);
        Button(main, "Quit", menu.OnGameQuit);
        // These indices match the builder order in Main: 2 and 3 both build Level.
        Button(levels, "Level1", () => menu.LoadScene(2));
        Button(levels, "Level2", () => menu.LoadScene(3));
        Button(levels, "LevelsBack", menu.CloseLevelsCanvas);
        // The menu gets its own freshly parsed asset, so "rebind" in the menu changes only this
        // one.
        Add<PlayerInput>(Obj("PlayerInput"), "actions", InputActionAsset.FromJson(controls));
    }

    /// <summary>The settings screen, hidden, as the menu and both levels hold it.</summary>
    private static SettingsCanvas SettingsCanvas()
    {
        GameObject root = Obj("SettingsCanvas");
        // Every panel starts inactive and only the root stays active, so none of the settings
        // controls can be found until a panel is shown.
        GameObject panel = Obj("SettingsPanel", root, active: false), background = Obj("SettingsBackground", root, active: false);
        GameObject audio = Obj("AudioPanel", root, active: false), gameplay = Obj("GameplayPanel", root, active: false), keys = Obj("ControlsPanel", root, active: false);
        // The Reset lambda captures the variable, not its value, so it reads canvas when clicked,
        // after the assignment below. Passing canvas.ResetSettings directly here would dereference
        // null.
        SettingsCanvas canvas = null;
        Button(panel, "Reset", () => canvas.ResetSettings());
        // The hue sliders are built first because their knob Images are made as their children
        // further down.
        Slider bumperHue = Child<Slider>(gameplay, "BumperHue"), sideHue = Child<Slider>(gameplay, "SideHue");
        canvas = Add<SettingsCanvas>(root,
            "audioButton", Button(panel, "Audio"), "gameplayButton", Button(panel, "Gameplay"), "controlsButton", Button(panel, "Controls"),
            "backButton", Button(panel, "SettingsBack"),
            "settingsPanel", panel, "audioPanel", audio, "gameplayPanel", gameplay, "controlsPanel", keys, "settingsPanelBG", background,
            "musicSlider", Child<Slider>(audio, "MusicVolume"), "sfxSlider", Child<Slider>(audio, "SFXVolume"),
            "showTimerToggle", Child<Toggle>(gameplay, "Timer"), "followCameraToggle", Child<Toggle>(gameplay, "FollowCamera"),
            "cameraSpeedSlider", Child<Slider>(gameplay, "CameraSpeed"), "cameraFOVSlider", Child<Slider>(gameplay, "FOV"),
            "bumperHueSlider", bumperHue, "sideHueSlider", sideHue,
            "userCursorToggle", Child<Toggle>(gameplay, "CursorRotation"), "rotateSpeedSlider", Child<Slider>(gameplay, "RotateSpeed"),
            "panelBackButtons", new[] { Button(audio, "AudioBack"), Button(gameplay, "GameplayBack"), Button(keys, "ControlsBack") },
            "bumperHueSliderKnob", Child<Image>(bumperHue.gameObject, "BumperHueKnob"), "sideHueSliderKnob", Child<Image>(sideHue.gameObject, "SideHueKnob"),
            "rebindActionUIs", new[] { Rebind(keys, "LeftKey", "Player/Move", 1), Rebind(keys, "RightKey", "Player/Move", 2), Rebind(keys, "RestartKey", "Player/Restart", 0) });
        return canvas;
    }

    private static RebindActionUI Rebind(GameObject parent, string name, string action, int bindingIndex)
    {
        // One object holds both the RebindActionUI and the Text it writes to.
        GameObject label = Obj(name, parent);
        return Add<RebindActionUI>(label, "actionName", action, "bindingIndex", bindingIndex, "bindingText", Add<Text>(label));
    }

    private static void Level()
    {
        LevelManager level = Add<LevelManager>(Obj("LevelManager"), "levelMusic", Clip($"Level{SceneManager.GetActiveScene().buildIndex - 1}Music"),
            "playerStart", Obj("PlayerStart").transform, "levelEndAnimator", Add<Animator>(Obj("EndFace")));

        GameObject view = Obj("Camera");
        // The camera's z of -10 is the same z that CameraMovement's follow target and the EndZone
        // location use, so moving toward either leaves z unchanged.
        view.transform.position = new Vector3(0, 0, -10);
        Camera camera = Add<Camera>(view);
        Add<LettterBoxCamera>(view);

        // The unit: two bumpers, a side and two jets under one rigidbody.
        GameObject unit = Obj("Unit", layer: "Unit");
        // Each part is a collider on the Unit layer placed under unit at (0, y). It gets a T, and
        // its SpriteRenderer is returned for the Unit's renderer fields.
        SpriteRenderer Part<T>(string name, float y) where T : Component
        {
            GameObject part = Collider(name, 0, y, "Unit", unit);
            Add<T>(part);
            return Add<SpriteRenderer>(part);
        }
        UnitInfo info = ScriptableObject.CreateInstance<UnitInfo>();
        info.bumpAudioClip = Clip("Bump");
        info.sideAudioClip = Clip("Side");
        // The rigidbody sits on the Unit root. Each part's attachedRigidbody walks up to it, so
        // Physics2D sends every part's contacts to Unit's scripts as well.
        Unit player = Add<Unit>(unit, "unitInfo", info, "rb2d", Add<Rigidbody2D>(unit), "mainCamera", camera,
            "bumperRenderers", new[] { Part<Bumper>("BumperTop", 0.5f), Part<Bumper>("BumperBottom", -0.5f) }, "sideRenderer", Part<Side>("Side", 0));
        // The jets sit at ±0.6, just beyond the bumpers at ±0.5, and get indices 0 and 1.
        foreach ((string name, float y, int index) in new[] { ("JetTop", 0.6f, 0), ("JetBottom", -0.6f, 1) })
        {
            GameObject jet = Collider(name, 0, y, "Unit", unit);
            Add<Jet>(jet, "jetIndex", index, "jetParticles", Obj(name + "Flame", jet));
        }
        PlayerInput input = Add<PlayerInput>(unit, "actions", InputActionAsset.FromJson(controls));
        foreach ((string action, Action<InputAction.CallbackContext> handler) in new (string, Action<InputAction.CallbackContext>)[]
            { ("Move", player.OnMoveInput), ("Aim", player.OnAimInput), ("Pause", player.OnPauseInput), ("Restart", player.OnRestartInput) })
        {
            // Each handler hears all three phases. A Move key pressed from rest calls it with
            // Started then Performed, and releasing it calls it with Canceled.
            input.actions["Player/" + action].started += handler;
            input.actions["Player/" + action].performed += handler;
            input.actions["Player/" + action].canceled += handler;
        }
        CameraMovement movement = Add<CameraMovement>(view, "unit", unit.transform);

        // Screens: pause, settings, the timer and the run stats.
        GameObject canvases = Obj("CanvasManager"), pause = Obj("PauseMenu", active: false);
        // This is the same deferred capture as in SettingsCanvas: the pause Settings lambda reads
        // canvasManager only when clicked.
        CanvasManager canvasManager = null;
        Button(pause, "Resume", level.InvokeResume);
        Button(pause, "Settings", () => canvasManager.OpenSettingsCanvas());
        Button(pause, "Restart", level.InvokeRestart);
        Button(pause, "Menu", level.OnLevelQuit);
        // The stats panel starts hidden, and RunStatsCanvas shows it every update once the run is
        // complete.
        GameObject timer = Obj("ScreenCanvas"), stats = Obj("RunStats"), statsPanel = Obj("RunStatsPanel", stats, active: false);
        Button(statsPanel, "NextLevel", level.OnLoadNextLevel);
        Button(statsPanel, "Replay", level.InvokeRestart);
        Button(statsPanel, "StatsMenu", level.OnLevelQuit);
        // Each level builds its own SettingsCanvas, separate from the menu's.
        canvasManager = Add<CanvasManager>(canvases, "pauseCanvas", Add<PauseCanvas>(pause), "settingsCanvas", SettingsCanvas(),
            "screenCanvas", Add<ScreenCanvas>(timer, "timerText", Child<Text>(timer, "Timer")),
            "runStatsCanvas", Add<RunStatsCanvas>(stats, "runStatsPanel", statsPanel, "timeText", Child<Text>(statsPanel, "RunTime"), "pauseCountText", Child<Text>(statsPanel, "PauseCount")));

        // The ground, ice, water, wind and zones.
        Collider("Ground", 0, -3, "Ground");
        Add<Ice>(Collider("Ice", 10, -3, "Ice"), "power", 1000f, "addForceVelocityThreshold", 10f);
        Collider("Water", 20, -6, "Water");
        GameObject wind = Collider("Wind", 30, 0);
        wind.transform.rotation = -90;
        Add<Wind>(wind, "power", 500f);
        Add<ZoneCollider>(Collider("CameraZone", 20, 4), "useZoneLocationForCamera", true, "cameraMovement", movement, "cameraSize", 8f);
        // The end zone sends the camera to x 40 while keeping the camera's z of -10.
        Add<ZoneCollider>(Collider("EndZone", 40, 0), "isEndZone", true, "cameraMoveLocation", new Vector3(40, 0, -10), "cameraMovement", movement);
    }
}
