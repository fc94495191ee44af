namespace SolneDex.UI.InOut
{
    /// <summary>
    /// One animation of a set; the value indexes the set's m_animations.
    /// </summary>
    public enum UIBaseAnimationType
    {
        Move,
        Rotate,
        Scale,
        Fade,
    }
}
