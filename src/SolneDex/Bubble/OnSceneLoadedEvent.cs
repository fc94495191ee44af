/*
 * Holds the scene that a scene-loaded notification refers to.
 */
namespace SolneDex.Bubble
{
    public struct OnSceneLoadedEvent
    {
        public BaseScene scene;
    }
}
