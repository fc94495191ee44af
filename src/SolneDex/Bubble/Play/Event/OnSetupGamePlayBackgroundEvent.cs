using UnityEngine;

namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The play layout is done: region is the game camera's rect the background must cover.
    /// </summary>
    public class OnSetupGamePlayBackgroundEvent
    {
        public Rect region;
    }
}
