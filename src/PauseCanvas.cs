/// <summary>
/// Adds nothing to MenuCanvas; each level puts its Resume, Settings, Restart and Menu buttons under
/// it.
/// </summary>
public class PauseCanvas : MenuCanvas
{
}
