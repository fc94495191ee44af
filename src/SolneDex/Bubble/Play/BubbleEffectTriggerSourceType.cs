namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// What set off a bubble's effect: nothing yet, being shot, or being hit by the shot bubble.
    /// </summary>
    public enum BubbleEffectTriggerSourceType
    {
        None,
        Shooting,
        HitByShootingBubble,
    }
}
