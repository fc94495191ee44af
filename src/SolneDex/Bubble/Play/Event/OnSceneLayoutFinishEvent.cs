namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The play scene's camera, shooter and play area are laid out.
    /// </summary>
    public class OnSceneLayoutFinishEvent
    {
    }
}
