namespace SolneDex.Bubble
{
    /// <summary>
    /// Where a sliding panel is in its open/close cycle.
    /// </summary>
    public enum PanelState
    {
        Closed,
        Openning,
        Openned,
        Closing,
    }
}
