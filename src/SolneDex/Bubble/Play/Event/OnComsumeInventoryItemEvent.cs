namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// A booster was used by a shot: a special bubble type, or an item such as the shield.
    /// </summary>
    public class OnComsumeInventoryItemEvent
    {
        public BubbleType.Type bubbleType;
        public GameItem.Type itemType;
    }
}
