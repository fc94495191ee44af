/*
 * Level goals that count progress and report completion. BaseGameTarget stores a maximum and a
 * current count, raises an event each time either is set, and fires its completion event at most
 * once until m_isTargetAcquired is cleared. SetupTarget announces the target through GameEvent,
 * and each subclass then seeds its counts: the collection target tracks diamonds along the roof
 * row, the hit target counts shield bubbles down, the animal target counts saves up, and the ghost
 * target completes on its first collection. Subclass setup reads m_playScene, which Start assigns,
 * so setup has to follow Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using SolneDex.Bubble.Play.Event;
using UnityEngine.UI;
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.Play
{
    public static class StatisticHelper
    {
        /// <summary>
        /// Reads the animal total from the BubbleTracker found through the object cache.
        /// </summary>
        public static int GetAnimalCount()
        {
            return GameApp.FindObjectOfTypeInCache<BubbleTracker>().m_animalBubbleList.Count;
        }
    }

    public abstract class BaseGameTarget : MonoBehaviour
    {
        /// <summary>
        /// A bare counter moved by the two methods below with no bounds, so callers have to pair
        /// increments and decrements.
        /// </summary>
        public int m_targetIsOnGoingNum { get; private set; }
        public event Action m_onTargetCompleteEvent;
        public abstract TargetType m_type { get; }
        public virtual bool m_isTargetAcquired { get; protected set; }
        public event Action<int> m_onMaxCollectionCountChangeEvent;
        public event Action<int> m_onCurCollectionCountChangeEvent;
        public int m_maxCollectionCount { get; protected set; }

        public void SetMaxCollectionCount(int count)
        {
            m_maxCollectionCount = count;
            if (m_onMaxCollectionCountChangeEvent != null)
            {
                m_onMaxCollectionCountChangeEvent(count);
            }
        }

        public int m_curCollectionCount { get; protected set; }

        public void IncreaseTargetIsOnGoing()
        {
            m_targetIsOnGoingNum++;
        }

        public void DecreaseTargetIsOnGoing()
        {
            m_targetIsOnGoingNum--;
        }

        public void SetCurCollectionCount(int count)
        {
            m_curCollectionCount = count;
            if (m_onCurCollectionCountChangeEvent != null)
            {
                m_onCurCollectionCountChangeEvent(count);
            }
        }

        protected GamePlayScene m_playScene;
        protected GameMode m_gameMode;

        protected virtual void Start()
        {
            m_playScene = GamePlayScene.Instance;
        }

        protected virtual void OnDestroy()
        {

        }

        public virtual void SetupTarget()
        {
            GameEvent.OnGameTargetSetup(this);
        }

        /// <summary>
        /// CollectionGameTarget clears the flag again in SetupTarget, which lets it complete in a
        /// later game.
        /// </summary>
        protected void OnTargetAcquired()
        {
            if (m_isTargetAcquired)
                return;
            m_isTargetAcquired = true;
            if (m_onTargetCompleteEvent != null)
            {
                m_onTargetCompleteEvent();
            }
        }

        public virtual void OnCollectTarget()
        {
        }
    }

    /// <summary>
    /// Eleven diamonds, one per column of the roof row, each hidden while a regular bubble sits on
    /// its cell. m_collectionCount is the number uncovered, and the goal is met when all eleven are
    /// uncovered at once.
    /// </summary>
    public class CollectionGameTarget : BaseGameTarget
    {
        /// <summary>
        /// One looping scale pulse shared by all diamonds, created on game start and killed on
        /// release.
        /// </summary>
        private Tweener m_animTween;
        private List<CollectionEntity> m_targets = new List<CollectionEntity>();
        public float TargetDefaultScale = 0.8f;

        public int m_collectionCount { get; private set; }

        public override TargetType m_type
        {
            get { return TargetType.Collection; }
        }


        protected override void Start()
        {
            base.Start();

            var gridSpaceVisibilityManager = this.FindObjectOfTypeInCache<GridSpaceVisibilityManager>();
            gridSpaceVisibilityManager.m_onVisibleRangeChangedEvent += OnVisibleRangeUpdate;
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
            CurrentEventManager.Subscribe<OnGameExitEvent>(OnGameExit);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
            CurrentEventManager.Unsubscribe<OnGameExitEvent>(OnGameExit);
        }

        private void OnAnimTweenUpdate(float s)
        {
            for (int i = 0; i < m_targets.Count; i++)
            {
                CollectionEntity target = m_targets[i];
                if (target != null && target.gameObject.activeSelf)
                {
                    target.transform.localScale = new Vector3(s, s, 1);
                }
            }
        }

        private void OnGameExit(OnGameExitEvent e)
        {
            for (int i = 0; i < m_targets.Count; i++)
            {
                CollectionEntity target = m_targets[i];
                target.Despawn();
            }
        }

        private void OnGameStart(OnGameStartEvent e)
        {
            // The tween is built once and paused; it scales from 0.8 to 0.48 over one second and
            // back over the next, after a 0.5 s delay, and only plays while this object is active.
            if (m_animTween == null)
            {
                m_animTween = DOVirtual.Float(TargetDefaultScale, TargetDefaultScale * 0.6f, 1f, OnAnimTweenUpdate).SetEase(Ease.OutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(0.5f);
                m_animTween.Pause();
            }
            if (IsVisible && !m_animTween.IsPlaying())
            {
                m_animTween.Play();
            }
        }

        private CollectionEntity GetTargetByItem(BubbleEntity item)
        {
            // Only bubbles in the roof row match a diamond, and then by hex X; any other row
            // returns null.
            int targetLine = m_playScene.m_gameLevel.m_roofPoint.Y;
            if (targetLine == item.m_gridSpace.m_hexPoint.Y)
            {
                return
                    m_targets.FirstOrDefault(c =>
                        c.hexPoint.X == item.m_gridSpace.m_hexPoint.X);
            }
            return null;
        }

        private bool IsCollectionVisible(CollectionEntity target)
        {
            return target.gameObject.activeSelf;
        }

        private void OnAddBubble(BubbleEntity item)
        {
            // Only regular bubbles cover a diamond. A covered diamond is hidden and the uncovered
            // count drops by one; landing on an already hidden one leaves the count unchanged, but
            // the count event is raised either way.
            if (item.m_bubbleType != BubbleType.Type.RegularBubble)
                return;
            CollectionEntity target = GetTargetByItem(item);
            if (target == null)
                return;

            if (IsCollectionVisible(target))
            {
                target.gameObject.SetActive(false);
                m_collectionCount--;
            }
            SetCurCollectionCount(m_collectionCount);
        }

        private void OnRemoveBubble(BubbleEntity item)
        {
            // A regular bubble leaving a roof cell reveals its diamond and raises the count.
            // Reaching the maximum, for example 11 of 11, releases the handlers and completes the
            // target; the flying diamond and sound play on every such removal, even when the
            // diamond was already showing.
            if (item.m_bubbleType != BubbleType.Type.RegularBubble)
                return;
            CollectionEntity target = GetTargetByItem(item);
            if (target == null)
                return;
            if (!IsCollectionVisible(target))
            {
                target.gameObject.SetActive(true);
                m_collectionCount++;
            }
            SetCurCollectionCount(m_collectionCount);
            if (m_collectionCount >= m_maxCollectionCount)
            {
                ReleaseResource();
                OnTargetAcquired();
            }
            DoCollection(target);
        }

        private void DoCollection(CollectionEntity item)
        {
            // Spawns a separate diamond at the cell's world position that runs its own collection
            // animation; the diamond in m_targets is left as it is.
            CollectionEntity collectionEntity =
                m_playScene.m_prefabFactory.CreateEntity<CollectionEntity>(PrefabName.CollectionDiamond);
            Transform root = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;
            collectionEntity.transform.SetParent(root, false);
            collectionEntity.transform.position = item.transform.position;
            collectionEntity.Init(this, m_playScene);
            collectionEntity.ShowCollectionAnim();
            Singleton<AudioManager>.Instance.PlaySound(
                SfxSoundType.Sfx_Collect_Diamon, collectionEntity.gameObject);
        }

        public override void OnCollectTarget()
        {
            base.OnCollectTarget();
        }

        /// <summary>
        /// Detaches what setup and Start attached, the bubble handlers, the visibility handler and
        /// the tween, then hides the whole target. Nulling the tween lets OnGameStart build a fresh
        /// one.
        /// </summary>
        private void ReleaseResource()
        {
            m_playScene.m_gameLevel.m_onAddBubbleEvent -= OnAddBubble;
            m_playScene.m_gameLevel.m_onRemoveBubbleEvent -= OnRemoveBubble;

            var gridSpaceVisibilityManager = CachedMonoBehavior<GridSpaceVisibilityManager>.Instance;
            gridSpaceVisibilityManager.m_onVisibleRangeChangedEvent -= OnVisibleRangeUpdate;
            if (m_animTween != null)
            {
                m_animTween.Kill(true);
                m_animTween = null;
            }
            IsVisible = false;
        }

        /// <summary>
        /// Visibility is this GameObject's own active flag; the diamonds created in SetupTarget are
        /// its children, so they show and hide with it.
        /// </summary>
        private bool IsVisible
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        private void OnVisibleRangeUpdate(int top, int bottom)
        {
            int y = m_playScene.m_gameLevel.m_roofPoint.Y;
            // The roof row is shown only while it lies within the visible rows, bounds included;
            // with top 10 and bottom 0, a roof at row 12 hides the target and pauses the pulse.
            bool shouldVisible = (y <= top && y >= bottom);
            bool visible = IsVisible;
            if (shouldVisible && !IsVisible)
            {
                IsVisible = true;
                if (m_animTween != null)
                {
                    m_animTween.Play();
                }
            }
            else if (!shouldVisible && visible)
            {
                IsVisible = false;
                if (m_animTween != null)
                {
                    m_animTween.Pause();
                }
            }
        }

        public override void SetupTarget()
        {
            base.SetupTarget();

            // a restart sets the target up again: the last game's diamonds and handlers go first
            OnGameExit(null);
            // Removing before adding keeps exactly one subscription per handler across repeated
            // setups, since removing an absent handler does nothing.
            m_targets.Clear();
            m_playScene.m_gameLevel.m_onAddBubbleEvent -= OnAddBubble;
            m_playScene.m_gameLevel.m_onRemoveBubbleEvent -= OnRemoveBubble;
            m_playScene.m_gameLevel.m_onAddBubbleEvent += OnAddBubble;
            m_playScene.m_gameLevel.m_onRemoveBubbleEvent += OnRemoveBubble;
            if (m_isTargetAcquired)
            {
                // the last game's completion released the target: it shows and counts again
                m_isTargetAcquired = false;
                IsVisible = true;
                CachedMonoBehavior<GridSpaceVisibilityManager>.Instance.m_onVisibleRangeChangedEvent += OnVisibleRangeUpdate;
            }

            // Every diamond starts counted as uncovered; each bubble already on the row then
            // covers one, so a roof row holding 4 regular bubbles starts at 7 of 11.
            int totalCollectionCount = 11;
            var roofPoint = m_playScene.m_gameLevel.m_roofPoint;

            m_collectionCount = totalCollectionCount;

            for (int i = 0; i < totalCollectionCount; i++)
            {
                var collectionEntity =
                    m_playScene.m_prefabFactory.CreateEntity<CollectionEntity>(PrefabName.CollectionDiamond);
                collectionEntity.Init(this, m_playScene);
                // Column i of the roof row becomes a hex point, which is also stored on the
                // diamond for GetTargetByItem's X match.
                HexPoint point = GameUtil.OffsetPointToHexPoint(i, roofPoint.Y);
                Vector2 pos = m_playScene.m_gameLevel.CubicToBubblesObjectPosition(point);
                collectionEntity.transform.SetParent(transform, true);
                collectionEntity.transform.localScale = new Vector3(TargetDefaultScale, TargetDefaultScale, 1);
                collectionEntity.transform.localPosition = pos;
                collectionEntity.hexPoint = point;
                m_targets.Add(collectionEntity);
                collectionEntity.gameObject.SetActive(true);
                // Bubbles already in the level data at setup go through OnAddBubble here, which
                // hides their diamond and lowers the count.
                var bubble = BubbleGridSpaceExtension.GetBubbleEntity(m_playScene.m_gameLevel.m_levelData.GetItem(point));

                if (bubble != null)
                {
                    OnAddBubble(bubble);
                }
            }
            SetCurCollectionCount(m_collectionCount);
            SetMaxCollectionCount(totalCollectionCount);
        }
    }

    public class HitGameTarget : BaseGameTarget
    {
        public override TargetType m_type
        {
            get { return TargetType.DestroyDevil; }
        }

        public override void SetupTarget()
        {
            base.SetupTarget();
            // Current starts at the number of dragon shield bubbles and each collection takes one
            // off: 3 becomes 2, 1, then 0, which completes. With none, completion waits for the
            // first collection, which drives the count to -1.
            var collectionCount = m_playScene.bubbleTracker.GetCount(BubbleType.Type.DragonShieldBubble);
            SetMaxCollectionCount(collectionCount);
            SetCurCollectionCount(collectionCount);
        }

        public override void OnCollectTarget()
        {
            SetCurCollectionCount(m_curCollectionCount - 1);
            if (m_curCollectionCount <= 0)
            {
                OnTargetAcquired();
            }
        }
    }

    public class SaveAnimalGameTarget : BaseGameTarget
    {
        public override TargetType m_type
        {
            get { return TargetType.SaveAnimal; }
        }

        public override void SetupTarget()
        {
            base.SetupTarget();
            // Counts up from zero toward the number of animals; zero animals is logged as an
            // error, and then the first collection completes the target because 1 >= 0.
            int animalCount = StatisticHelper.GetAnimalCount();
            if (animalCount == 0)
            {
                Debug.LogError("animal target count is zero");
            }
            SetMaxCollectionCount(animalCount);
            SetCurCollectionCount(0);
        }

        public override void OnCollectTarget()
        {
            SetCurCollectionCount(m_curCollectionCount + 1);
            if (m_curCollectionCount >= m_maxCollectionCount)
            {
                OnTargetAcquired();
            }
        }
    }

    public class SaveGhostGameTarget : BaseGameTarget
    {
        public override TargetType m_type
        {
            get { return TargetType.SaveGhost; }
        }

        public override void SetupTarget()
        {
            base.SetupTarget();
            // The maximum is the ghost count, but any single collection sets current to 1 and
            // completes the target.
            int ghostCount = m_playScene.bubbleTracker.GetCount(BubbleType.Type.GhostBubble);
            SetMaxCollectionCount(ghostCount);
            SetCurCollectionCount(0);
        }

        public override void OnCollectTarget()
        {
            SetCurCollectionCount(1);
            OnTargetAcquired();
        }
    }
}
