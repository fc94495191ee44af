namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// An ammo slot got a new bubble (or was emptied); colorInfo is that bubble's colour, if any.
    /// </summary>
    public class OnBubbleAmmoSlotSwithEvent
    {
        public BubbleSlotName slot;
        public BubbleEntity bubbleAmmo;
        public BubbleColorMap colorInfo;
    }
}
