/*
 * Tests that drive the game through Session with typed commands and check the text it prints. Each
 * test starts a fresh process, and PlayLevel1 first picks level 1 from the menu. Shown and Scenes
 * pick out the lines that each `show` printed. BumpsBetweenShows counts the bump sounds that play
 * between successive shows.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Session;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// The multiline ^ splits the output at each line that starts with "scene", so n shows give n+1
    /// parts; the last part follows the final show and is dropped. For three shows, the counts are
    /// for before the first show, first to second, and second to third.
    /// </summary>
    private static int[] BumpsBetweenShows(string output) =>
        Regex.Split(output, "^scene", RegexOptions.Multiline).SkipLast(1).Select(part => Regex.Matches(part, @"Sfx\d plays").Count).ToArray();

    [Fact]
    public void MissingOrUnreadableSettingsGiveTheDefaults()
    {
        // The rotateSpeed value is a string where the other checks expect a number, so this file
        // must fall back to the same defaults as having no file.
        var unreadable = new Session { SettingsFile = "{\"Settings\": {\"rotateSpeed\": \"fast\"}}" };
        string[] outputs = { new Session().Run("click Settings", "click Gameplay", "show"), unreadable.Run("click Settings", "click Gameplay", "show") };

        foreach (string output in outputs)
        {
            Assert.Contains("mixer music 10 sfx 10", output);
            // Single also fails the test unless exactly one RotateSpeed line was shown.
            Assert.EndsWith("value 3", Shown(output, "RotateSpeed").Single());
            Assert.EndsWith("value 6 locked", Shown(output, "FOV").Single());
        }
    }

    [Fact]
    public void BumpCooldownsSpaceTheBouncesOfAHeldContact()
    {
        // Expected: no bumps before the first show and four while the Ground contact is held. In
        // the last part, no frames pass between the touches, so only one of the two bumps.
        string output = new Session().PlayLevel1("frames 50", "show", "touch BumperBottom Ground 0 1", "frames 19", "untouch BumperBottom Ground", "show",
            "frames 10", "touch BumperBottom Ground 0 1", "untouch BumperBottom Ground", "touch BumperTop Ice 0 -1", "untouch BumperTop Ice", "show");

        // The same collider waits 0.1 s, any other 0.05 s.
        Assert.Equal(new[] { 0, 4, 1 }, BumpsBetweenShows(output));
    }

    [Fact]
    public void IceBouncesOnlySquareHitsAndNotWhileOnIce()
    {
        string output = new Session().PlayLevel1("key d down", "frames 22", "key d up", "frames 30", "show",
            "touch BumperBottom Ice 0 1", "untouch BumperBottom Ice", "key a down", "frames 22", "key a up", "show",
            "touch BumperBottom Ice 0 1", "frames 2", "untouch BumperBottom Ice", "frames 10", "show",
            "touch BumperBottom Ice 0 1", "untouch BumperBottom Ice", "frames 60", "show",
            "touch BumperBottom Ice 0 1", "untouch BumperBottom Ice", "show");

        // Only the third and fifth parts expect a bump.
        Assert.Equal(new[] { 0, 0, 1, 0, 1 }, BumpsBetweenShows(output));
    }

    [Fact]
    public void JetsStayOnWhileEitherIsInWater()
    {
        // The first show comes while only JetTop is still in water, and the second comes after
        // both jets have left.
        string output = new Session().PlayLevel1("enter JetBottom Water", "enter JetTop Water", "frames 2", "exit JetBottom Water", "frames 2", "show",
            "exit JetTop Water", "frames 2", "show");

        string[] unit = Shown(output, "Unit");
        Assert.EndsWith("gravity 0 drag 0.5", unit[0]);
        Assert.Single(Shown(output, "JetTopFlame"));
        Assert.EndsWith("gravity 1 drag 0.1", unit[1]);
    }

    [Fact]
    public void NextLevelOnTheLastLevelReplaysIt()
    {
        string output = new Session().Run("click Levels", "click Level2", "enter Side EndZone", "frames 2", "show", "click NextLevel", "frames 2", "show");

        // The first seven characters are enough to name the scene, so both shows must still be on
        // scene 3.
        Assert.Equal(new[] { "scene 3", "scene 3" }, Scenes(output).Select(line => line.Substring(0, 7)));
        Assert.Single(Shown(output, "RunStatsPanel"));
        Assert.Contains("trigger Reset", output);
    }

    [Fact]
    public void WrongCommandsAndNamesAreHarmless()
    {
        // "key" has no arguments and Levels is not a Toggle. The later click must still open
        // LevelSelect.
        string output = new Session().Run("jump", "click Nothing", "set Levels 3", "key", "click Levels", "show");

        Assert.Contains("unknown command: jump", output);
        Assert.Contains("click Nothing: no active Button named Nothing", output);
        Assert.Contains("set Levels 3: no active Toggle named Levels", output);
        Assert.Single(Shown(output, "LevelSelect"));
    }
}
