namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The grid of the level being played: its spaces by hex Y (row key) and offset column (x in the row).
    /// A null space is an empty cell.
    /// </summary>
    public class LevelData
    {
        static LevelData s_instance;

        public static LevelData Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new LevelData();
                }
                return s_instance;
            }
        }

        public GridList<GridSpaceDef> gridList { get; private set; }

        public LevelData()
        {
            gridList = new GridList<GridSpaceDef>();
        }

        public GridSpaceDef GetItem(HexPoint point)
        {
            int col, row;
            GameUtil.HexPointToOffsetPoint(point.X, point.Y, out col, out row);
            return gridList.GetCell(col, point.Y);
        }

        /// <summary>Puts the space at the point (null empties it); false when the point is out of the grid's range.</summary>
        public bool ReplaceItem(HexPoint point, GridSpaceDef space)
        {
            int col, row;
            GameUtil.HexPointToOffsetPoint(point.X, point.Y, out col, out row);
            if (space == null)
            {
                gridList.RemoveCell(col, point.Y);
                return true;
            }
            return gridList.Replace(col, point.Y, space);
        }
    }
}
