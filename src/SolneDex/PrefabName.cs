namespace SolneDex
{
    /// <summary>
    /// A poolable prefab, by its index in PoolablePrefabDB's list.
    /// </summary>
    public enum PrefabName
    {
        Invalid = -1,
        AlphaPlane,
        AwardEffect,
        VisualEffect_Award,
        VisualEffect_Award10,
        VisualEffect_Lightning,
        BubbleScore,
        BubbleCombo,
        BubbleParse,
        KittenSpine,
        SpineMouse,
        SpineRabbit,
        SpineOwl,
        CollectionDiamond,
        DragonActor,
        Balloon,
        SfxSound,
        AssimilateSkillEffect,
    }
}
