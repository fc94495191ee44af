namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The play scene is entered from another scene, before the level loads.
    /// </summary>
    public class OnGameEnterEvent
    {
    }
}
