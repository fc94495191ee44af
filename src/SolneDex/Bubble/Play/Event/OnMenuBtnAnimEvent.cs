namespace SolneDex.Bubble.Play.Event
{
    /// <summary>
    /// The in-game menu opens or closes: start or end of its animation.
    /// </summary>
    public class OnMenuBtnAnimEvent
    {
        public bool isOpened;
        public bool isAnimStart;
    }
}
