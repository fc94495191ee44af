namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The level's grid is loaded (again after a restart).
    /// </summary>
    public class OnLevelLoadedEvent
    {
        public bool m_isReload;
    }
}
