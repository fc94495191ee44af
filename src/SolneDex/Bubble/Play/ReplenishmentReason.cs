namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Why shots were added to the shooter's queue.
    /// </summary>
    public enum ReplenishmentReason
    {
        Award10,
        Replenishment,
    }
}
