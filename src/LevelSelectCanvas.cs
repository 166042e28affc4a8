/// <summary>
/// Adds nothing to MenuCanvas; the menu puts the Level1, Level2 and LevelsBack buttons under it.
/// </summary>
public class LevelSelectCanvas : MenuCanvas
{
}
