namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Kind of in-play tutorial; the name is also the prefab name under Resources/GamePlay/Tutorials.
    /// </summary>
    public enum TutorialType
    {
        FirstStart,
        Inventory,
    }
}
