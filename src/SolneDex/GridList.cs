/*
 * Keeps a vertically unbounded grid as a run of consecutive row objects, linked from the highest Y
 * at the head to the lowest at the tail, with a 500-slot array indexed by Y modulo 500 for direct
 * lookup. SetCell grows the run row by row until it covers the requested Y, and after each insert
 * or removal the empty, non-root rows at either end go back to a pool when that end's flag is set.
 * Each pooled row carries the linked-list node it is threaded on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex
{
    /// <summary>
    /// Infinity grid for a bubble wrapping game
    /// </summary>
    public class GridList<TCell>
    {
        /// <summary>
        /// Returned by FirstRowHeight and LastRowHeight when no rows exist, since any other int can
        /// be a real row Y.
        /// </summary>
        public const int INVALID_HEIGHT = int.MinValue;

        #region Variable
        public int m_bufferHeight { get; private set; }
        #endregion

        #region MeatData

        /// <summary>
        /// Slot WrapHeight(Y) holds the row for Y, so live rows must span fewer than m_bufferHeight
        /// values; a row wrapping onto an occupied slot is refused in AppendFirst and AppendLast.
        /// </summary>
        GridListRow<TCell>[] m_buffer;
        LinkedList<GridListRow<TCell>> m_cellRowsList;

        /// <summary>
        /// The head of the list, which holds the highest Y.
        /// </summary>
        public GridListRow<TCell> FirstRow
        {
            get
            {
                LinkedListNode<GridListRow<TCell>> node = m_cellRowsList.First;
                if (node == null) return null;
                return node.Value;
            }
        }

        public GridListRow<TCell> LastRow
        {
            get
            {
                var node = m_cellRowsList.Last;
                if (node == null) return null;
                return node.Value;
            }
        }
        #endregion

        #region UnUsedRowDeleteControl

        public ObjectPool<GridListRow<TCell>> m_rowPool { get; private set; }

        private bool _removeUnusedHeadRow;
        private bool _removeUnusedTailRow;

        public void SetRemoveUnusedHeadRow(bool remove)
        {
            _removeUnusedHeadRow = remove;
        }

        public void SetRemoveUnusedTailRow(bool remove)
        {
            _removeUnusedTailRow = remove;
        }
        #endregion

        #region Action

        public GridList()
        {
            m_cellRowsList = new LinkedList<GridListRow<TCell>>();
            m_rowPool = new ObjectPool<GridListRow<TCell>>();

            _removeUnusedHeadRow = true;
            _removeUnusedTailRow = true;
            // Both ends are trimmed by default, and the buffer allows a span of 500 rows.
            ConfigBuffer(20, 500);
        }

        #endregion

        #region Control
        private void ConfigBuffer(int w, int h)
        {
            m_buffer = new GridListRow<TCell>[h];
            m_bufferHeight = h;
        }

        public void EnsureUnusedHeadRowDelete()
        {
            // Walks down from the highest row, releasing empty rows until one has cells or is a
            // root row; empty rows in the interior are not touched here.
            LinkedListNode<GridListRow<TCell>> node = m_cellRowsList.First;
            while (node != null)
            {
                LinkedListNode<GridListRow<TCell>> deleteNode = node;
                node = node.Next;

                GridListRow<TCell> cells = deleteNode.Value;
                if (!cells.isEmpty() || cells.IsRootRow)
                {
                    break;
                }
                // The slot is cleared before the row is reset and pooled, so lookups for that Y
                // then find no row.
                m_buffer[WrapHeight(cells.Y)] = null;
                m_cellRowsList.Remove(deleteNode);
                cells.Reset();
                m_rowPool.Release(cells);
            }
        }

        /// <summary>
        /// Same trim, walking up from the lowest row.
        /// </summary>
        public void EnsureUnusedTailRowDelete()
        {
            LinkedListNode<GridListRow<TCell>> node = m_cellRowsList.Last;
            while (node != null)
            {
                LinkedListNode<GridListRow<TCell>> deleteNode = node;
                node = node.Previous;

                GridListRow<TCell> cells = deleteNode.Value;
                if (!cells.isEmpty() || cells.IsRootRow)
                {
                    break;
                }
                m_buffer[WrapHeight(cells.Y)] = null;
                m_cellRowsList.Remove(deleteNode);
                cells.Reset();
                m_rowPool.Release(cells);
            }
        }

        public void EnsureUnusedRowDelete()
        {
            if (_removeUnusedHeadRow) EnsureUnusedHeadRowDelete();
            if (_removeUnusedTailRow) EnsureUnusedTailRowDelete();
        }

        private int WrapHeight(int y)
        {
            if (y >= 0)
                y = y % m_bufferHeight;
            else
                y = (y % m_bufferHeight + m_bufferHeight) % m_bufferHeight;

            return y;
        }

        private LinkedListNode<GridListRow<TCell>> AppendLast(int y)
        {
            int nyReal = WrapHeight(y);
            // An occupied slot means the run would exceed the buffer span; null is returned and
            // EnsureIncludeHeight stops growing.
            if (m_buffer[nyReal] != null)
            {
                Debug.LogError("BUG");
                return null;
            }

            GridListRow<TCell> row = m_rowPool.Get();
            // A pooled row whose node is still in a list is rejected rather than moved.
            if (row.rowNode.List != null)
            {
                Debug.LogError("error");
                return null;
            }
            row.Y = y;
            m_cellRowsList.AddLast(row.rowNode);
            m_buffer[nyReal] = row;

            return row.rowNode;
        }

        private LinkedListNode<GridListRow<TCell>> AppendFirst(int y)
        {
            int nyReal = WrapHeight(y);
            if (m_buffer[nyReal] != null)
            {
                Debug.LogError("BUG");
                return null;
            }

            GridListRow<TCell> row = m_rowPool.Get();
            if (row.rowNode.List != null)
            {
                Debug.LogError("error");
                return null;
            }

            row.Y = y;
            m_cellRowsList.AddFirst(row.rowNode);
            m_buffer[nyReal] = row;

            return row.rowNode;
        }

        /// <summary>
        /// Grows one row at a time at whichever end faces y: with rows 5 down to 3, y = 1 adds 2
        /// then 1 at the tail, and y = 7 adds 6 then 7 at the head; an empty list just gets a
        /// single row at y.
        /// </summary>
        private void EnsureIncludeHeight(int y)
        {
            if (m_cellRowsList.Count == 0)
            {
                AppendFirst(y);
                return;
            }

            while (m_cellRowsList.Last != null)
            {
                GridListRow<TCell> cells = m_cellRowsList.Last.Value;
                if (cells.Y <= y) break;
                if (AppendLast(cells.Y - 1) == null) break;
            }

            while (m_cellRowsList.First != null)
            {
                GridListRow<TCell> cells = m_cellRowsList.First.Value;
                if (cells.Y >= y) break;
                if (AppendFirst(cells.Y + 1) == null) break;
            }
        }

        public int FirstRowHeight
        {
            get
            {
                if (FirstRow == null) return INVALID_HEIGHT;
                return FirstRow.Y;
            }
        }

        public int LastRowHeight
        {
            get
            {
                if (LastRow == null) return INVALID_HEIGHT;
                return LastRow.Y;
            }
        }

        public int RowCount { get { return m_cellRowsList.Count; } }

        #endregion

        #region Api

        public bool Replace(int x, int y, TCell cell)
        {
            if (cell == null)
                return RemoveCell(x, y);

            // A row already in the slot takes the replacement in place; otherwise SetCell creates
            // rows up to y, and a null cell removes instead.
            GridListRow<TCell> row = m_buffer[WrapHeight(y)];
            if (row != null)
            {
                return row.Replace(x, cell);
            }
            else
            {
                return SetCell(x, y, cell);
            }
        }

        public bool SetCell(int x, int y, TCell cell)
        {
            EnsureIncludeHeight(y);
            GridListRow<TCell> row = m_buffer[WrapHeight(y)];
            // The Y check catches a slot holding another row wrapped onto the same index, which
            // happens when growth stopped at the buffer span.
            if (row != null && row.Y == y)
            {
                bool ret = row.Insert(x, cell);
                // Trimming after the insert keeps the newly filled row; empty rows added between
                // it and the old run sit inside and stay, while a failed insert leaves the new end
                // row empty, so it and the empties behind it are trimmed.
                EnsureUnusedRowDelete();
                return ret;
            }
            DebugUtils.assert(false, string.Empty);
            return false;
        }

        public bool RemoveCell(int x, int y)
        {
            GridListRow<TCell> cells = m_buffer[WrapHeight(y)];
            if (cells != null)
            {
                bool ret = cells.Remove(x);
                // Emptying an end row here lets the trim release it at once.
                EnsureUnusedRowDelete();
                return ret;
            }
            return false;
        }

        public GridListRow<TCell> GetRowAt(int y)
        {
            int ny = WrapHeight(y);
            if (ny >= m_bufferHeight || ny < 0)
                return null;
            GridListRow<TCell> row = m_buffer[ny];
            return row;
        }

        public TCell GetCell(int x, int y)
        {
            GridListRow<TCell> row = GetRowAt(y);
            if (row != null)
            {
                return row[x];
            }
            return default(TCell);
        }

        public bool Contain(int x, int y)
        {
            GridListRow<TCell> row = m_buffer[WrapHeight(y)];
            if (row != null)
            {
                return row.Contain(x);
            }
            return false;
        }

        public bool ContainHeight(int y)
        {
            GridListRow<TCell> row = m_buffer[WrapHeight(y)];
            if (row != null)
            {
                return true;
            }
            return false;
        }

        public int GetCellCount(int y)
        {
            GridListRow<TCell> row = m_buffer[WrapHeight(y)];
            if (row != null)
            {
                return row.Count;
            }
            // -1 marks a Y with no row, distinct from any count an existing row returns.
            return -1;
        }

        /// <summary>
        /// Releases every row to the pool, root rows included, and clears its buffer slot; the list
        /// itself is cleared in one step after the walk.
        /// </summary>
        public virtual void Reset()
        {
            if (m_buffer == null) return;
            LinkedListNode<GridListRow<TCell>> node = m_cellRowsList.First;
            while (node != null)
            {
                LinkedListNode<GridListRow<TCell>> deleteNode = node;
                node = node.Next;

                GridListRow<TCell> cells = deleteNode.Value;
                m_buffer[WrapHeight(cells.Y)] = null;
                cells.Reset();
                m_rowPool.Release(cells);
            }
            m_cellRowsList.Clear();
        }

        #endregion
    }
}
