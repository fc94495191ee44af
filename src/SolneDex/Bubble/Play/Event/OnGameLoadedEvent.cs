namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The play scene and its services are set up.
    /// </summary>
    public class OnGameLoadedEvent
    {
    }
}
