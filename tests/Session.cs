using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// The start, run fresh in a folder of its own on typed commands, as a player runs it.
/// </summary>
public sealed class Session
{
    public readonly string folder = Directory.CreateTempSubdirectory().FullName;

    public string SettingsFile
    {
        get => File.ReadAllText(Path.Combine(folder, "Settings.txt"));
        set => File.WriteAllText(Path.Combine(folder, "Settings.txt"), value);
    }

    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using Process game = Process.Start(start);
        game.StandardInput.Write(string.Join('\n', commands) + '\n');
        game.StandardInput.Close();
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        return output;
    }

    /// <summary>Runs the commands after choosing level 1 from the menu.</summary>
    public string PlayLevel1(params string[] commands) => Run(new[] { "click Levels", "click Level1" }.Concat(commands).ToArray());

    /// <summary>The lines that `show` printed first, with the scene, time and cursor, in order.</summary>
    public static string[] Scenes(string output) => output.Split('\n').Where(line => line.StartsWith("scene")).ToArray();

    /// <summary>The lines that `show` printed for one object, in order.</summary>
    public static string[] Shown(string output, string name) =>
        output.Split('\n').Where(line => line.StartsWith("  " + name + " ")).ToArray();

    /// <summary>A vector in a shown line: its position after the name, or the one after a label.</summary>
    public static (float x, float y) Vector(string line, string label)
    {
        Match match = Regex.Match(line, Regex.Escape(label) + @" \((-?[\d.]+), (-?[\d.]+)\)");
        return (Number(match.Groups[1].Value), Number(match.Groups[2].Value));
    }

    /// <summary>The angle that follows the position in a shown line.</summary>
    public static float Angle(string line) => Number(Regex.Match(line, @"\) (-?[\d.]+)").Groups[1].Value);

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
