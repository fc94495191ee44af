using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The view of one grid space: a child of the bubbles object at the space's position, holding the bubble's
    /// graphic while the space is visible. Its BubbleAnchor springs it back to m_visualPosition when pushed.
    /// </summary>
    public class GridSpaceContainer : MonoBehaviour
    {
        public GridSpaceDef m_gridSpace;

        public BubbleEntity m_bubbleEntity;

        public bool m_isVisible;

        /// <summary>The space's position in the bubbles object.</summary>
        public Vector2 m_visualPosition;

        public Transform m_cachedTr { get; private set; }

        public BubbleAnchor m_bubbleAnchor { get; private set; }

        internal LinkedListNode<GridSpaceContainer> m_visibleNode;

        void Awake()
        {
            m_cachedTr = transform;
            m_bubbleAnchor = GetComponent<BubbleAnchor>();
            if (m_bubbleAnchor == null)
            {
                m_bubbleAnchor = gameObject.AddComponent<BubbleAnchor>();
            }
            m_visibleNode = new LinkedListNode<GridSpaceContainer>(this);
        }

        /// <summary>Takes m_visualPosition and the name (Cell_col_row) from the space's hex point.</summary>
        public void UpdatePosition()
        {
            Vector2Int offset = GameUtil.HexPointToOffsetPoint(m_gridSpace.m_hexPoint);
            gameObject.name = "Cell_" + offset.x + "_" + offset.y;
            m_visualPosition = GameLevel.Instance.CubicToBubblesObjectPosition(m_gridSpace.m_hexPoint);
        }
    }
}
