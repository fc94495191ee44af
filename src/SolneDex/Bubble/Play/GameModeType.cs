namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// How a level is played: CLASSIC (Collection, SaveAnimal), HIT (DestroyDevil), WHEEL (SaveGhost).
    /// </summary>
    public enum GameModeType
    {
        CLASSIC,
        HIT,
        WHEEL,
    }
}
