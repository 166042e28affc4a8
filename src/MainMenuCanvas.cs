/// <summary>
/// Adds nothing to MenuCanvas; the menu puts the Levels, SpeedRun, Settings and Quit buttons under
/// it.
/// </summary>
public class MainMenuCanvas : MenuCanvas
{
}
