namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The level is about to be loaded from its definition.
    /// </summary>
    public class OnBeforeLoadLevelDataEvent
    {
        public LevelItemFullDefinition levelDefinition;
    }
}
