/*
 * Groups a level number with its definition and saved status.
 */
namespace SolneDex.Bubble.Level
{
    public class LevelItemInfo
    {
        public int m_levelName;
        public LevelItemDefinition m_definition;
        public LevelItemStatus m_status;
    }
}
