namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The shooter's ammo slots, also their index: First is fired, Second is next, Third is locked.
    /// </summary>
    public enum BubbleSlotName
    {
        First = 0,
        Second = 1,
        Third = 2,
        Max = 3,
    }
}
