namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The shape of a pattern group: T7 is a cell and its six neighbours.
    /// </summary>
    public enum BubbleGroupPatternType
    {
        None,
        T7,
    }
}
