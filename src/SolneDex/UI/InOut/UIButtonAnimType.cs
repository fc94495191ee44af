namespace SolneDex.UI.InOut
{
    /// <summary>
    /// A button animation set: its idle loop or its click punch; the value indexes UIButton.m_animationSetList.
    /// </summary>
    public enum UIButtonAnimType
    {
        Normal,
        Click,
    }
}
