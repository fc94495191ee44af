namespace SolneDex.UI.InOut
{
    /// <summary>
    /// Where a move animation goes out to (and comes in from).
    /// </summary>
    public enum MoveType
    {
        ParentPosition,
        LocalPosition,
        /// <summary>
        /// Edge values offset the start position by one root canvas size. The nine values below are
        /// fixed positions built from that size.
        /// </summary>
        TopScreenEdge,
        RightScreenEdge,
        BottomScreenEdge,
        LeftScreenEdge,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
