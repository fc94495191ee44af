namespace SolneDex.UI.InOut
{
    /// <summary>
    /// An in/out animation set; the value indexes UIInOutAnimation.m_animationSetList.
    /// </summary>
    public enum UIAnimationType
    {
        In,
        Out,
    }
}
