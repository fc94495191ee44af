/*
 * A level's episode number and its coin and time unlock values.
 */
using System;

namespace SolneDex.Bubble.Level
{
    [Serializable]
    public class LevelItemDefinition
    {
        public int m_episodeName;
        public int m_coinToUnlock;
        public float m_timeToUnlock;
    }
}
