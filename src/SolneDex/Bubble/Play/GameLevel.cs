using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The level being played: loads its grid, owns its GameContext and colours, and does the hex maths.
    /// Cells are axial HexPoints (X along the row, Y up; the roof row is Y 0, the rows below it go negative).
    /// A long row holds 11 bubbles across the play area, so the play area is 22 cell radii wide.
    /// "Bubbles object" positions are local to GameEnv.bubblesObjectTr, which sits at the world origin until scrolled.
    /// </summary>
    public class GameLevel : MonoBehaviour
    {
        /// <summary>
        /// Example: a play area 6.16 wide gives a cell radius of 6.16 / 22 = 0.28, a row height of
        /// about 0.485, and a bubble scale of 1.
        /// </summary>
        const int LONG_ROW_COLUMNS = 11;

        public static GameLevel Instance
        {
            get { return CachedMonoBehavior<GameLevel>.Instance; }
        }

        /// <summary>The cell radius the bubble art is drawn for: at that radius the bubble scale is 1.</summary>
        [SerializeField]
        float _designCellRadius = 0.28f;

        public GameContext m_gameContext { get; private set; }

        public LevelData m_levelData
        {
            get { return LevelData.Instance; }
        }

        public RandomColorManager m_randomColorManager { get; private set; }

        /// <summary>Every bubble attached to the board.</summary>
        public LinkedList<BubbleEntity> m_bubbleLists { get; private set; }

        public Rect m_playArea { get; private set; }

        public HexPoint m_roofPoint { get; private set; }

        public bool m_roofCanBounce { get; set; }

        public float m_bubbleCellRadius { get; private set; }

        public float m_cellRowHeight { get; private set; }

        public float m_curBubbleScale { get; private set; }

        public bool m_isLevelLoaded { get; private set; }

        public event Action<BubbleEntity> m_onAddBubbleEvent;

        public event Action<BubbleEntity> m_onRemoveBubbleEvent;

        bool m_hasWheelPivot;
        HexPoint m_wheelPivot;
        bool m_isDestroyingAll;

        void Awake()
        {
            m_gameContext = new GameContext();
            m_gameContext.Init();
            m_randomColorManager = new RandomColorManager();
            m_bubbleLists = new LinkedList<BubbleEntity>();
            m_roofPoint = HexPoint.Zero;
            m_curBubbleScale = 1f;
        }

        Transform BubblesObjectTr
        {
            get
            {
                GameEnv env = CachedMonoBehavior<GameEnv>.Instance;
                return env != null && env.bubblesObjectTr != null ? env.bubblesObjectTr : transform;
            }
        }

        #region geometry

        /// <summary>The play area (world) sets the cell size: a long row of 11 bubbles fills its width.</summary>
        public void UpdatePlayArea(ref Rect area)
        {
            m_playArea = area;
            m_bubbleCellRadius = area.width / (2f * LONG_ROW_COLUMNS);
            m_cellRowHeight = m_bubbleCellRadius * Mathf.Sqrt(3f);
            // A play area 5.5 wide gives r = 0.25 and a scale of 0.25 / 0.28 ≈ 0.893. A design
            // radius of zero or less keeps a scale of 1.
            m_curBubbleScale = _designCellRadius > 0f ? m_bubbleCellRadius / _designCellRadius : 1f;
        }

        /// <summary>The roof row's centre height in the bubbles object: its bubbles touch the top of the play area.</summary>
        public float RoofHeightInBubbleObject
        {
            // For example, a play area with yMax 4 and r 0.25 puts the roof row's centre at 3.75.
            get { return m_playArea.yMax - m_bubbleCellRadius; }
        }

        public float RoofBubbleHeightWorld
        {
            get { return BubblesObjectTr.TransformPoint(new Vector3(0f, RoofHeightInBubbleObject, 0f)).y; }
        }

        public Vector2 CubicToBubblesObjectPosition(HexPoint point)
        {
            float r = m_bubbleCellRadius;
            // Each row down shifts half a cell to the left. With r 0.25 and xMin -2.75, cell (0,0)
            // sits at x -2.5 and cell (1,-1) at x -2.25. Rows step by r·√3 measured from the roof
            // point's row.
            return new Vector2(
                m_playArea.xMin + r + 2f * r * (point.X + point.Y * 0.5f),
                RoofHeightInBubbleObject + (point.Y - m_roofPoint.Y) * m_cellRowHeight);
        }

        public Vector2 CubicToWorldPosition(HexPoint point)
        {
            return BubblesObjectTr.TransformPoint(CubicToBubblesObjectPosition(point));
        }

        /// <summary>The cell whose hexagon holds the world point.</summary>
        public HexPoint WorldPositionToCubic(Vector3 worldPosition)
        {
            Vector3 local = BubblesObjectTr.InverseTransformPoint(worldPosition);
            float r = m_bubbleCellRadius;
            // Inverts CubicToBubblesObjectPosition to fractional axial coordinates, with z derived
            // so that x + y + z = 0.
            float fy = (local.y - RoofHeightInBubbleObject) / m_cellRowHeight + m_roofPoint.Y;
            float fx = (local.x - m_playArea.xMin - r) / (2f * r) - fy * 0.5f;
            float fz = -fx - fy;

            // Cube rounding: round all three coordinates, then rebuild the one that moved furthest
            // from the other two so the sum stays zero. For example, (0.4, 0.35, -0.75) rounds to
            // (0, 0, -1); x moved most and becomes 1, giving cell (1, 0).
            int x = Mathf.RoundToInt(fx);
            int y = Mathf.RoundToInt(fy);
            int z = Mathf.RoundToInt(fz);
            float dx = Mathf.Abs(x - fx);
            float dy = Mathf.Abs(y - fy);
            float dz = Mathf.Abs(z - fz);
            if (dx > dy && dx > dz)
            {
                x = -y - z;
            }
            else if (dy > dz)
            {
                y = -x - z;
            }
            return new HexPoint(x, y);
        }

        #endregion

        #region level

        /// <summary>The wheel turns about this cell (set before the level loads).</summary>
        public void SetWheelPivot(HexPoint pivot)
        {
            m_wheelPivot = pivot;
            m_hasWheelPivot = true;
        }

        /// <summary>Builds the board of PlaySceneSettings' level definition over the next frame (callers wait for m_isLevelLoaded).</summary>
        public void LoadLevel()
        {
            m_isLevelLoaded = false;
            StartCoroutine(LoadLevelCoroutine());
        }

        // a restart comes from inside the lose logic: the start logic it runs after loading must find that logic ended
        IEnumerator LoadLevelCoroutine()
        {
            yield return null;
            LevelItemFullDefinition def = PlaySceneSettings.Instance.levelDefinition;

            // Context and colour mapping are reset before any bubble is added, so the new board
            // starts from a clean state.
            m_gameContext.Init();
            m_randomColorManager.Init();
            m_randomColorManager.SetupColorFromLevel(def);

            // The roof row is reset before the pivot is placed, because CubicToWorldPosition
            // measures rows from m_roofPoint.Y.
            m_roofPoint = HexPoint.Zero;
            m_levelData.gridList.Reset();
            if (m_hasWheelPivot)
            {
                PlaceWheelPivot();
            }

            BubbleManager bubbleManager = BubbleManager.Instance;
            if (def.m_grid != null)
            {
                foreach (LevelItemFullDefinition.GridCell cell in def.m_grid)
                {
                    BubbleColor.Color color = BubbleColor.Color.None;
                    // Only coloured cells and regular bubbles go through the level's colour
                    // mapping. Other cells keep None.
                    if (cell.color != BubbleColor.Color.None || cell.type == BubbleType.Type.RegularBubble)
                    {
                        color = m_randomColorManager.GetMappedColor(cell.color);
                    }
                    HexPoint point = GameUtil.OffsetPointToHexPoint(cell.col, cell.row);
                    bubbleManager.AddBubbleToBoard(point, cell.type, color, cell.attr);
                }
            }

            m_isLevelLoaded = true;
        }

        /// <summary>Puts the rotation object on the pivot cell, keeping the board where it is.</summary>
        void PlaceWheelPivot()
        {
            GameEnv env = CachedMonoBehavior<GameEnv>.Instance;
            if (env == null || env.m_rotationObjectTr == null)
            {
                return;
            }
            Transform bubblesTr = BubblesObjectTr;
            Vector3 bubblesPosition = bubblesTr.position;
            Vector3 pivot = CubicToWorldPosition(m_wheelPivot);
            Transform rotationTr = env.m_rotationObjectTr;
            rotationTr.position = new Vector3(pivot.x, pivot.y, rotationTr.position.z);
            // Restores the board's world position after the rotation object moves, so a board
            // parented under it does not shift with it.
            bubblesTr.position = bubblesPosition;
        }

        /// <summary>Takes every bubble off the board and empties the grid (a restart); the targets hear nothing.</summary>
        public void DestroyAllBubbles()
        {
            // Makes OnRemoveBubble skip m_onRemoveBubbleEvent during the wipe.
            m_isDestroyingAll = true;
            // Iterates over a copy, so removals from m_bubbleLists during the loop cannot break
            // the enumeration.
            var bubbles = new List<BubbleEntity>(m_bubbleLists);
            foreach (BubbleEntity bubble in bubbles)
            {
                bubble.DestroyBubble();
            }
            m_levelData.gridList.Reset();
            m_isDestroyingAll = false;
            m_isLevelLoaded = false;
        }

        /// <summary>A bubble was attached to the board: listed, tracked, announced.</summary>
        internal void OnAddBubble(BubbleEntity bubble)
        {
            // LinkedList.AddLast throws if the node already belongs to a list, so a bubble must be
            // removed before it is added again.
            m_bubbleLists.AddLast(bubble.m_listNode);
            CachedMonoBehavior<BubbleTracker>.Instance.OnAddBubbleItem(bubble);
            if (m_onAddBubbleEvent != null)
            {
                m_onAddBubbleEvent(bubble);
            }
        }

        /// <summary>A bubble leaves the board (still on its grid space): announced, untracked, unlisted.</summary>
        internal void OnRemoveBubble(BubbleEntity bubble)
        {
            if (!m_isDestroyingAll && m_onRemoveBubbleEvent != null)
            {
                m_onRemoveBubbleEvent(bubble);
            }
            // Each guard lets a bubble that is not tracked, or not in this list, pass through
            // without an error.
            if (bubble.m_trackerNode.List != null)
            {
                CachedMonoBehavior<BubbleTracker>.Instance.OnRemoveBubbleItem(bubble);
            }
            if (bubble.m_listNode.List == m_bubbleLists)
            {
                m_bubbleLists.Remove(bubble.m_listNode);
            }
        }

        #endregion
    }
}
