namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The ability a bubble's effect uses on its effected bubbles.
    /// </summary>
    public enum BubbleEffectAbilityType
    {
        None,
    }
}
