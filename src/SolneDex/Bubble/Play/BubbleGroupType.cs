namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// A grid space alone, in a chain of spaces, or in a pattern of spaces held by one big bubble.
    /// </summary>
    public enum BubbleGroupType
    {
        Single,
        Group_Chain,
        Group_Pattern,
    }
}
