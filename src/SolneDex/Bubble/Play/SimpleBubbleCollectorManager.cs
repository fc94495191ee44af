namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// A collector without buckets: whatever falls into a collector is simply collected.
    /// </summary>
    public class SimpleBubbleCollectorManager : BaseBubbleCollectorManager
    {
        public override void OnCollect(BubbleCollector collector, ICollectable collectable)
        {
            collectable.OnCollected();
        }
    }
}
