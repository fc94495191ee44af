namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// A level starts playing (again after a restart).
    /// </summary>
    public class OnGameStartEvent
    {
        public bool isRestart;
    }
}
