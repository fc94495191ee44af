using System.Collections.Generic;

namespace SolneDex.Bubble
{
    /// <summary>
    /// A cell of the hex grid in axial coordinates: X along the row, Y the row (up).
    /// Each row up is shifted half a cell right, so NorthEast is (0, 1) and SouthWest (0, -1).
    /// </summary>
    public struct HexPoint
    {
        public int X;
        public int Y;

        public HexPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static readonly HexPoint Zero = new HexPoint(0, 0);
        public static readonly HexPoint West = new HexPoint(-1, 0);
        public static readonly HexPoint East = new HexPoint(1, 0);
        public static readonly HexPoint NorthWest = new HexPoint(-1, 1);
        public static readonly HexPoint NorthEast = new HexPoint(0, 1);
        public static readonly HexPoint SouthWest = new HexPoint(0, -1);
        public static readonly HexPoint SouthEast = new HexPoint(1, -1);

        public static readonly IList<HexPoint> MainDirections =
            new[] { East, NorthEast, NorthWest, West, SouthWest, SouthEast };

        public static HexPoint operator +(HexPoint a, HexPoint b)
        {
            return new HexPoint(a.X + b.X, a.Y + b.Y);
        }

        public static bool operator ==(HexPoint a, HexPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(HexPoint a, HexPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is HexPoint && this == (HexPoint)obj;
        }

        /// <summary>Unique for every cell with X and Y in [-32768, 32767].</summary>
        public override int GetHashCode()
        {
            return (Y << 16) | (X & 0xFFFF);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
