namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Attributes a bubble carries besides its type (BubbleEntity.m_attr, as uint bits).
    /// Frozen (Ice) and covered (Cloud) bubbles do not match: the finder's mask 5.
    /// </summary>
    [System.Flags]
    public enum BubbleAttrFlagType : uint
    {
        None = 0,
        Ice = 1 << 0,
        Punishment = 1 << 1,
        Cloud = 1 << 2,
        Shield = 1 << 3,
        Tint = 1 << 4,
        AttachedAnimal = 1 << 5,
    }
}
