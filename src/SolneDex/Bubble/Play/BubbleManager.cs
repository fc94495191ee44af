using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Puts bubbles on the board and takes them off: grid space, its view (GridSpaceContainer), entity, tracking.
    /// Also pops matched bubbles and ticks the cells' springs.
    /// </summary>
    public class BubbleManager : MonoBehaviour
    {
        public static BubbleManager Instance
        {
            get { return CachedMonoBehavior<BubbleManager>.Instance; }
        }

        [SerializeField]
        float m_anchorFrequencyHz = 4f;
        [SerializeField]
        float m_anchorDampingRatio = 0.6f;
        [SerializeField]
        float m_anchorMaxForce = 1000f;

        /// <summary>Matched bubbles pop one after another, by their distance in the match from the shot bubble.</summary>
        [SerializeField]
        float m_matchPopInterval = 0.05f;

        readonly Stack<GridSpaceContainer> m_freeContainers = new Stack<GridSpaceContainer>();

        GameLevel m_gameLevel;
        GameFactory m_bubbleFactory;
        GridSpaceVisibilityManager m_visibilityManager;

        void Start()
        {
            m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>();
            m_gameLevel.m_gameContext.m_onMatchBubbleEvent += OnBubblesRemoved;
            m_gameLevel.m_gameContext.m_onMatchBubbleEvent += OnMatchBubbles;
            m_gameLevel.m_gameContext.m_onExplosionBubblesEvent += OnEffectBubbles;
            m_gameLevel.m_gameContext.m_onLightBubblesEvent += OnEffectBubbles;
            m_gameLevel.m_gameContext.m_onTriggerLavaBubbleEvent += OnEffectBubbles;
            m_gameLevel.m_gameContext.m_onTriggerAwardBubbleEvent += OnAwardBubble;
        }

        void OnDestroy()
        {
            if (m_gameLevel != null)
            {
                m_gameLevel.m_gameContext.m_onMatchBubbleEvent -= OnBubblesRemoved;
                m_gameLevel.m_gameContext.m_onMatchBubbleEvent -= OnMatchBubbles;
                m_gameLevel.m_gameContext.m_onExplosionBubblesEvent -= OnEffectBubbles;
                m_gameLevel.m_gameContext.m_onLightBubblesEvent -= OnEffectBubbles;
                m_gameLevel.m_gameContext.m_onTriggerLavaBubbleEvent -= OnEffectBubbles;
                m_gameLevel.m_gameContext.m_onTriggerAwardBubbleEvent -= OnAwardBubble;
            }
        }

        GameLevel Level
        {
            get { return m_gameLevel != null ? m_gameLevel : (m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>()); }
        }

        GameFactory Factory
        {
            get { return m_bubbleFactory != null ? m_bubbleFactory : (m_bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>()); }
        }

        GridSpaceVisibilityManager Visibility
        {
            get { return m_visibilityManager != null ? m_visibilityManager : (m_visibilityManager = this.FindObjectOfTypeInCache<GridSpaceVisibilityManager>()); }
        }

        #region board

        /// <summary>A new bubble on the empty cell; null when the cell is taken or out of the grid.</summary>
        internal BubbleEntity AddBubbleToBoard(HexPoint point, BubbleType.Type type, BubbleColor.Color color, BubbleAttrFlagType attr)
        {
            LevelData levelData = Level.m_levelData;
            if (levelData.GetItem(point) != null)
            {
                Debug.LogError("AddBubbleToBoard: cell is taken " + point);
                return null;
            }
            BubbleEntity bubble = Factory.CreateBubbleEntity(type, color, attr);
            if (bubble == null)
            {
                return null;
            }

            var space = new GridSpaceDef();
            space.Init();
            space.m_hexPoint = point;
            if (!levelData.ReplaceItem(point, space))
            {
                Debug.LogError("AddBubbleToBoard: cell out of the grid " + point);
                Factory.m_regularBubblePool.Release(bubble);
                return null;
            }

            GridSpaceContainer container = GetContainer();
            Vector2Int offset = GameUtil.HexPointToOffsetPoint(point);
            container.gameObject.name = "Cell_" + offset.x + "_" + offset.y;
            container.m_gridSpace = space;
            container.m_bubbleEntity = bubble;
            space.m_gridSpaceUI = container;
            container.UpdatePosition();
            container.m_cachedTr.localPosition = container.m_visualPosition;
            container.m_cachedTr.localRotation = Quaternion.identity;
            BubbleAnchor anchor = container.m_bubbleAnchor;
            anchor.enabled = true;
            anchor.Reset();
            anchor.m_targetTr = container.m_cachedTr;
            anchor.m_targetPosition = container.m_visualPosition;

            bubble.OnAttachedToBoard(container);
            Level.OnAddBubble(bubble);
            Visibility.UpdateGridSpaceUIVisibility(container);
            return bubble;
        }

        public BubbleEntity SpawnVisibleBubbleAtGrid(HexPoint point, BubbleType.Type type, BubbleColor.Color color)
        {
            return AddBubbleToBoard(point, type, color, BubbleAttrFlagType.None);
        }

        /// <summary>
        /// The shot bubble stopped at the cell: a board bubble of its kind takes the free cell there (or the free
        /// neighbour nearest the shot bubble), starts at the shot bubble's place and springs into its cell.
        /// Null when there is no free cell.
        /// </summary>
        public BubbleEntity AttachBubbleAmmoToBoard(BubbleEntity bubbleAmmo, HexPoint point)
        {
            Vector3 ammoPosition = bubbleAmmo.m_bubbleGraphic.m_cachedTr.position;
            HexPoint attachPoint;
            if (!FindAttachPoint(point, ammoPosition, out attachPoint))
            {
                return null;
            }
            BubbleEntity bubble = AddBubbleToBoard(attachPoint, bubbleAmmo.m_bubbleType, bubbleAmmo.m_bubbleColor, BubbleAttrFlagType.None);
            if (bubble == null)
            {
                return null;
            }
            bubble.OnSpawnFromAmmoBubble(bubbleAmmo);
            bubble.OnAttachPlayerBubbleStart(bubbleAmmo);
            GameEvent.OnPlayerBubbleAttached(bubble);
            return bubble;
        }

        bool IsFreeCell(HexPoint point)
        {
            if (Level.m_levelData.GetItem(point) != null)
            {
                return false;
            }
            if (GameMode.Instance != null && GameMode.Instance.m_modeType == GameModeType.WHEEL)
            {
                return true;
            }
            if (point.Y > Level.m_roofPoint.Y)
            {
                return false;
            }
            Vector2Int offset = GameUtil.HexPointToOffsetPoint(point);
            int columns = GameUtil.IsLongRow(offset.y) ? 11 : 10;
            return offset.x >= 0 && offset.x < columns;
        }

        bool FindAttachPoint(HexPoint point, Vector3 worldPosition, out HexPoint attachPoint)
        {
            attachPoint = point;
            if (IsFreeCell(point))
            {
                return true;
            }
            bool found = false;
            float bestDistance = float.MaxValue;
            foreach (HexPoint dir in HexPoint.MainDirections)
            {
                HexPoint neighbor = point + dir;
                if (!IsFreeCell(neighbor))
                {
                    continue;
                }
                float distance = Vector2.Distance(Level.CubicToWorldPosition(neighbor), worldPosition);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    attachPoint = neighbor;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>The bubble leaves the board; its graphic stays where it is, under the bubbles object.</summary>
        public void DetachBubbleFromBoard(BubbleEntity bubble)
        {
            if (!bubble.m_isAttachedToGrid)
            {
                return;
            }
            GridSpaceDef space = bubble.m_gridSpace;
            GridSpaceContainer container = space.m_gridSpaceUI;
            LevelData levelData = Level.m_levelData;

            Level.OnRemoveBubble(bubble);

            foreach (GridSpaceDef body in space.m_groupBody)
            {
                if (levelData.GetItem(body.m_hexPoint) == body)
                {
                    levelData.ReplaceItem(body.m_hexPoint, null);
                }
                RecycleContainer(body.m_gridSpaceUI);
                body.m_gridSpaceUI = null;
            }
            if (levelData.GetItem(space.m_hexPoint) == space)
            {
                levelData.ReplaceItem(space.m_hexPoint, null);
            }

            bubble.OnDetachFromBoard();

            if (bubble.m_bubbleGraphic != null && container != null)
            {
                bubble.m_bubbleGraphic.m_cachedTr.SetParent(container.m_cachedTr.parent, true);
            }
            RecycleContainer(container);

            // the board changed: look for cut-off bubbles and scroll
            Level.m_gameContext.m_levelIsDirty = true;
        }

        /// <summary>A bubble of a chain was cut off: the whole chain falls.</summary>
        public void HangChainedBubble(BubbleEntity bubble)
        {
            GridSpaceDef head = bubble.m_gridSpace.m_groupHead;
            var spaces = new List<GridSpaceDef>();
            spaces.Add(head);
            spaces.AddRange(head.m_groupBody);
            head.m_groupBody.Clear();

            var members = new List<BubbleEntity>();
            foreach (GridSpaceDef space in spaces)
            {
                space.m_groupType = BubbleGroupType.Single;
                space.m_groupHead = null;
                BubbleEntity member = space.m_gridSpaceUI != null ? space.m_gridSpaceUI.m_bubbleEntity : null;
                if (member != null)
                {
                    members.Add(member);
                }
            }
            foreach (BubbleEntity member in members)
            {
                member.m_hangIsProcessed = false;
                member.OnBubbleHang();
            }
        }

        public void TickBubbleFixedUpdate(float dt)
        {
            LinkedListNode<BubbleEntity> node = Level.m_bubbleLists.First;
            while (node != null)
            {
                BubbleEntity bubble = node.Value;
                node = node.Next;
                if (bubble.m_gridSpaceUI != null)
                {
                    bubble.Tick(dt);
                }
            }
        }

        #endregion

        #region match

        /// <summary>
        /// A colour match (its bubbles' neighbours were told in OnBubblesRemoved): each matched bubble pops after its
        /// delay, scoring; a big match in super mode is praised.
        /// </summary>
        void OnMatchBubbles(BubbleEntity startBubble, List<BubbleEntity> matchList)
        {
            var bubbles = new List<BubbleEntity>(matchList);
            var animationManager = this.FindObjectOfTypeInCache<BubbleAnimationManager>();
            animationManager.ShowPlayingParseEffect(startBubble.GetRootTransform().position, bubbles.Count);
            foreach (BubbleEntity bubble in bubbles)
            {
                animationManager.ShowMatchAnimation(bubble, bubble.m_matchDepth * m_matchPopInterval);
            }
        }

        #endregion

        #region cell views

        GridSpaceContainer GetContainer()
        {
            Transform parent = this.FindObjectOfTypeInCache<GameEnv>().bubblesObjectTr;
            while (m_freeContainers.Count > 0)
            {
                GridSpaceContainer free = m_freeContainers.Pop();
                if (free != null)
                {
                    free.gameObject.SetActive(true);
                    return free;
                }
            }
            var go = new GameObject("GridSpace");
            go.transform.SetParent(parent, false);
            BubbleAnchor anchor = go.AddComponent<BubbleAnchor>();
            anchor.frequencyHz = m_anchorFrequencyHz;
            anchor.dampingRatio = m_anchorDampingRatio;
            anchor.maxForce = m_anchorMaxForce;
            return go.AddComponent<GridSpaceContainer>();
        }

        void RecycleContainer(GridSpaceContainer container)
        {
            if (container == null)
            {
                return;
            }
            Visibility.RemoveGridSpaceUI(container);
            container.m_bubbleEntity = null;
            container.m_gridSpace = null;
            container.gameObject.SetActive(false);
            m_freeContainers.Push(container);
        }

        #endregion

        #region effects

        /// <summary>
        /// Bubbles blown away by a bomb, a lightning or lava pop and score as matched ones do;
        /// the bubble that blew them away pops with them.
        /// </summary>
        void OnEffectBubbles(BubbleEntity effectBubble, List<BubbleEntity> bubbleList)
        {
            var bubbles = new List<BubbleEntity>(bubbleList);
            foreach (BubbleEntity bubble in bubbles)
            {
                bubble.m_isPendingDestroy = true;
                bubble.m_matchType = BubbleMatchType.Color;
            }
            if (!effectBubble.m_isDestroyed && !bubbles.Contains(effectBubble))
            {
                effectBubble.m_isPendingDestroy = true;
                bubbles.Add(effectBubble);
            }
            OnBubblesRemoved(effectBubble, bubbles);
            bubbles.RemoveAll(bubble => bubble.m_isDestroyed);
            OnMatchBubbles(effectBubble, bubbles);
        }

        /// <summary>
        /// An award bubble pops as blown-away bubbles do, and its three shots fly from it into the shooter
        /// (AwardBubbleVisualEffect): one more shot each as it arrives.
        /// </summary>
        void OnAwardBubble(BubbleEntity awardBubble)
        {
            GamePlayScene playScene = GamePlayScene.Instance;
            var effect = Factory.CreateEntity<AwardBubbleVisualEffect>(PrefabName.VisualEffect_Award);
            effect.transform.SetParent(playScene.m_gameEnv.m_effectRootTr, false);
            effect.m_spawnPosition = awardBubble.GetRootTransform().position;
            effect.m_destinationPosition = playScene.bubbleShooter.GetFirstSlotPosition();
            effect.m_awardCount = 3;
            effect.TriggerEffect();
            OnEffectBubbles(awardBubble, new List<BubbleEntity>());
        }

        /// <summary>
        /// Before matched or blown-away bubbles pop: each bubble left beside one hears of it (ice melts, a cloud
        /// lifts, a ghost may be freed; the removed ones are pending, so only those that stay are told), and
        /// each removed one is told what removed it (an animal is rescued instead, a carried animal set free).
        /// </summary>
        void OnBubblesRemoved(BubbleEntity startBubble, List<BubbleEntity> removedList)
        {
            var finder = this.FindObjectOfTypeInCache<BubbleFinder>();
            var neighbors = new List<BubbleEntity>();
            foreach (BubbleEntity removed in removedList)
            {
                if (!removed.m_isAttachedToGrid)
                {
                    continue;
                }
                neighbors.Clear();
                finder.GetNeighborItem(removed, neighbors);
                foreach (BubbleEntity neighbor in neighbors)
                {
                    neighbor.OnRemoveNeighborBubble(removed);
                }
            }
            foreach (BubbleEntity removed in new List<BubbleEntity>(removedList))
            {
                removed.TriggerRemovedByOther(startBubble.m_bubbleType);
            }
        }

        #endregion
    }
}
