namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The play layout is done: the gadget and rescue regions can be measured from their colliders.
    /// </summary>
    public class OnSetupGadageRegionEvent
    {
    }
}
