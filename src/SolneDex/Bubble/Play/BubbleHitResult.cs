namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// What an attached player bubble did to one neighbour.
    /// </summary>
    public class BubbleHitResult
    {
        /// <summary>
        /// This is the neighbour that was hit, not the player bubble that attached.
        /// </summary>
        public BubbleEntity bubble;
        public bool isDamagedByHit;
        public bool isKilledByHit;
    }
}
