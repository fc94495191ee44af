/*
 * A serializable record of one episode's unlock flags, star total, unlocked and passed level
 * counts, and the coins and time spent unlocking it.
 */
using System;

namespace SolneDex.Bubble.Level
{
    /// <summary>
    /// An episode's progress, saved as EpisodeStatus/ES_{episode}.bin.
    /// </summary>
    [Serializable]
    public class EpisodeStatus
    {
        public int m_episodeName;
        public bool m_isUnlock;
        public bool m_isAllLevelUnlocked;
        public bool m_isAllLevelPass;
        public int m_starCount;
        public int m_unlockedLevelCount;
        public int m_passLevelCount;
        public int m_coinUsedToUnlocked;
        public float m_timeUsedToUnlocked;
    }
}
