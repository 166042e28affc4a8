using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Session;

/// <summary>One test a job of the game, each through the start on typed commands.</summary>
public class JobTests
{
    [Fact]
    public void StartOpensTheMenuWithTheSavedSettings()
    {
        // Both saved values are kept away from their defaults (music 10, rotate speed 3, cursor
        // rotation off), so each assertion can only pass if it was read from the file.
        var game = new Session { SettingsFile = "{\"Settings\": {\"musicVolume\": 5, \"rotateSpeed\": 7, \"useCursorRotation\": true}}" };
        string output = game.Run("show", "click Settings", "click Gameplay", "show");

        // The menu music is the first output, before any command has run.
        Assert.StartsWith("Music plays MenuMusic", output);
        // The music level of 5 comes from the file, and the effects level keeps its default of 10.
        Assert.Contains("mixer music 5 sfx 10", output);
        Assert.Single(Shown(output, "MainMenu"));
        Assert.Empty(Shown(output, "LevelSelect"));
        Assert.Empty(Shown(output, "SettingsPanel"));
        // While cursor rotation is on, the rotate speed slider is expected to read "locked".
        Assert.Equal("  RotateSpeed (0.00, 0.00) 0 value 7 locked", Shown(output, "RotateSpeed").Single());
        Assert.EndsWith("on True", Shown(output, "CursorRotation").Single());
    }

    [Fact]
    public void MenuOpensLevelsAndSettingsAndQuits()
    {
        string output = new Session().Run("click Levels", "show", "click LevelsBack", "click Settings", "show", "click SettingsBack", "show", "click Quit", "show");

        // There are four shows but only three scene lines, so the show after Quit prints no scene.
        Assert.Equal(3, Regex.Matches(output, "^scene 1", RegexOptions.Multiline).Count);
        Assert.Single(Shown(output, "LevelSelect"));
        Assert.Single(Shown(output, "SettingsPanel"));
        Assert.Single(Shown(output, "MainMenu"));
    }

    [Fact]
    public void LevelSelectStartsALevel()
    {
        string output = new Session().PlayLevel1("show");

        Assert.Contains("Music plays Level1Music", output);
        // Scene 2 is level 1, which runs at time scale 1 with the cursor hidden.
        Assert.Matches("^scene 2 time [0-9.]+ timeScale 1 cursor False", Scenes(output).Single());
        (float x, float y) = Vector(Shown(output, "Unit").Single(), "Unit");
        Assert.Equal(0, x);
        // The unit starts at the origin and has barely fallen by the first show.
        Assert.InRange(y, -0.05f, 0);
        Assert.Empty(Shown(output, "RunStatsPanel"));
    }

    [Fact]
    public void KeysAndPointerTurnTheUnit()
    {
        string keys = new Session().PlayLevel1("key d down", "frames 9", "key d up", "show");
        var cursor = new Session { SettingsFile = "{\"Settings\": {\"useCursorRotation\": true}}" };
        string pointer = cursor.PlayLevel1("mouse 1920 540", "show");

        // Nine frames of the turn-right key give -30 degrees; the rebound left key gives +30.
        Assert.Equal(-30, Angle(Shown(keys, "Unit").Single()));
        // The pointer to the right turns the unit to -90 degrees, within half a degree.
        Assert.InRange(Angle(Shown(pointer, "Unit").Single()), -90.5f, -89.5f);
        Assert.Contains("cursor True", pointer);
    }

    [Fact]
    public void BumpersPushAlongUpMoreEachHitAndAnEdgeHitResets()
    {
        string[] bump = { "touch BumperBottom Ground 0 1", "untouch BumperBottom Ground", "frames 5", "show" };
        string[] edge = { "touch Side Ground 1 0", "untouch Side Ground", "frames 5", "show" };
        string output = new Session().PlayLevel1(new[] { "show" }.Concat(bump).Concat(bump).Concat(bump).Concat(edge).Concat(bump).ToArray());

        var velocities = Shown(output, "Unit").Select(line => Vector(line, "velocity")).ToArray();
        // Eight frames of gravity pass between two shows.
        float[] impulses = velocities.Skip(1).Select((v, i) => v.y - velocities[i].y + 8 * 9.81f * 0.02f).ToArray();
        // 4 is two bump powers at multiplier 1, and each later hit gives 6. The edge hit adds no
        // upward push, pushes 1 sideways and resets the multiplier, so the next bump gives 4
        // again.
        Assert.Equal(new[] { 4f, 6f, 6f, 0f, 4f }, impulses.Select(i => System.MathF.Round(i, 1)));
        Assert.Equal(1, velocities[4].x - velocities[3].x, 2);
        // The bump sounds rotate through three sources, so the fourth sound goes back to Sfx1.
        Assert.Equal(new[] { "Sfx1 plays Bump", "Sfx2 plays Bump", "Sfx3 plays Bump", "Sfx1 plays Side", "Sfx2 plays Bump" },
            Regex.Matches(output, @"Sfx\d plays \w+").Select(m => m.Value));
    }

    [Fact]
    public void IcePushesATiltedUnitAlongItself()
    {
        string output = new Session().PlayLevel1("key d down", "frames 9", "key d up", "show", "touch Side Ice 0 1", "frames 5", "show");

        var velocities = Shown(output, "Unit").Select(line => Vector(line, "velocity")).ToArray();
        // The unit was turned 30 degrees before touching the ice, yet it still had no sideways
        // speed.
        Assert.Equal(0, velocities[0].x);
        Assert.True(velocities[1].x > 0.5f, "the ice pushes along its right");
    }

    [Fact]
    public void WaterStartsTheJetsAndLeavingStopsThem()
    {
        string output = new Session().PlayLevel1("enter JetBottom Water", "frames 2", "show", "frames 1000", "show", "exit JetBottom Water", "frames 2", "show");

        string[] unit = Shown(output, "Unit");
        // In water the unit has no gravity and higher drag; leaving restores gravity 1 and drag
        // 0.1.
        Assert.EndsWith("gravity 0 drag 0.5", unit[0]);
        // The top flame shows at both in-water shows and is gone after leaving.
        Assert.Equal(2, Shown(output, "JetTopFlame").Length);
        Assert.Empty(Shown(output, "JetBottomFlame"));
        Assert.True(Vector(unit[1], "velocity").y > 0, "the top jet pushes along the unit's up");
        Assert.EndsWith("gravity 1 drag 0.1", unit[2]);
    }

    [Fact]
    public void WindPushesMoreTheSquarerTheUnitStands()
    {
        string upright = new Session().PlayLevel1("enter Side Wind", "frames 10", "show");
        string tilted = new Session().PlayLevel1("key d down", "frames 9", "key d up", "enter Side Wind", "frames 10", "show");

        float square = Vector(Shown(upright, "Unit").Single(), "velocity").x, slanted = Vector(Shown(tilted, "Unit").Single(), "velocity").x;
        // An upright unit gets 1.8 after ten frames of wind, and a 30-degree tilt gets less than
        // half of that.
        Assert.Equal(1.8f, square, 2);
        Assert.InRange(slanted, 0.1f, square / 2);
    }

    [Fact]
    public void ZonesAndTheFollowCameraMoveTheCamera()
    {
        var zone = new Session { SettingsFile = "{\"Settings\": {\"cameraSpeed\": 10}}" };
        string zoned = zone.PlayLevel1("enter Side CameraZone", "frames 48", "show", "frames 200", "show");
        var follow = new Session { SettingsFile = "{\"Settings\": {\"followCamera\": true, \"fov\": 4}}" };
        string followed = follow.PlayLevel1("frames 100", "show");

        string[] camera = Shown(zoned, "Camera");
        // With camera speed 10, after 48 frames the camera is about 10 units from the origin,
        // rounded to a whole unit.
        Assert.Equal(10, System.MathF.Sqrt(System.MathF.Pow(Vector(camera[0], "Camera").x, 2) + System.MathF.Pow(Vector(camera[0], "Camera").y, 2)), 0);
        // After 200 more frames the camera rests at the zone's target, with size 8.
        Assert.StartsWith("  Camera (20.00, 4.00) 0 size 8 ", camera[1]);
        Assert.Contains(" size 4 ", Shown(followed, "Camera").Single());
        Assert.True(Vector(Shown(followed, "Camera").Single(), "Camera").y < -1, "the camera follows the falling unit");
    }

    [Fact]
    public void LevelCameraIsFittedTo16By9()
    {
        string output = new Session().Run("screen 1000 1000", "click Levels", "click Level1", "frames 1", "show", "key escape down", "key escape up", "click Menu", "screen 2520 1080", "click Levels", "click Level1", "frames 1", "show");

        string[] camera = Shown(output, "Camera");
        // On a 1000 by 1000 screen the height is 9/16 = 0.5625, giving 0.56, and y is (1 - 0.5625)
        // / 2, giving 0.22.
        Assert.EndsWith("rect (x:0.00, y:0.22, width:1.00, height:0.56)", camera[0]);
        // On 2520 by 1080 the width is 1920 / 2520, giving 0.76, and x is (1 - 0.762) / 2, giving
        // 0.12.
        Assert.EndsWith("rect (x:0.12, y:0.00, width:0.76, height:1.00)", camera[1]);
    }

    [Fact]
    public void PauseStopsTimeAndCountsAndResumes()
    {
        string output = new Session().PlayLevel1("key escape down", "key escape up", "show", "click Settings", "show", "click SettingsBack", "show", "click Resume", "show",
            "key escape down", "key escape up", "key escape down", "key escape up", "enter Side EndZone", "frames 2", "show");

        string[] scene = Scenes(output);
        Assert.Contains("timeScale 0 cursor True", scene[0]);
        // The first 18 characters are "scene 2 time " followed by the time, so the clock has not
        // moved while paused in the settings.
        Assert.Equal(scene[0].Substring(0, 18), scene[1].Substring(0, 18));
        // The pause menu hides while the settings panel is open and shows again after leaving it.
        Assert.Equal(2, Shown(output, "PauseMenu").Length);
        Assert.Single(Shown(output, "SettingsPanel"));
        Assert.Contains("timeScale 1 cursor False", scene[3]);
        // The first pause counts and the second pause counts; the third escape only resumes.
        Assert.EndsWith("text \"2\"", Shown(output, "PauseCount").Single());
    }

    [Fact]
    public void RestartPutsTheUnitBackAndClearsTheRun()
    {
        string output = new Session().PlayLevel1("key d down", "frames 9", "key d up", "touch BumperBottom Ground 0 1", "untouch BumperBottom Ground",
            "enter Side EndZone", "frames 10", "key escape down", "key escape up", "key r down", "key r up", "show",
            "touch BumperBottom Ground 0 1", "untouch BumperBottom Ground", "show", "frames 60", "enter Side EndZone", "frames 2", "show");

        string[] unit = Shown(output, "Unit");
        Assert.Equal(0, Angle(unit[0]));
        Assert.InRange(Vector(unit[0], "Unit").y, -0.05f, 0);
        Assert.InRange(Vector(unit[0], "velocity").y, -0.4f, 0);
        // Restarting from the pause menu sets the time scale back to 1.
        Assert.Contains("timeScale 1", Scenes(output)[0]);
        Assert.Contains("EndFace animator: trigger Reset", output);
        // The multiplier is back to 1, so the next hit pushes with 2 bump powers; three frames of gravity pass.
        Assert.Equal(4, Vector(unit[1], "velocity").y - Vector(unit[0], "velocity").y + 3 * 9.81f * 0.02f, 1);
        // The Start trigger comes some frames after a finish, and neither finish here waits that
        // long.
        Assert.DoesNotContain("trigger Start", output);
        // The pause taken before the restart is cleared with the run.
        Assert.EndsWith("text \"0\"", Shown(output, "PauseCount").Single());
    }

    [Fact]
    public void EndZoneCompletesTheLevelOnce()
    {
        string output = new Session().PlayLevel1("frames 10", "enter Side EndZone", "frames 2", "enter BumperTop EndZone", "touch BumperBottom Ground 0 1", "show", "frames 48", "show", "click NextLevel", "frames 2", "show", "enter Side EndZone", "frames 2", "click StatsMenu", "show");

        int[] shows = Regex.Matches(output, "^scene", RegexOptions.Multiline).Select(m => m.Index).ToArray();
        Assert.Contains("cursor True", output.Substring(shows[0], 60));
        // The end zone is entered twice, by Side and by BumperTop, yet it is handled once.
        Assert.Single(Regex.Matches(output.Substring(0, shows[1]), "reset Reset"));
        // Once the level is complete, a bumper touch makes no bump.
        Assert.DoesNotContain("plays Bump", output);
        string[] time = Shown(output, "RunTime");
        // The run clock stops at the finish, so both shows read the same time.
        Assert.Equal(time[0], time[1]);
        Assert.EndsWith("text \"0.22\"", time[0]);
        Assert.InRange(output.IndexOf("trigger Start"), shows[0], shows[1]);
        Assert.Contains("scene 3", output);
        Assert.Contains("Music plays Level2Music", output);
        Assert.Contains("scene 1", Scenes(output).Last());
    }

    [Fact]
    public void SpeedRunChainsTheLevelsOnOneClock()
    {
        string output = new Session().Run("click SpeedRun", "frames 10", "enter Side EndZone", "frames 10", "show", "key r down", "key r up", "frames 10", "show",
            "enter Side EndZone", "frames 10", "enter Side EndZone", "frames 2", "show", "click StatsMenu", "click Levels", "click Level1", "show", "enter Side EndZone", "frames 2", "show");

        string[] scene = Scenes(output);
        // Finishing level 1 in a speed run goes straight on to level 2 (scene 3), and a restart
        // there goes back to level 1.
        Assert.StartsWith("scene 3", scene[0]);
        Assert.StartsWith("scene 2", scene[1]);
        Assert.StartsWith("scene 3", scene[2]);
        string[] time = Shown(output, "RunTime");
        Assert.Equal(2, time.Length);
        // The restart set the clock back, so 0.48 s counts only what follows it, carried across
        // both levels.
        Assert.EndsWith("text \"0.48\"", time[0]);
        // A plain level started after the speed run times itself alone: 0.04 s is two steps of
        // 0.02 s.
        Assert.EndsWith("text \"0.04\"", time[1]);

        // A pause from an earlier level is not counted in the run.
        string afterPause = new Session().PlayLevel1("key escape down", "key escape up", "click Menu", "frames 2", "click SpeedRun", "frames 2",
            "enter Side EndZone", "frames 2", "enter Side EndZone", "frames 2", "show");
        Assert.EndsWith("text \"0\"", Shown(afterPause, "PauseCount").Single());
    }

    [Fact]
    public void SettingsReachTheGameAndSettingsFile()
    {
        var game = new Session();
        string output = game.PlayLevel1("key escape down", "key escape up", "click Settings", "click Audio", "set MusicVolume 0", "click AudioBack", "click Gameplay",
            "set RotateSpeed 12", "set FollowCamera true", "set FOV 4", "set CursorRotation true", "set BumperHue 180", "show", "click GameplayBack", "click SettingsBack");
        string saved = game.SettingsFile;
        string next = game.Run("click Settings", "click Gameplay", "show", "click GameplayBack", "click Reset", "click Gameplay", "show");

        // A music volume of 0 reaches the mixer as -80.
        Assert.Contains("mixer music -80 sfx 10", output);
        Assert.EndsWith("colour RGBA(0.713, 0.990, 0.990, 1.000)", Shown(output, "BumperTop").Single());
        Assert.EndsWith("colour RGBA(0.713, 0.990, 0.990, 1.000)", Shown(output, "BumperHueKnob").Single());
        Assert.EndsWith("value 4", Shown(output, "FOV").Single());
        Assert.EndsWith("value 12 locked", Shown(output, "RotateSpeed").Single());
        Assert.Contains("\"musicVolume\": -80", saved);
        Assert.Contains("\"rotateSpeed\": 9", saved);
        Assert.Contains("\"useCursorRotation\": true", saved);
        // Reset turns cursor rotation off again, so rotate speed goes back to 3 and is no longer
        // locked.
        Assert.Equal(new[] { "value 9 locked", "value 3" }, Shown(next, "RotateSpeed").Select(line => line.Substring(line.IndexOf("value"))));
        Assert.Contains("\"rotateSpeed\": 3", game.SettingsFile);
    }

    [Theory]
    [InlineData("\"rotateSpeed\": 1", "set RotateSpeed 0")]
    [InlineData("\"useCursorRotation\": true", "set CursorRotation true")]
    [InlineData("\"showTimer\": true", "set Timer true")]
    [InlineData("\"fov\": 4", "set FollowCamera true", "set FOV 4")]
    [InlineData("\"followCamera\": true", "set FollowCamera true")]
    [InlineData("\"cameraSpeed\": 5", "set CameraSpeed 5")]
    [InlineData("\"bumperHue\": 90", "set BumperHue 90")]
    [InlineData("\"sideHue\": 90", "set SideHue 90")]
    public void EachGameplaySettingIsSavedAsItChanges(string saved, params string[] changes)
    {
        var game = new Session();
        game.Run(new[] { "click Settings", "click Gameplay" }.Concat(changes).ToArray());

        Assert.Contains(saved, game.SettingsFile);
    }

    [Fact]
    public void ReboundKeysAreSavedAppliedAndShown()
    {
        var game = new Session();
        // Move slot 1 is the left key, which is saved as leftControl.
        game.Run("click Settings", "click Controls", "rebind Move 1 j", "click ControlsBack", "click SettingsBack");
        // Restart is rebound in mid-level, and the two escapes pause and then resume.
        string output = game.PlayLevel1("rebind Restart 0 t", "key escape down", "key escape up", "key escape down", "key escape up",
            "key j down", "frames 9", "key j up", "show");
        string labels = game.Run("click Settings", "click Controls", "show");

        Assert.Equal(30, Angle(Shown(output, "Unit").Single()));
        Assert.Contains("\"leftControl\": \"j\"", game.SettingsFile);
        Assert.Contains("\"restartControl\": \"t\"", game.SettingsFile);
        Assert.EndsWith("text \"j\"", Shown(labels, "LeftKey").Single());
        Assert.EndsWith("text \"t\"", Shown(labels, "RestartKey").Single());
    }

    [Fact]
    public void TimerShowsTheRunTimeWhileItIsOn()
    {
        var game = new Session { SettingsFile = "{\"Settings\": {\"showTimer\": true}}" };
        string on = game.PlayLevel1("frames 50", "show", "enter Side EndZone", "frames 50", "show");
        string off = new Session().PlayLevel1("frames 49", "show");

        string[] timer = Shown(on, "Timer");
        // 50 steps of 0.02 s give 1.00.
        Assert.EndsWith("text \"1.00\"", timer[0]);
        // The timer stops shortly after the end zone is entered: 1.04, not 2.00.
        Assert.EndsWith("text \"1.04\"", timer[1]);
        Assert.Empty(Shown(off, "Timer"));
    }
}
