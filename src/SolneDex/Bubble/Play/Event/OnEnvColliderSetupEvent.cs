namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The walls and triggers around the play area are placed.
    /// </summary>
    public class OnEnvColliderSetupEvent
    {
    }
}
