/*
 * Groups an episode's number with its definition and saved status.
 */
namespace SolneDex.Bubble.Level
{
    public class EpisodeInfo
    {
        public int m_episodeName;
        public EpisodeDefinition m_episodeDefinition;
        public EpisodeStatus m_episodeStatus;
    }
}
