/*
 * A serializable record of one level's unlock state, best stars and score, win and loss counts,
 * and its last result, stars and score, which UIWinPopup displays.
 */
using System;

namespace SolneDex.Bubble.Level
{
    /// <summary>
    /// A level's progress, saved as LevelStatus/LS_{level}.bin.
    /// </summary>
    [Serializable]
    public class LevelItemStatus
    {
        public int m_levelName;
        public bool m_isUnlocked;
        public int m_coinUsedToUnlocked;
        public float m_timeLeftToUnlock;
        public int m_highestStars;
        public int m_highestScore;
        public int m_winCount;
        public int m_loseCount;
        public GameResultType m_lastPlayResult;
        public int m_lastStars;
        public int m_lastScore;
    }
}
