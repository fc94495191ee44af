/*
 * Level-modify action with no behavior of its own; it only reports its class name as ActionName.
 */
namespace SolneDex.Bubble.Play
{
    public class BubbleLavaAction : LevelModifyAction
    {
        public override string ActionName => GetType().Name;
    }
}
