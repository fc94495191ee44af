/*
 * Per-cell record of the hex grid. It holds the cell's hex coordinate and a matching offset
 * coordinate, the UI container bound to the cell, and the search counters used for hang detection.
 * It also holds a group structure in which one cell acts as head and keeps a list of its body
 * cells. Init resets all of this so that an instance can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public sealed class GridSpaceDef 
    {
        public Vector2Int m_offsetPoint { get; private set; }

        HexPoint _hexPoint;
        /// <summary>
        /// Setting the hex point also recomputes m_offsetPoint through GameUtil, and this setter is
        /// the only way the offset point changes, so the two coordinates stay in step.
        /// </summary>
        internal HexPoint m_hexPoint
        {
            get => _hexPoint;
            set
            {
                _hexPoint = value;
                GameUtil.HexPointToOffsetPoint(_hexPoint.X, _hexPoint.Y, out int col, out int row);
                m_offsetPoint = new Vector2Int(col, row);
            }
        }

        public GridSpaceContainer m_gridSpaceUI;

        // hang detect variables
        public int m_lastSearchId;
        public int m_neighborSearchId;

        public BubbleGroupType m_groupType;
        public BubbleGroupPatternType m_groupPatternType;

        GridSpaceDef _groupHead;
        /// <summary>
        /// A null head means the cell heads itself; both null and an explicit self-reference count
        /// as head.
        /// </summary>
        public bool IsGroupHead => _groupHead == null || _groupHead == this;
        public GridSpaceDef m_groupHead
        {
            // Never returns null, because an unset head reads as this cell.
            get => _groupHead == null ? this : _groupHead;
            set => _groupHead = value;
        }
        public List<GridSpaceDef> m_groupBody { get; private set; }
        public int m_groupBodyCount => m_groupBody.Count;

        /// <summary>
        /// Only a cell that is still its own head can join; a cell that already belongs to another
        /// group is refused with an error. Init must have created the body list first.
        /// </summary>
        public void AddGroupBody(GridSpaceDef body)
        {
            if (!body.IsGroupHead)
            {
                Debug.LogError("body has been a group?");
                return;
            }

            body.m_groupHead = this;
            m_groupBody.Add(body);
        }

        public void RemoveGroupBody(GridSpaceDef body)
        {
            m_groupBody.Remove(body);
        }

        /// <summary>
        /// Reuses the existing body list if there is one instead of allocating a new one, and
        /// setting the head to null makes the cell its own head again.
        /// </summary>
        public void Init()
        {
            m_groupHead = null;
            if (m_groupBody == null)
                m_groupBody = new List<GridSpaceDef>();
            else
                m_groupBody.Clear();

            m_lastSearchId = 0;
            m_neighborSearchId = 0;
            m_gridSpaceUI = null;
            m_groupType = BubbleGroupType.Single;
            m_groupPatternType = BubbleGroupPatternType.None;
        }
    }
}
