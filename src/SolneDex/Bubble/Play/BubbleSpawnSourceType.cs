namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Where a bubble came from: the level data, a booster, a tutorial, a punishment or a replenishment.
    /// </summary>
    public enum BubbleSpawnSourceType
    {
        Predefine,
        Inventory,
        Tutorials,
        Punishment,
        UserReplenishment,
    }
}
