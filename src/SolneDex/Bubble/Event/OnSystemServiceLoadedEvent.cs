/*
 * A struct payload holding the SystemService that an event refers to.
 */
namespace SolneDex.Bubble.Event
{
    public struct OnSystemServiceLoadedEvent
    {
        public SystemService service;
    }
}
