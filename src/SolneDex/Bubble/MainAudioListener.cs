namespace SolneDex.Bubble
{
    /// <summary>
    /// The kernel object that hears the game: music and sound events are posted from it, and pooled
    /// sound entities are placed at it.
    /// </summary>
    public class MainAudioListener : Singleton<MainAudioListener>
    {
    }
}
