namespace SolneDex.Bubble.Audio
{
    /// <summary>
    /// The music tracks; "Music_" + the name is the Fabric switch.
    /// </summary>
    public enum MusicType
    {
        Level,
        GamePlay,
    }
}
