namespace SolneDex.Bubble
{
    /// <summary>
    /// What the player's shot bubble did once attached: nothing, a colour match, or a special effect.
    /// </summary>
    public enum PlayerBubbleMatchResult
    {
        Miss,
        Match,
        TriggerEffect,
    }
}
