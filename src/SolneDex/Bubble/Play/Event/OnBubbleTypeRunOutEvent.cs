namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The last bubble of a type and colour left the board.
    /// </summary>
    public class OnBubbleTypeRunOutEvent
    {
        public BubbleTypeColor typeColor;
    }
}
