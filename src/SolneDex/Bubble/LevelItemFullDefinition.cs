using System;

namespace SolneDex.Bubble
{
    /// <summary>
    /// One level as the game plays it.
    /// </summary>
    [Serializable]
    public class LevelItemFullDefinition
    {
        public int m_levelName;
        public int m_episodeName;
    }
}
