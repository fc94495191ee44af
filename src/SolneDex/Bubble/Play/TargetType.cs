namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The goal of a level; it chooses the game mode and its game target.
    /// </summary>
    public enum TargetType
    {
        Collection,
        DestroyDevil,
        SaveAnimal,
        SaveGhost,
    }
}
