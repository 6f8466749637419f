/// <summary>
/// Holds the pause flag that planes, bullets, pickups and the match timer check.
/// </summary>
public class PauseScreenController
{
    public static bool isPaused = false;
}
