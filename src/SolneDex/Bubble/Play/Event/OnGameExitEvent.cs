namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The play scene is left.
    /// </summary>
    public class OnGameExitEvent
    {
    }
}
