using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Shows only the grid spaces in view: a space whose centre lies in m_visibleRect (world) gets its bubble's
    /// graphic, with an attached-layer collider; one that leaves the view loses it. Heights are hex rows (Y);
    /// int.MinValue means none.
    /// </summary>
    public class GridSpaceVisibilityManager : MonoBehaviour
    {
        public Rect m_visibleRect { get; set; }

        /// <summary>The highest and lowest rows whose centres lie in the visible rect.</summary>
        public int m_curTopVisibleHeight { get; private set; }
        public int m_curBottomVisibleHeight { get; private set; }

        /// <summary>The rows of the grid that have views shown: the visible ones and one more on each side.</summary>
        public int m_topVisibleSpawnRowHeight { get; private set; }
        public int m_bottomSpawnRowHeight { get; private set; }

        public LinkedList<GridSpaceContainer> m_visibleGridSpaceUIList { get; private set; }

        /// <summary>(top, bottom) visible rows changed.</summary>
        public event Action<int, int> m_onVisibleRangeChangedEvent;

        GameLevel m_gameLevel;

        void Awake()
        {
            m_visibleGridSpaceUIList = new LinkedList<GridSpaceContainer>();
            m_curTopVisibleHeight = int.MinValue;
            m_curBottomVisibleHeight = int.MinValue;
            m_topVisibleSpawnRowHeight = int.MinValue;
            m_bottomSpawnRowHeight = int.MinValue;
        }

        GameLevel Level
        {
            // The GameLevel is looked up once and then reused from the field.
            get { return m_gameLevel != null ? m_gameLevel : (m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>()); }
        }

        bool HasVisibleRect
        {
            // m_cellRowHeight must be positive because GetVisibleRows divides by it. A zero-sized
            // rect means nothing is in view.
            get { return m_visibleRect.width > 0f && m_visibleRect.height > 0f && Level.m_cellRowHeight > 0f; }
        }

        public bool IsPointVisible(HexPoint point)
        {
            if (!HasVisibleRect)
            {
                return false;
            }
            Vector2 p = Level.CubicToWorldPosition(point);
            Rect rect = m_visibleRect;
            // The bounds are inclusive, so a centre lying exactly on an edge counts as visible.
            return p.x >= rect.xMin && p.x <= rect.xMax && p.y >= rect.yMin && p.y <= rect.yMax;
        }

        public void UpdateVisibility()
        {
            int top = int.MinValue;
            int bottom = int.MinValue;
            if (HasVisibleRect)
            {
                GetVisibleRows(out top, out bottom);
            }
            // Listeners hear only real changes. Losing the rect reports (int.MinValue,
            // int.MinValue) once.
            if (top != m_curTopVisibleHeight || bottom != m_curBottomVisibleHeight)
            {
                m_curTopVisibleHeight = top;
                m_curBottomVisibleHeight = bottom;
                if (m_onVisibleRangeChangedEvent != null)
                {
                    m_onVisibleRangeChangedEvent(top, bottom);
                }
            }

            GridList<GridSpaceDef> grid = Level.m_levelData.gridList;
            if (top == int.MinValue || grid.RowCount == 0)
            {
                m_topVisibleSpawnRowHeight = int.MinValue;
                m_bottomSpawnRowHeight = int.MinValue;
            }
            else
            {
                // One row beyond each visible edge, clamped to the grid's ends. With top 4 and
                // FirstRowHeight 10 this gives 5; with top 10 it stays 10.
                m_topVisibleSpawnRowHeight = Mathf.Min(top + 1, grid.FirstRowHeight);
                m_bottomSpawnRowHeight = Mathf.Max(bottom - 1, grid.LastRowHeight);
            }

            if (grid.RowCount == 0)
            {
                return;
            }
            LinkedListNode<GridListRow<GridSpaceDef>> node = grid.FirstRow.rowNode;
            while (node != null)
            {
                GridListRow<GridSpaceDef> row = node.Value;
                node = node.Next;
                // Only the filled span [BufferStart, BufferEnd) of each row holds spaces.
                for (int i = row.BufferStart; i < row.BufferEnd; i++)
                {
                    GridSpaceDef space = row.RowData[i];
                    if (space != null && space.m_gridSpaceUI != null)
                    {
                        UpdateGridSpaceUIVisibility(space.m_gridSpaceUI);
                    }
                }
            }
        }

        /// <summary>Rows whose centres lie between the rect's bottom and top, in the bubbles object's frame.</summary>
        void GetVisibleRows(out int top, out int bottom)
        {
            GameLevel level = Level;
            Transform bubblesTr = this.FindObjectOfTypeInCache<GameEnv>().bubblesObjectTr;
            Rect rect = m_visibleRect;
            float yMin = float.MaxValue;
            float yMax = float.MinValue;
            // All four corners are mapped because bubblesObjectTr may be rotated or scaled. The
            // min and max over them bound the rect in that frame.
            foreach (Vector2 corner in new[] { rect.min, rect.max, new Vector2(rect.xMin, rect.yMax), new Vector2(rect.xMax, rect.yMin) })
            {
                float y = bubblesTr.InverseTransformPoint(corner).y;
                yMin = Mathf.Min(yMin, y);
                yMax = Mathf.Max(yMax, y);
            }
            float roof = level.RoofHeightInBubbleObject;
            int roofY = level.m_roofPoint.Y;
            // The small epsilon counts a row whose centre sits on the edge despite float error.
            // For example, 2.99999 rows above the roof floors to 3, not 2.
            top = Mathf.FloorToInt((yMax - roof) / level.m_cellRowHeight + 0.0001f) + roofY;
            // The same holds at the bottom: -1.00001 rows ceils to -1.
            bottom = Mathf.CeilToInt((yMin - roof) / level.m_cellRowHeight - 0.0001f) + roofY;
            // This happens when the rect is thinner than a row spacing and no centre falls inside.
            // For example, 2.4 and 2.1 give top 2 and bottom 3.
            if (top < bottom)
            {
                top = int.MinValue;
                bottom = int.MinValue;
            }
        }

        /// <summary>Shows or hides the space's bubble as its centre enters or leaves the view.</summary>
        public void UpdateGridSpaceUIVisibility(GridSpaceContainer container)
        {
            bool visible = container.m_gridSpace != null && IsPointVisible(container.m_gridSpace.m_hexPoint);
            BubbleEntity bubble = container.m_bubbleEntity;
            // A container's m_isVisible is true exactly when its m_visibleNode is in
            // m_visibleGridSpaceUIList.
            if (visible == container.m_isVisible)
            {
                return;
            }
            if (!visible && bubble != null && bubble.m_isBusy)
            {
                // an attaching or popping bubble stays shown until it is done
                return;
            }

            container.m_isVisible = visible;
            if (visible)
            {
                // A LinkedListNode can belong to only one list, so adding it twice would throw.
                // The m_isVisible check above prevents that.
                m_visibleGridSpaceUIList.AddLast(container.m_visibleNode);
                // Only bubbles already attached get a graphic here. Others keep whatever UI they
                // have.
                if (bubble != null && bubble.m_isAttachedToGrid)
                {
                    ShowBubbleGraphic(container, bubble);
                    bubble.OnAttachedAndVisibilityBecameVisible();
                }
            }
            else
            {
                m_visibleGridSpaceUIList.Remove(container.m_visibleNode);
                if (bubble != null && bubble.m_isAttachedToGrid)
                {
                    // The callback runs while the bubble's UI still exists, before it is removed.
                    bubble.OnAttachedAndVisibilityBecameInvisible();
                    bubble.RemoveBubbleUI();
                }
            }
        }

        /// <summary>A view leaves the board: it is no longer counted as visible.</summary>
        internal void RemoveGridSpaceUI(GridSpaceContainer container)
        {
            // LinkedList.Remove throws for a node that is in no list. This check makes repeated
            // removal harmless.
            if (container.m_visibleNode.List != null)
            {
                m_visibleGridSpaceUIList.Remove(container.m_visibleNode);
            }
            container.m_isVisible = false;
        }

        static void ShowBubbleGraphic(GridSpaceContainer container, BubbleEntity bubble)
        {
            bubble.CreateBubbleUI();
            BubbleGraphic graphic = bubble.m_bubbleGraphic;
            if (graphic == null)
            {
                return;
            }
            // The graphic is parented without keeping its world pose, then reset so it sits at the
            // space's centre.
            graphic.m_cachedTr.SetParent(container.m_cachedTr, false);
            graphic.m_cachedTr.localPosition = Vector3.zero;
            graphic.m_cachedTr.localRotation = Quaternion.identity;
            if (graphic.m_colliderGameObject != null)
            {
                // the aim line passes empty bubbles (layer 15 is outside its mask); shots pop them on their way
                graphic.m_colliderGameObject.layer = bubble.m_bubbleType == BubbleType.Type.EmptyBubble
                    ? BubbleLayer.AttachedLayerIndex2
                    : BubbleLayer.AttachedLayerIndex1;
            }
            graphic.EnableCollider(true);
        }
    }
}
