/*
 * Runs grid searches over a hex board of bubbles: it finds same-colour clusters from a bubble,
 * makes bubbles hang when they are no longer connected to the seed bubbles, lists a bubble's
 * neighbours, picks empty valid cells next to visible ones, and walks a random chain of bubbles
 * for lava. Each search steps from a cell through HexPoint.MainDirections and looks cells up in
 * the level's grid data. Visit marks are never cleared; instead each search bumps m_markSearchId
 * or m_neighborSearchId and stamps grid spaces with the new value. The scratch stacks, list and
 * hash set are shared fields, so one search must finish before another begins. OnGameStart resets
 * the counters and scratch state for a new game.
 */
using System.Collections.Generic;
using Dest.Math;
using SolneDex.Bubble.Play.Event;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class BubbleFinder : MonoBehaviour
    {
        /// <summary>
        /// Shared instance supplied by CachedMonoBehavior; other scripts reach the finder through
        /// it.
        /// </summary>
        public static BubbleFinder Instance { get { return CachedMonoBehavior<BubbleFinder>.Instance; } }
        /// <summary>
        /// Number of rows above the top visible spawn row at which UpdateHangBubble starts its wall
        /// search; OnGameStart sets it to 10.
        /// </summary>
        internal int m_searchTopOffset { get; set; }
        
        // for findMatchBubble
        private int m_markSearchId;
        // for HasNeighborItem
        private int m_neighborSearchId;
        /// <summary>
        /// Scene objects cached once in Start; every search reads level data and visibility state
        /// through them, so Start must run before any search.
        /// </summary>
        private BubbleTracker m_bubbleTracker;
        private GridSpaceVisibilityManager m_gridSpaceUIVisibilityManager;
        private GameLevel m_gameLevel;
        private GamePlayScene m_playScene;
        
        /// <summary>
        /// Attribute flags passed to HasAnyAttrFlag; a candidate carrying any of them is refused by
        /// RegularBubbleMatch.
        /// </summary>
        private const int REGULAR_BUBBLE_MATCH_ATTR_MASK = 5;
        
        /// <summary>
        /// Scratch containers reused across calls so a search does not allocate. m_tmpStack_bubble
        /// is shared by FindMatchBubble and FindBubbleCanbeLava, and m_tmpIntHashSet by
        /// FindMatchBubble, MarkConnectToWallBubble and FindEmptyGrid, so none of these may run
        /// inside another.
        /// </summary>
        private Stack<GridSpaceDef> m_tmpStack_gridspace = new Stack<GridSpaceDef>(256);
        private Stack<BubbleEntity> m_tmpStack_bubble = new Stack<BubbleEntity>(256);
        private List<BubbleEntity> m_tmpHangBubbleList = new List<BubbleEntity>(128);
        private HashSet<int> m_tmpIntHashSet = new HashSet<int>();
        
        private void Start()
        {
            // Looks up the scene components once, then subscribes with SubscribePre so the
            // counters reset when a game begins.
            m_playScene = this.FindObjectOfTypeInCache<GamePlayScene>();
            m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>();
            m_gridSpaceUIVisibilityManager = this.FindObjectOfTypeInCache<GridSpaceVisibilityManager>();
            m_bubbleTracker = this.FindObjectOfTypeInCache<BubbleTracker>();
            CurrentEventManager.SubscribePre<OnGameStartEvent>(OnGameStart);
        }

        private void OnDestroy()
        {
            // Unsubscribes so the event manager keeps no handler that points at a destroyed
            // finder.
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
        }

        private void OnGameStart(OnGameStartEvent e)
        {
            // For a fresh game, search ids restart at zero, the hang search offset goes back to 10
            // rows, and any leftover scratch is dropped.
            m_markSearchId = 0;
            m_neighborSearchId = 0;
            m_searchTopOffset = 10;
            
            m_tmpStack_gridspace.Clear();
            m_tmpStack_bubble.Clear();
            m_tmpHangBubbleList.Clear();
            m_tmpIntHashSet.Clear();
        }

        /// <summary>
        /// Match test for a step from fromBubble to toBubble. toBubble must be regular or
        /// chameleon, must share fromBubble's colour, and must carry none of the masked attributes.
        /// Only toBubble's type and flags are checked, so a rainbow source still compares by its
        /// own m_bubbleColor.
        /// </summary>
        private bool RegularBubbleMatch(BubbleEntity fromBubble, BubbleEntity toBubble)
        {
            switch (toBubble.m_bubbleType)
            {
                case BubbleType.Type.RegularBubble:
                case BubbleType.Type.ChameleonBubble:
                    break;
                
                default:
                    return false;
            }

            if (fromBubble.m_bubbleColor != toBubble.m_bubbleColor)
            {
                return false;
            }

            if (toBubble.HasAnyAttrFlag(REGULAR_BUBBLE_MATCH_ATTR_MASK))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends to matchList the start bubble plus every single-cell bubble reachable through
        /// neighbours that passes the match rule against the bubble it was reached from. Returns
        /// false and leaves matchList untouched when the start is not attached and visible, or when
        /// its type has no rule. matchList is not cleared first.
        /// </summary>
        internal bool FindMatchBubble(BubbleEntity fromBubble, List<BubbleEntity> matchList)
        {
            if (!fromBubble.IsAttachedAndVisible)
            {
                Debug.LogError("FindMatchBubble, fromBubble is not attached or visible");
                return false;
            }

            System.Func<BubbleEntity, BubbleEntity, bool> onMatchRule = null;

            // Only regular and rainbow starts get a rule; any other type falls through to the
            // error below.
            if (fromBubble.m_bubbleType == BubbleType.Type.RegularBubble ||
                fromBubble.m_bubbleType == BubbleType.Type.RainbowBubble)
            {
                // NOTE: RegularBubbleMatch also match special bubbles happened to be a chameleon
                onMatchRule = RegularBubbleMatch;
            }

            if (onMatchRule == null)
            {
                Debug.LogError("Not support search from bubble " + fromBubble.m_bubbleType);
                return false;
            }

            // New search id: grid spaces stamped with it count as visited, so earlier stamps never
            // need clearing.
            m_markSearchId += 1;
            fromBubble.m_gridSpace.m_lastSearchId = m_markSearchId;

            var openSet = m_tmpStack_bubble;
            // Leftover scratch means an earlier search ended without clearing it; the leftover is
            // logged and discarded.
            if (openSet.Count > 0)
            {
                Debug.LogError("FindMatchBubble openSet is not clean");
                openSet.Clear();
            }

            openSet.Push(fromBubble);

            var closeSet = m_tmpIntHashSet;
            if (closeSet.Count > 0)
            {
                Debug.LogError("FindMatchBubble closeSet is not clean");
                closeSet.Clear();
            }

            // The close set holds the hex hashes of cells already examined, empty ones included,
            // while m_lastSearchId marks bubbles' grid spaces; together they stop revisits.
            closeSet.Add(fromBubble.m_gridSpace.m_hexPoint.GetHashCode());

            matchList.Add(fromBubble);

            var levelData = m_gameLevel.m_levelData;
            // The search is depth-first through the stack. m_matchDepth is one more than the depth
            // of the bubble it was reached from, so the value follows the path the search took.
            // Example: the start is 0, its neighbour 1, and that neighbour's neighbour 2.
            fromBubble.m_matchDepth = 0;
            while (openSet.Count != 0)
            {
                var cur = openSet.Pop();
                for (int i = 0; i < HexPoint.MainDirections.Count; i++)
                {
                    var newHexPoint = cur.m_gridSpace.m_hexPoint + HexPoint.MainDirections[i];
                    int newHexPointHash = newHexPoint.GetHashCode();
                    if (closeSet.Contains(newHexPointHash))
                    {
                        continue;
                    }
                    closeSet.Add(newHexPointHash);
                    var newGridSpace = levelData.GetItem(newHexPoint);
                    
                    var newBubble = newGridSpace.GetBubbleEntity();
                    if (newBubble == null)
                    {
                        continue;
                    }

                    // The cell is stamped before it is mapped to its group head, so a later body
                    // cell of the same group is still tested on its own.
                    if (newBubble.m_gridSpace.m_lastSearchId == m_markSearchId)
                    {
                        continue;
                    }

                    newBubble.m_gridSpace.m_lastSearchId = m_markSearchId;

                    // A multi-cell bubble can be reached through any of its cells; mapping to the
                    // group head, then skipping group types and heads with a body, keeps such
                    // bubbles out of the cluster.
                    newBubble = newBubble.m_gridSpace.m_groupHead.GetBubbleEntity();

                    if (BubbleType.IsGroup(newBubble.m_bubbleType))
                    {
                        continue;
                    }

                    if (newBubble.m_gridSpace.m_groupBody.Count > 0)
                    {
                        continue;
                    }

                    if (!newBubble.IsAttachedAndVisible)
                    {
                        continue;
                    }

                    // The rule compares against cur, not the start, so the chain stays the same
                    // colour step by step.
                    if (!onMatchRule(cur, newBubble))
                    {
                        continue;
                    }

                    openSet.Push(newBubble);
                    matchList.Add(newBubble);
                    newBubble.m_matchDepth = cur.m_matchDepth + 1;
                }
            }

            // Shared scratch is emptied so the next search starts clean.
            openSet.Clear();
            closeSet.Clear();

            return true;
        }
        
        /// <summary>
        /// Makes hang every attached, alive bubble not reached from the seed bubbles. It first
        /// stamps everything reachable from the seeds, then calls OnBubbleHang on the unstamped
        /// group heads from the start row down. Returns true only when at least one bubble hung.
        /// Returns false early when the grid has no rows, when a spawn height is unset or the two
        /// are inverted, or when nothing is visible.
        /// </summary>
        internal bool UpdateHangBubble()
        {
            var levelData = m_gameLevel.m_levelData;
            if (levelData.gridList.RowCount == 0)
            {
                return false;
            }

            int topH = m_gridSpaceUIVisibilityManager.m_topVisibleSpawnRowHeight;
            int bottomH = m_gridSpaceUIVisibilityManager.m_bottomSpawnRowHeight;
            // int.MinValue serves as the unset value for both heights; a top below the bottom is
            // rejected as well.
            if (topH == int.MinValue || bottomH == int.MinValue || topH < bottomH)
            {
                return false;
            }
            
            if (m_gridSpaceUIVisibilityManager.m_visibleGridSpaceUIList.Count == 0)
            {
                return false;
            }

            m_markSearchId += 1;

            // The start row is the top spawn row plus the offset, capped at the grid's first row
            // height. Example: topH 5 with offset 10 gives 15; with FirstRowHeight 12 it becomes
            // 12.
            int searchFromTopHeight = topH + m_searchTopOffset;
            searchFromTopHeight = Mathf.Clamp(searchFromTopHeight, int.MinValue, levelData.gridList.FirstRowHeight);

            bool isWheelLevel = m_playScene.m_gameMode.m_modeType == GameModeType.WHEEL;

            // Outside wheel mode, a roof that lies inside the current visible range overrides the
            // start height, so the roof row itself is searched.
            if (!isWheelLevel)
            {
                // NOTE: 如果棋盘顶端有在显示区域内，则需要搜索那一行
                int roofY = m_gameLevel.m_roofPoint.Y;
                if (roofY <= m_gridSpaceUIVisibilityManager.m_curTopVisibleHeight &&
                    roofY >= m_gridSpaceUIVisibilityManager.m_curBottomVisibleHeight)
                {
                    searchFromTopHeight = m_gameLevel.m_roofPoint.Y;
                }
            }

            // 从searchFromTopHeight开始的row开始，搜索pt对应的泡泡，从该泡泡直接相连
            // 相邻的泡泡延伸
            var searchFromTopRow = levelData.gridList.GetRowAt(searchFromTopHeight);
            {
                // Outside wheel mode, every bubble in the start row seeds a wall search from its
                // group head, unless an earlier seed has already reached it.
                if (!isWheelLevel && searchFromTopRow != null)
                {
                    var row =  searchFromTopRow;
                    for (int ii = row.BufferStart; ii < row.BufferEnd; ii++)
                    {
                        var bubble = row.RowData[ii].GetBubbleEntity();
                        if (bubble == null)
                        {
                            continue;
                        }

                        bubble = bubble.m_gridSpace.m_groupHead.GetBubbleEntity();

                        if (bubble.m_gridSpace.m_lastSearchId == m_markSearchId)
                        {
                            continue;
                        }
                        // 从该泡泡相连延伸
                        MarkConnectToWallBubble(bubble, levelData, searchFromTopHeight);
                    }
                }
                
                // 以在盘面顶端显示区域内的特殊泡泡搜索
                System.Action<LinkedList<BubbleEntity>> checkAndSearchBubbleList  = bubbleList =>
                {
                    // A null list from the tracker yields nothing through the ?. operator. Bubbles
                    // already stamped by an earlier seed are skipped.
                    var next = bubbleList?.First;
                    while (next != null)
                    {
                        var b = next.Value;
                        next = next.Next;

                        if (b.m_gridSpace.m_lastSearchId == m_markSearchId)
                        {
                            continue;
                        }

                        MarkConnectToWallBubble(b, levelData, searchFromTopHeight);
                    }
                };

                {
                    // Each of these tracked types seeds searches the same way as the start row, in
                    // wheel mode too.
                    var bubbleList = m_bubbleTracker.GetBubbleListByType(new BubbleTypeColor(BubbleType.Type.GoldenStoneBubble));
                    checkAndSearchBubbleList(bubbleList);
                }
                {
                    var bubbleList = m_bubbleTracker.GetBubbleListByType(new BubbleTypeColor(BubbleType.Type.DragonShieldBubble));
                    checkAndSearchBubbleList(bubbleList);
                }
                {
                    var bubbleList = m_bubbleTracker.GetBubbleListByType(new BubbleTypeColor(BubbleType.Type.GhostBubble));
                    checkAndSearchBubbleList(bubbleList);
                }
            }

            // Second pass: any group head still unstamped was not reached from any seed.
            var needHangBubbleList = m_tmpHangBubbleList;
            if (needHangBubbleList.Count > 0)
            {
                needHangBubbleList.Clear();
            }

            // The scan runs from the start row, or from the first row when no row exists at that
            // height, through to the last row.
            var next2 = searchFromTopRow != null ? searchFromTopRow.rowNode : levelData.gridList.FirstRow.rowNode;
            while (next2 != null)
            {
                var row = next2;
                next2 = next2.Next;

                var item = row.Value;
                for (int ii = item.BufferStart; ii < item.BufferEnd; ii++)
                {
                    var gridSpace = item.RowData[ii];
                    if (gridSpace == null)
                    {
                        continue;
                    }

                    // Only group heads are considered, so a multi-cell bubble is collected once;
                    // stamping here also stops a head from being collected twice.
                    if (!gridSpace.IsGroupHead)
                    {
                        continue;
                    }

                    if (gridSpace.m_lastSearchId == m_markSearchId)
                    {
                        continue;
                    }

                    gridSpace.m_lastSearchId = m_markSearchId;

                    var bubbleEntity = gridSpace.GetBubbleEntity();
                    // Missing, dead or detached bubbles are left alone.
                    if (bubbleEntity == null || !bubbleEntity.m_isAlive ||
                        !bubbleEntity.m_isAttachedToGrid)
                    {
                        continue;
                    }

                    needHangBubbleList.Add(bubbleEntity);
                }
            }

            // Hanging starts only after collection is complete and runs in scan order.
            for (int ii = 0; ii < needHangBubbleList.Count; ii++)
            {
                var bubble = needHangBubbleList[ii];
                bubble.OnBubbleHang();
            }
            
            // The count is read before the shared list is cleared, so the result survives the
            // clear.
            var numHang = needHangBubbleList.Count;
            if (numHang > 0)
            {
                needHangBubbleList.Clear();
            }
            
            return numHang > 0;
        }

        /// <summary>
        /// Flood-fills from startBubble's cell through non-null grid spaces and stamps each with
        /// m_markSearchId, so UpdateHangBubble's second pass skips them. Cells whose Y exceeds
        /// clampHeight are stamped but not expanded. Returns true when any adjacent non-null grid
        /// space was found, even one already stamped.
        /// </summary>
        private bool MarkConnectToWallBubble(
            BubbleEntity startBubble, LevelData levelData, int clampHeight)
        {
            var openSet = m_tmpStack_gridspace;
            var closeSet = m_tmpIntHashSet;
            startBubble.m_gridSpace.m_lastSearchId = m_markSearchId;
            openSet.Push(startBubble.m_gridSpace);
            
            int minCheckHeight = clampHeight;

            // The start cell goes into the close set by hash so the search never steps back onto
            // it.
            closeSet.Add(startBubble.m_gridSpace.m_hexPoint.GetHashCode());

            var foundNeighbor = false;

            while (openSet.Count != 0)
            {
                var cur = openSet.Pop();
                for (int i = 0; i < HexPoint.MainDirections.Count; i++)
                {
                    var newHexPoint = cur.m_hexPoint + HexPoint.MainDirections[i];
                    int newHexPointHash = newHexPoint.GetHashCode();
                    if (closeSet.Contains(newHexPointHash))
                    {
                        continue;
                    }

                    closeSet.Add(newHexPointHash);
                    var newGridSpace = levelData.GetItem(newHexPoint);
                    if (newGridSpace == null)
                    {
                        continue;
                    }

                    if (!foundNeighbor)
                    {
                        foundNeighbor = true;
                    }
                    
                    if (newGridSpace.m_lastSearchId == m_markSearchId)
                    {
                        continue;
                    }

                    newGridSpace.m_lastSearchId = m_markSearchId;

                    // NOTE：从startBubble深度搜到此已经是low depth，不用继续往下搜了
                    if (newGridSpace.m_hexPoint.Y > minCheckHeight)
                    {
                        continue;
                    }

                    openSet.Push(newGridSpace);
                }
            }
            // The shared hash set is emptied here because callers seed many searches in a row and
            // each must start with it empty.
            m_tmpIntHashSet.Clear();
            return foundNeighbor;
        }
        
        /// <summary>
        /// Reports whether bubble, across its head cell and every body cell, touches at least one
        /// other bubble whose group head passes the needAlive and needRender filters. A fresh
        /// m_neighborSearchId stamps each neighbour cell the first time it is seen, so a cell
        /// reached from two body cells is tested once.
        /// </summary>
        internal bool HasNeighborItem(BubbleEntity bubble, bool needRender = false, bool needAlive = true)
        {
            m_neighborSearchId += 1;
            var levelData = m_gameLevel.m_levelData;

            // The pooled list holds the head cell and its body cells; it is cleared and released
            // before returning.
            var list = ListPool<GridSpaceDef>.Get();
            list.Add(bubble.m_gridSpace);
            list.AddRange(bubble.m_gridSpace.m_groupBody);

            bool haveNeighbor = false;
            for (int i = 0; i < list.Count; i++)
            {
                var curGridSpace = list[i];
                for (int ii = 0; ii < HexPoint.MainDirections.Count; ii++)
                {
                    var pt = curGridSpace.m_hexPoint + HexPoint.MainDirections[ii];

                    // NOTE: 如果在另一个group里面，以group head返回
                    var neighbor = levelData.GetItem(pt).GetBubbleEntity();
                    if (neighbor == null)
                    {
                        continue;
                    }

                    if (neighbor.m_gridSpace.m_neighborSearchId == m_neighborSearchId)
                    {
                        continue;
                    }

                    neighbor.m_gridSpace.m_neighborSearchId = m_neighborSearchId;

                    var neighborGroupHead = neighbor.m_gridSpace.m_groupHead.GetBubbleEntity();
                    // Cells that belong to the bubble's own group are skipped.
                    if (neighborGroupHead == bubble)
                    {
                        continue;
                    }

                    if (needAlive && !neighborGroupHead.m_isAlive)
                    {
                        continue;
                    }

                    if (needRender && !neighborGroupHead.m_bubbleGraphic)
                    {
                        continue;
                    }

                    // A body cell whose group head is already stamped belongs to a group that has
                    // already been seen.
                    if (neighbor != neighborGroupHead &&
                        neighborGroupHead.m_gridSpace.m_neighborSearchId == m_neighborSearchId)
                    {
                        continue;
                    }

                    neighborGroupHead.m_gridSpace.m_neighborSearchId = m_neighborSearchId;
                    
                    haveNeighbor = true;
                    break;
                }
            }
            
            list.Clear();
            ListPool<GridSpaceDef>.Release(list);
            return haveNeighbor;
        }

        /// <summary>
        /// Appends to outList each distinct group head that neighbours any cell of bubble or its
        /// group body and passes the filters; outList is not cleared. Example: a three-cell group
        /// touching two cells of one other group adds that group's head once.
        /// </summary>
        internal void GetNeighborItem(
            BubbleEntity bubble, List<BubbleEntity> outList,
            bool needRender = false, bool needAlive=true)
        {
            m_neighborSearchId += 1;
            var levelData = m_gameLevel.m_levelData;

            var list = ListPool<GridSpaceDef>.Get();
            list.Add(bubble.m_gridSpace);
            list.AddRange(bubble.m_gridSpace.m_groupBody);
            
            for (int i = 0; i < list.Count; i++)
            {
                var curGridSpace = list[i];
                for (int ii = 0; ii < HexPoint.MainDirections.Count; ii++)
                {
                    var pt = curGridSpace.m_hexPoint + HexPoint.MainDirections[ii];
                    var neighbor = levelData.GetItem(pt).GetBubbleEntity();
                    
                    if (neighbor == null)
                    {
                        continue;
                    }

                    if (neighbor.m_gridSpace.m_neighborSearchId == m_neighborSearchId)
                    {
                        continue;
                    }

                    neighbor.m_gridSpace.m_neighborSearchId = m_neighborSearchId;

                    var neighborGroupHead = neighbor.m_gridSpace.m_groupHead.GetBubbleEntity();
                    if (neighborGroupHead == bubble)
                    {
                        continue;
                    }

                    if (needAlive && !neighborGroupHead.m_isAlive)
                    {
                        continue;
                    }

                    if (needRender && !neighborGroupHead.m_bubbleGraphic)
                    {
                        continue;
                    }
                    
                    // NOTE: 如果在另一个group里，以group head返回
                    if (neighbor != neighborGroupHead)
                    {
                        // Stamping the head means later cells of that group, including the head
                        // cell itself, are skipped, so each group appears once.
                        if (neighborGroupHead.m_gridSpace.m_neighborSearchId == m_neighborSearchId)
                        {
                            continue;
                        }

                        neighborGroupHead.m_gridSpace.m_neighborSearchId = m_neighborSearchId;
                    }
                    
                    outList.Add(neighborGroupHead);
                }
            }
            
            list.Clear();
            ListPool<GridSpaceDef>.Release(list);
        }

        /// <summary>
        /// A hex is valid when its world position lies inside the play area and below the roof
        /// limit, and its offset column fits its row. Columns 0 to 9 fit every row, column 10 fits
        /// only a long row, and higher columns fit none. Example: column 10 is valid on a long row
        /// and invalid on a short one.
        /// </summary>
        internal bool IsValidPoint(HexPoint hp)
        {
            var pos = m_gameLevel.CubicToWorldPosition(hp);
            if (!m_gameLevel.m_playArea.Contains(pos))
            {
                return false;
            }

            if (pos.y >= m_playScene.m_levelScroll.m_roofLimitedHeight)
            {
                return false;
            }

            Vector2Int offsetPoint = GameUtil.HexPointToOffsetPoint(hp);
            if (offsetPoint.x < 0)
            {
                return false;
            }

            if (offsetPoint.x <= 9)
            {
                return true;
            }

            if (GameUtil.IsLongRow(offsetPoint.y))
            {
                if (offsetPoint.x > 10)
                {
                    return false;
                }
            }
            else
            {
                if (offsetPoint.x > 9)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Appends to outList up to maxNum empty, valid hexes next to visible grid spaces, in the
        /// order of the visible list, checking each neighbour hash once. The limit is tested only
        /// after an add, so a maxNum of zero or less still yields one point when any exists.
        /// </summary>
        internal void FindEmptyGrid(int maxNum, bool requireVisible, List<HexPoint> outList)
        {
            var levelData = m_gameLevel.m_levelData;
            if (levelData.gridList.RowCount == 0)
            {
                return;
            }

            var visibleGridSpaceList = m_gridSpaceUIVisibilityManager.m_visibleGridSpaceUIList;
            if (visibleGridSpaceList.Count == 0)
            {
                return;
            }

            var hashSet = m_tmpIntHashSet;
            // The try/finally empties the shared hash set on the early return at the limit as
            // well.
            try
            {
                var node = visibleGridSpaceList.First;
                while (node != null)
                {
                    var cur = node;
                    node = node.Next;

                    var item = cur.Value;
                    var curHexPoint = item.m_gridSpace.m_hexPoint;
                    for (int ii = 0; ii < HexPoint.MainDirections.Count; ii++)
                    {
                        var neighborHex = curHexPoint + HexPoint.MainDirections[ii];
                        int hashHexPoint = neighborHex.GetHashCode();
                        if (hashSet.Contains(hashHexPoint))
                        {
                            continue;
                        }

                        hashSet.Add(hashHexPoint);

                        var neighborItem = levelData.GetItem(neighborHex);
                        // Empty means the grid has no item at that hex; IsValidPoint then rules
                        // out hexes that fall outside the board.
                        if (neighborItem == null && IsValidPoint(neighborHex))
                        {
                            outList.Add(neighborHex);
                            if (outList.Count >= maxNum)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            finally
            {
                m_tmpIntHashSet.Clear();
            }
        }
        
        /// <summary>
        /// Builds one random path of bubbles that lava can destroy, appending to matchList until no
        /// next step qualifies or matchList reaches maxCount. The walk starts at nextBubble and
        /// adds it when it qualifies; otherwise it starts at lavaBubble, which is stamped first so
        /// it is never added. Each step takes the first qualifying neighbour after a shuffle, so
        /// results vary from call to call.
        /// </summary>
        internal void FindBubbleCanbeLava(
            BubbleEntity lavaBubble, BubbleEntity nextBubble,
            List<BubbleEntity> matchList, int maxCount, bool requireActive)
        {
            var openNodes = m_tmpStack_bubble;
            if (openNodes.Count > 0)
            {
                openNodes.Clear();
            }

            // lavaBubble gets the new search id so matchRule rejects it.
            lavaBubble.m_gridSpace.m_lastSearchId = ++m_markSearchId;

            // matchRule stamps a bubble on its first check whether or not it passes, so a rejected
            // bubble is never retried. With requireActive a bubble must be attached and visible;
            // without it, being alive is enough.
            System.Func<BubbleEntity, bool> matchRule = bubble =>
            {
                if (bubble.m_gridSpace.m_lastSearchId == m_markSearchId)
                {
                    return false;
                }

                bubble.m_gridSpace.m_lastSearchId = m_markSearchId;

                if (requireActive)
                {
                    if (!bubble.IsAttachedAndVisible)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!bubble.m_isAlive)
                    {
                        return false;
                    }
                }

                if (!BubbleUtility.IsBubbleCanbeDestroyByLavaBubble(bubble.m_bubbleType))
                {
                    return false;
                }

                return true;
            };

            // nextBubble will be lava next time
            if (nextBubble != null && matchRule(nextBubble))
            {
                matchList.Add(nextBubble);
                openNodes.Push(nextBubble);
            }
            else
            {
                openNodes.Push(lavaBubble);
            }

            var neighborList = ListPool<BubbleEntity>.Get();
            try
            {
                // Each pop pushes at most one neighbour, so the stack never holds more than one
                // node, and the walk ends at the first bubble with no qualifying neighbour.
                while (openNodes.Count != 0)
                {
                    var cur = openNodes.Pop();
                    neighborList.Clear();
                    // GetNeighborItem returns group heads, alive ones only by default, with no
                    // render requirement.
                    GetNeighborItem(cur, neighborList, false);
                    neighborList.Shuffle();
                    for (int i = 0; i < neighborList.Count; i++)
                    {
                        var neighbor = neighborList[i];

                        if (!matchRule(neighbor))
                        {
                            continue;
                        }

                        openNodes.Push(neighbor);
                        matchList.Add(neighbor);
                        // Example: maxCount 3 with a qualifying nextBubble gives nextBubble plus
                        // two walk steps before returning.
                        if (matchList.Count >= maxCount)
                        {
                            return;
                        }

                        break;
                    }
                }
            }
            finally
            {
                // Runs on every exit: the scratch stack is emptied and the pooled neighbour list
                // is returned.
                openNodes.Clear();
                ListPool<BubbleEntity>.Release(neighborList);
            }
        }
    }
}
