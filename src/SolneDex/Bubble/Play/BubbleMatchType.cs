namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Why a bubble leaves the board in a match: not at all, or in a group of one colour.
    /// </summary>
    public enum BubbleMatchType
    {
        None,
        Color,
    }
}
