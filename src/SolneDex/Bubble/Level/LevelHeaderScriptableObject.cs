using UnityEngine;

namespace SolneDex.Bubble.Level
{
    /// <summary>
    /// Resources/LevelData/LevelHeader: every level and episode of the game.
    /// </summary>
    public class LevelHeaderScriptableObject : ScriptableObject
    {
        public LevelItemDefinition[] m_levels;
        public EpisodeDefinition[] m_episodes;
    }
}
