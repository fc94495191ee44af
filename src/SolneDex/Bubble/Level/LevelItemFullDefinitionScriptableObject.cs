using UnityEngine;

namespace SolneDex.Bubble.Level
{
    /// <summary>
    /// Resources/LevelData/Level_{n}: one level's full definition.
    /// </summary>
    public class LevelItemFullDefinitionScriptableObject : ScriptableObject
    {
        public LevelItemFullDefinition m_level;
    }
}
