/*
 * Keeps one row of cells in a fixed 40-slot array, with column x stored at slot x + 20, so only x
 * from -20 to 19 can hold a cell. Insert, Replace and Remove keep Count and the half-open span
 * [BufferStart, BufferEnd), which covers every stored cell; a null slot counts as empty. Reset
 * empties the row for reuse, and the linked-list node made in the constructor stays with it.
 */
using System.Collections.Generic;

namespace SolneDex
{
    /// <summary>
    /// One row of a GridList: a fixed buffer of cells indexed by x, with the range in use.
    /// </summary>
    public class GridListRow<TCell>
    {
        public const int HALF_WIDTH = 20;

        public LinkedListNode<GridListRow<TCell>> rowNode { get; private set; }
        public int Y;
        public TCell[] RowData { get; private set; }
        public int Count { get; private set; }
        /// <summary>
        /// Span of occupied slots: BufferStart is the lowest occupied slot and BufferEnd is one
        /// past the highest; both are 0 when the row is empty.
        /// </summary>
        public int BufferStart { get; private set; }
        public int BufferEnd { get; private set; }

        /// <summary>The roof row, y 0, stays while the grid lives.</summary>
        public bool IsRootRow { get { return Y == 0; } }

        public GridListRow()
        {
            rowNode = new LinkedListNode<GridListRow<TCell>>(this);
            RowData = new TCell[HALF_WIDTH * 2];
        }

        public int GetRangeX(int x)
        {
            return x + HALF_WIDTH;
        }

        public bool isEmpty()
        {
            return Count == 0;
        }

        public TCell this[int x]
        {
            get
            {
                int i = GetRangeX(x);
                return i >= 0 && i < RowData.Length ? RowData[i] : default(TCell);
            }
        }

        public bool Contain(int x)
        {
            return this[x] != null;
        }

        public bool Insert(int x, TCell cell)
        {
            int i = GetRangeX(x);
            // Refuses an occupied slot; Replace is the call that overwrites.
            if (i < 0 || i >= RowData.Length || RowData[i] != null) return false;
            Put(i, cell);
            return true;
        }

        public bool Replace(int x, TCell cell)
        {
            int i = GetRangeX(x);
            if (i < 0 || i >= RowData.Length) return false;
            // Overwriting a filled slot leaves Count and the span alone; filling an empty slot
            // goes through Put so both are updated.
            if (RowData[i] != null) RowData[i] = cell;
            else Put(i, cell);
            return true;
        }

        public bool Remove(int x)
        {
            int i = GetRangeX(x);
            if (i < 0 || i >= RowData.Length || RowData[i] == null) return false;
            RowData[i] = default(TCell);
            // Example: cells at slots 5 and 9 give span [5, 10); removing slot 9 walks BufferEnd
            // down to 6 and leaves BufferStart at 5.
            Count--;
            while (BufferEnd > BufferStart && RowData[BufferEnd - 1] == null) BufferEnd--;
            while (BufferStart < BufferEnd && RowData[BufferStart] == null) BufferStart++;
            // When the last cell goes, the two loops leave BufferStart equal to BufferEnd at some
            // slot; this sets both back to 0.
            if (Count == 0) BufferStart = BufferEnd = 0;
            return true;
        }

        public void Reset()
        {
            System.Array.Clear(RowData, 0, RowData.Length);
            Count = 0;
            BufferStart = BufferEnd = 0;
            // With Y back at 0, a reset row reports IsRootRow until Y is set again.
            Y = 0;
        }

        void Put(int i, TCell cell)
        {
            RowData[i] = cell;
            if (Count == 0)
            {
                BufferStart = i;
                BufferEnd = i + 1;
            }
            else
            {
                if (i < BufferStart) BufferStart = i;
                if (i >= BufferEnd) BufferEnd = i + 1;
            }
            Count++;
        }
    }
}
