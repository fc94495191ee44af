using System;

namespace SolneDex.Bubble.Level
{
    /// <summary>
    /// An episode's levels run from m_levelNameStart to m_levelNameEnd, the end excluded.
    /// </summary>
    [Serializable]
    public class EpisodeDefinition
    {
        public int m_levelNameStart;
        public int m_levelNameEnd;
        public bool m_isTBC;
        public int m_coinToUnlock;
        public float m_timeToUnlock;

        public int GetLevelCount()
        {
            return m_levelNameEnd - m_levelNameStart;
        }
    }
}
