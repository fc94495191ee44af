/*
 * Runs the per-bubble operations for one serialized bubble type: hanging loose bubbles so they
 * fall under physics, changing color, shooting and settling ammo, attaching to and detaching from
 * the board, attribute flags such as ice, cloud and shield, and destroying bubbles with pooled
 * recycling. Methods receive the BubbleEntity they act on. Scene services (BubbleManager,
 * GameLevel, GameFactory, BubbleTracker, visibility manager) are resolved in Start, so calls that
 * use them need Start to have run first. Attribute changes update both the flag set and the
 * graphic's second sprite renderer overlay, and register ice and animal bubbles with the tracker
 * only while they are on the grid. Public events let other components add behavior at hits, color
 * changes, visibility changes and removals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Play.Movement;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Holds no per-bubble state of its own beyond the optional visible-bubble list; everything
    /// else is read from or written to the entity passed in.
    /// </summary>
    public sealed class BubbleController: MonoBehaviour
    {
        [SerializeField]
        private BubbleType.Type _bubbleType;
        public BubbleGraphic m_bubbleGraphPrefab;
        /// <summary>
        /// Allocated only in Start and only when m_recordVisibleBubble is true, so it stays null
        /// otherwise. It holds group-head bubbles between their became-visible callback and their
        /// became-invisible or detach callback.
        /// </summary>
        public List<BubbleEntity> m_visibleBubbleList;
        /// <summary>
        /// Every access to m_visibleBubbleList is guarded by this flag, which keeps the code away
        /// from the list when it was never allocated.
        /// </summary>
        public bool m_recordVisibleBubble;
        /// <summary>
        /// When set, a pool is created in Start and one particle is spawned per Shoot for every
        /// bubble type except fire bubbles.
        /// </summary>
        public TailParticle m_tailParticlePrefab;
        /// <summary>
        /// Resolved in Start; used when an attaching player bubble finishes to refresh the grid
        /// space visibility.
        /// </summary>
        private GridSpaceVisibilityManager m_gridSpaceUIVisibilityManager;

        [SerializeField]
        private BubbleGroupPatternType _groupPatternType;

        public int m_defaultHitCount = 1;

        /// <summary>
        /// Assigned in Awake, so it is already valid when other components run their Start.
        /// </summary>
        public Transform m_cachedTr { get; private set; }

        public BubbleType.Type m_bubbleType => _bubbleType;

        public BubbleManager m_bubbleManager { get; private set; }

        public GameFactory m_bubbleFactory { get; private set; }

        public BubbleTracker m_bubbleTracker { get; private set; }

        public GameLevel m_gameLevel { get; private set; }

        private void Awake()
        {
            m_cachedTr = transform;
        }

        /// <summary>
        /// Resolves scene services through the cached lookup. Methods that use m_bubbleManager,
        /// m_gameLevel, m_bubbleTracker or m_gridSpaceUIVisibilityManager see null until this has
        /// run.
        /// </summary>
        private void Start()
        {
            m_bubbleManager = this.FindObjectOfTypeInCache<BubbleManager>();
            m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>();
            m_gridSpaceUIVisibilityManager = this.FindObjectOfTypeInCache<GridSpaceVisibilityManager>();
            m_bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();
            m_bubbleTracker = this.FindObjectOfTypeInCache<BubbleTracker>();
            if (m_recordVisibleBubble)
            {
                m_visibleBubbleList = new List<BubbleEntity>();
            }

            if (m_tailParticlePrefab != null)
            {
                // Pool size depends on type: 3 for the regular bubble controller, 1 for every
                // other type.
                m_tailParticlePrefab.CreatePool(m_bubbleType == BubbleType.Type.RegularBubble ? 3 : 1);
            }
        }

        public void Init()
        {
            
        }

        /// <summary>
        /// Returns false when nobody subscribes. With several subscribers on a Func event, only the
        /// last handler's return value comes back. uiDelay is passed through unchanged.
        /// </summary>
        public bool TriggerBubbleRemoveByOther(BubbleEntity thisBubble, BubbleType.Type otherBubbleType, float uiDelay = 0)
        {
            if (m_onRemovedByOtherEvent != null)
            {
                return m_onRemovedByOtherEvent(thisBubble, otherBubbleType, uiDelay);
            }

            return false;
        }

        /// <summary>
        /// Routes a rescue through the same removal event, using Type.None as the other type, so
        /// handlers can tell a rescue apart from removal by another bubble.
        /// </summary>
        public bool TriggerAnimalRescuedEvent(BubbleEntity bubble)
        {
            return TriggerBubbleRemoveByOther(bubble, BubbleType.Type.None);
        }

        /// <summary>
        /// Decides what happens to a bubble that lost its hold. Animal bubbles are rescued, a
        /// bubble carrying an animal is rescued if a handler accepts it, ghost bubbles stay, and
        /// chained group members go to the manager. Everything else gets a graphic reparented under
        /// the hang root, a new Rigidbody2D and a random starting velocity.
        /// </summary>
        public void OnBubbleHang(BubbleEntity bubble)
        {
            // Guards against processing one bubble twice.
            if (bubble.m_hangIsProcessed)
            {
                Debug.LogError("hang is processed");
                return;
            }
            // Set before any other check, so even a call that bails out below marks the bubble as
            // processed and a later call returns at the first check.
            bubble.m_hangIsProcessed = true;

            if (bubble.m_isDropping)
            {
                Debug.LogError("bubble is dropping");
                return;
            }

            // Animal-type bubbles never fall; they only fire the rescue event.
            if (BubbleUtility.IsAnimalType(bubble.m_bubbleType))
            {
                TriggerAnimalRescuedEvent(bubble);
                return;
            }

            // A bubble carrying an animal falls only if the rescue handler returns false, for
            // example when there is no subscriber.
            if (bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal))
            {
                var rescued = TriggerAnimalRescuedEvent(bubble);

                if (rescued)
                {
                    return;
                }
            }

            if (bubble.m_bubbleType == BubbleType.Type.GhostBubble)
            {
                return;
            }

            // A chain group member is handed to the manager when the space has body segments or is
            // not the head. A lone head with body count 0 falls through and hangs like a normal
            // bubble.
            if (bubble.m_gridSpace != null && bubble.m_gridSpace.m_groupType == BubbleGroupType.Group_Chain && (bubble.m_gridSpace.m_groupBodyCount > 0 || !bubble.m_gridSpace.IsGroupHead))
            {
                m_bubbleManager.HangChainedBubble(bubble);
                return;
            }

            // An attached bubble leaves the board first and then gets a graphic. A detached bubble
            // must already have a graphic that is not moving as shot ammo.
            if (bubble.m_isAttachedToGrid)
            {
                bubble.DetachFromBoard();
                bubble.CreateBubbleUI();
            }
            else
            {
                if (bubble.m_bubbleGraphic == null)
                {
                    Debug.LogError("Cannot hang bubble with no ui");
                    return;
                }
                if (bubble.m_bubbleGraphic.m_movement != null)
                {
                    Debug.LogError("Is bubble in shooting state?");
                    return;
                }

            }

            var bubbleUI = bubble.m_bubbleGraphic;

            if (bubbleUI == null)
            {
                Debug.LogError("HangBubble, no bubbleUI");
                return;
            }

            // Reactivates a hidden graphic, such as the ammo graphic hidden after a successful
            // attach in OnShootFinish.
            if (!bubbleUI.gameObject.activeSelf)
            {
                bubbleUI.gameObject.SetActive(true);
            }

            bubble.StopIdleAnimation();

            // Marking dropping here makes any later OnBubbleHang call for this bubble stop at the
            // dropping check.
            bubble.m_isDropping = true;

            GameEnv gameEnv = this.FindObjectOfTypeInCache<GameEnv>();

            // Passing true keeps the world position, so the bubble starts falling from where it
            // sat on the grid.
            bubbleUI.m_cachedTr.SetParent(gameEnv.m_hangRootTr, true);
            var localPos = bubbleUI.m_cachedTr.localPosition;
            // Flattens depth under the hang root so every falling bubble shares the same z plane.
            localPos.z = 0;

            bubbleUI.m_cachedTr.localPosition = localPos;

            // A rigidbody left over from earlier would mean the bubble is already under physics,
            // so no second one is added.
            if (bubbleUI.m_rigidbody2D != null)
            {
                Debug.LogError("HangBubble, rigidbody is not null");
                return;
            }

            // The order matters: the rigidbody must exist before AddRandomForceToHangBubble reads
            // it from the graphic.
            SetupPhysicsForHang(bubble);

            AddRandomForceToHangBubble(bubble);
        }

        /// <summary>
        /// Sets the initial velocity directly rather than applying a force. x is drawn from [-1, 1]
        /// and y from [-0.5, 0.5]; for example (0.7, -0.2) gives a small sideways push before
        /// gravity takes over.
        /// </summary>
        private void AddRandomForceToHangBubble(BubbleEntity bubble)
        {

            var rb2d = bubble.m_bubbleGraphic.m_rigidbody2D;
            rb2d.velocity = new Vector2(Random.Range(-1f, 1f), Random.Range(-0.5f, 0.5f));

        }

        /// <summary>
        /// Adds the Rigidbody2D at runtime and stores it on the graphic, which is the field
        /// OnBubbleHang checks for null. Continuous collision detection keeps fast falling bodies
        /// from passing through colliders. Gravity scale 1 makes the bubble fall under normal
        /// gravity.
        /// </summary>
        private void SetupPhysicsForHang(BubbleEntity bubble)
        {
            var graphic = bubble.m_bubbleGraphic;
            var rb2d = graphic.m_rigidbody2D = graphic.gameObject.AddComponent<Rigidbody2D>();

            rb2d.mass = 1;
            rb2d.angularDrag = 0.1f;
            rb2d.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rb2d.drag = 0.1f;
            rb2d.gravityScale = 1;
            // Moves the collider to the hang layer before enabling it, so falling bubbles collide
            // according to that layer's settings rather than the grid or ammo layers.
            graphic.m_colliderGameObject.layer = BubbleLayer.HangLayerIndex;
            graphic.EnableCollider(true);
        }

        /// <summary>
        /// Returns without effects or events when the color is unchanged.
        /// </summary>
        public void ChangeColor(BubbleEntity bubble, BubbleColor.Color newColor, bool withAnim)
        {
            if (bubble.m_bubbleColor == newColor)
            {
                return;
            }

            // The tracker node's list being non-null means the regular bubble is currently
            // tracked. It is removed from the stockmap while the old color is still set and
            // re-added after the new color is assigned, so the tracker files it under the correct
            // color both times.
            if (bubble.m_trackerNode.List != null && bubble.m_bubbleType == BubbleType.Type.RegularBubble)
            {
                this.FindObjectOfTypeInCache<BubbleTracker>().RemoveBubbleFromStockmap(bubble);
                bubble.m_bubbleColor = newColor;
                this.FindObjectOfTypeInCache<BubbleTracker>().AddBubbleToStockmap(bubble);
            }
            else
            {
                bubble.m_bubbleColor = newColor;
            }

            // Subscribers run before the graphic updates, and they receive withAnimation so they
            // can match the visual change.
            if (m_onBubbleColorChangedEvent != null)
            {
                m_onBubbleColorChangedEvent(bubble, newColor, withAnim);
            }

            if (bubble.m_bubbleGraphic != null)
            {
                bubble.m_bubbleGraphic.OnChangeColor(newColor, withAnim);
            }
        }

        /// <summary>
        /// Resets the graphic's rotation every tick, which cancels any rotation a physics body may
        /// have given it. m_gridSpaceUI is read without a null check, so only bubbles that have a
        /// grid space UI should be ticked.
        /// </summary>
        public void Tick(BubbleEntity bubble, float dt)
        {
            var graphic = bubble.m_bubbleGraphic;
            if (graphic != null)
            {
                graphic.m_cachedTr.rotation = Quaternion.identity;
            }

            if (bubble.m_gridSpaceUI.m_bubbleAnchor.enabled)
            {
                bubble.m_gridSpaceUI.m_bubbleAnchor.Tick(dt);
            }
        }

        #region bubble factory

        private void OnCreateBubbleEntity(BubbleEntity bubble)
        {
        }

        /// <summary>
        /// Prepares an existing entity instead of allocating one. InitWith runs before the color
        /// and attribute flags are set, and the same instance is returned so callers can chain.
        /// </summary>
        public BubbleEntity CreateBubbleEntity(BubbleEntity bubble, BubbleColor.Color color, BubbleAttrFlagType flagType)
        {
            bubble.InitWith(this);
            bubble.m_bubbleColor = color;

            // Replaces the attribute set with the given flags through SetAttrFlag instead of
            // adding them one at a time, so no tracker registration happens here.
            bubble.SetAttrFlag((uint)flagType);

            OnCreateBubbleEntity(bubble);

            return bubble;
        }

        #endregion

        #region event

        /// <summary>
        /// Invoked from ChangeColor after the entity's color is updated and before the graphic
        /// repaints.
        /// </summary>
        public event Action<BubbleEntity, BubbleColor.Color, bool> m_onBubbleColorChangedEvent;

        public event Action<BubbleEntity> m_onPaintBubbleEvent;

        /// <summary>
        /// Raised only for bubbles whose m_hitCount is above zero.
        /// </summary>
        public event Action<BubbleEntity, BubbleEntity> m_onHitByPlayerBubbleEvent;
        public event Action<BubbleEntity, BubbleEntity> m_onPlayerBubbleAttachedEvent;

        public event Action<BubbleEntity> m_ctlPlayIdleAnimationEvent;

        public event Action<BubbleEntity> m_ctlStopIdleAnimationEvent;

        public event Action<BubbleEntity> m_onBecameVisibleEvent;

        public event Action<BubbleEntity> m_onBecameInvisibleEvent;

        public event Action<BubbleEntity> m_ctlGeneratorGoToNextEvent;

        /// <summary>
        /// Raised from OnRemoveNeighborBubble after cloud and ice have already been cleared.
        /// </summary>
        public event Action<BubbleEntity, BubbleEntity> m_onNeighborBubbleRemovedEvent;

        /// <summary>
        /// The boolean result tells the caller whether a handler took over the removal; see
        /// TriggerBubbleRemoveByOther.
        /// </summary>
        public event Func<BubbleEntity, BubbleType.Type, float, bool> m_onRemovedByOtherEvent;

        /// <summary>
        /// Does nothing for a bubble that is not on the grid, so repeated calls are harmless.
        /// </summary>
        public void DetachFromBoard(BubbleEntity bubble)
        {
            if (bubble.m_isAttachedToGrid)
            {
                m_bubbleManager.DetachBubbleFromBoard(bubble);
            }
        }

        //启动回收
        public void DestroyBubble(BubbleEntity bubble)
        {
            // Completes a pending player-bubble attach first, so the ammo it came from is
            // destroyed and the attaching flag is cleared before teardown.
            if (bubble.m_isAttachingPlayerBubble)
            {
                bubble.OnPlayerBubbleAttachFinish();
            }

            // Detaches from the board before removing the graphic.
            if (bubble.m_isAttachedToGrid)
            {
                m_bubbleManager.DetachBubbleFromBoard(bubble);
            }

            var bubbleUI = bubble.m_bubbleGraphic;

            if (bubbleUI != null)
            {
                bubble.RemoveBubbleUI();
            }

            bubble.SetDestroyed();

            // Returns the pooled list to ListPool and clears the reference, so a later destroy of
            // the same entity cannot release it a second time.
            if (bubble.m_effectedBubbleList != null)
            {

                ListPool<BubbleEntity>.Release(bubble.m_effectedBubbleList);
                bubble.m_effectedBubbleList = null;
            }

            // Only logs. A bubble still linked in a tracker list is recycled anyway.
            if (bubble.m_trackerNode.List != null)
            {
                Debug.LogError("Bubble still be track " + bubble);
            }

            // Recycling is deferred so other code running this frame can still read the destroyed
            // entity.
            StartCoroutine(RecycleInNextFrame(bubble));
        }

        /// <summary>
        /// yield return null waits exactly one frame. The entity then goes back to
        /// m_regularBubblePool whatever its bubble type.
        /// </summary>
        private IEnumerator RecycleInNextFrame(BubbleEntity bubble)
        {
            yield return null;

            GameFactory bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            bubbleFactory.m_regularBubblePool.Release(bubble);
        }

        /// <summary>
        /// Always returns true and changes nothing.
        /// </summary>
        public bool OnDragToBlackHole(BubbleEntity bubble, BubbleEntity blackHole)
        {
            return true;
        }

        /// <summary>
        /// A bubble whose hit count is zero or below ignores player hits entirely.
        /// </summary>
        public void HitByPlayerBubble(BubbleEntity bubble, BubbleEntity fromBubble)
        {
            if (bubble.m_hitCount > 0)
            {
                OnHitByPlayerBubble(bubble, fromBubble);
            }
        }

        /// <summary>
        /// Only a regular player bubble clears cloud cover, with animation. The hit event fires for
        /// every source type.
        /// </summary>
        private void OnHitByPlayerBubble(BubbleEntity bubble, BubbleEntity fromBubble)
        {
            if (fromBubble.m_bubbleType == BubbleType.Type.RegularBubble)
            {
                Uncover(bubble, true);
            }

            if (m_onHitByPlayerBubbleEvent != null)
            {
                m_onHitByPlayerBubbleEvent(bubble, fromBubble);
            }
        }

        /// <summary>
        /// Same hit-count gate as HitByPlayerBubble; a bubble at zero raises no attached event.
        /// </summary>
        public void PlayerBubbleAttached(BubbleEntity bubble, BubbleEntity playerBubble)
        {
            if (bubble.m_hitCount > 0)
            {
                OnPlayerBubbleAttached(bubble, playerBubble);
            }
        }

        private void OnPlayerBubbleAttached(BubbleEntity bubble, BubbleEntity playerBubble)
        {
            if (m_onPlayerBubbleAttachedEvent != null)
            {
                m_onPlayerBubbleAttachedEvent(bubble, playerBubble);
            }
        }

        /// <summary>
        /// A shield on the ammo carries over to the spawned bubble without animation. AddShield
        /// skips types that cannot hold one.
        /// </summary>
        public void OnSpawnFromAmmoBubble(BubbleEntity bubble, BubbleEntity bubbleAmmo)
        {
            if (bubbleAmmo.HasAttr(BubbleAttrFlagType.Shield))
            {
                bubble.AddShield(false);
            }
        }

        /// <summary>
        /// Starts the visual hand-off from flying ammo to grid bubble. The grid anchor is disabled
        /// so it does not pull the space UI back while it is placed at the ammo graphic's world
        /// position. OnAttachPlayerBubbleFinish, reached directly or through DestroyBubble, undoes
        /// this.
        /// </summary>
        public void OnAttachPlayerBubbleStart(BubbleEntity bubble, BubbleEntity bubbleAmmo)
        {
            bubble.m_fromBubbleAmmo = bubbleAmmo;

            bubble.m_gridSpaceUI.m_bubbleAnchor.enabled = false;

            bubble.m_gridSpaceUI.transform.position = bubbleAmmo.m_bubbleGraphic.transform.position;

            bubble.m_isAttachingPlayerBubble = true;
        }

        /// <summary>
        /// Destroys the source ammo once and clears the link, so a repeated call skips that step.
        /// </summary>
        public void OnAttachPlayerBubbleFinish(BubbleEntity bubble)
        {
            if (bubble.m_fromBubbleAmmo != null)
            {
                bubble.m_fromBubbleAmmo.DestroyBubble();
                bubble.m_fromBubbleAmmo = null;
            }

            bubble.m_isAttachingPlayerBubble = false;

            // The anchor is re-enabled only for a bubble that is still attached and visible. If
            // the visibility manager reports the hex point as not visible, the space UI visibility
            // is refreshed right away.
            if (bubble.IsAttachedAndVisible)
            {
                //reenable grid anchor
                bubble.m_gridSpaceUI.m_bubbleAnchor.enabled = true;

                if (!m_gridSpaceUIVisibilityManager.IsPointVisible(bubble.m_gridSpace.m_hexPoint))
                {
                    m_gridSpaceUIVisibilityManager.UpdateGridSpaceUIVisibility(bubble.m_gridSpaceUI);
                }
            }
        }

        /// <summary>
        /// Bubbles without a graphic are skipped entirely, including the event. Subscribers run
        /// before the graphic's own OnPaint.
        /// </summary>
        public void PaintBubble(BubbleEntity bubble)
        {
            if (bubble.m_bubbleGraphic == null)
            {
                return;
            }

            if (m_onPaintBubbleEvent != null)
            {
                m_onPaintBubbleEvent(bubble);
            }

            bubble.m_bubbleGraphic.OnPaint();
        }

        #endregion

        public BubbleGroupPatternType m_groupPatternType => _groupPatternType;

        /// <summary>
        /// Rejects ammo that already has a movement component. GameMode is notified first, the
        /// collider moves to the ammo layer, and a fresh StandardBubbleAmmoMovement is added and
        /// started.
        /// </summary>
        public void Shoot(BubbleEntity bubble, Vector2 dir, float magnitude)
        {
            var ammoUI = bubble.m_bubbleGraphic;
            if (ammoUI.m_movement != null)
            {
                Debug.LogError("error, bubble has a movement");
                return;
            }

            this.FindObjectOfTypeInCache<GameMode>().OnShootBubble(bubble, dir, magnitude);

            ammoUI.m_colliderGameObject.layer = BubbleLayer.AmmoLayerIndex;
            ammoUI.m_movement = ammoUI.gameObject.AddComponent<StandardBubbleAmmoMovement>();

            ammoUI.m_movement.Shoot(dir, magnitude);

            // Non-fire ammo gets a pooled tail particle parented at the graphic's origin. Fire
            // ammo plays the fire sound instead. With no prefab, non-fire ammo gets neither.
            if (m_tailParticlePrefab != null && bubble.m_bubbleType != BubbleType.Type.FireBubble)
            {
                TailParticle particle = m_tailParticlePrefab.SpawnEntity<TailParticle>();

                particle.m_cachedTr.SetParent(ammoUI.m_cachedTr, false);
                particle.m_cachedTr.localPosition = Vector3.zero;

                particle.Play();
            }
            else if (bubble.m_bubbleType == BubbleType.Type.FireBubble)
            {
                AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Fire_Shoot);
            }
        }

        /// <summary>
        /// Requires a movement component, which exists only after Shoot.
        /// </summary>
        public void CancelShoot(BubbleEntity bubble)
        {
            bubble.m_bubbleGraphic.m_movement.CancelShoot();
        }

        /// <summary>
        /// Settles shot ammo. The tail particle is moved out to the effect root before the graphic
        /// can go away. Fire bubbles end with the collected animation. Other ammo attaches at the
        /// movement's m_perfectPoint when the shot was not cancelled and it hit a bubble, hit a
        /// wall or reached the offscreen position; otherwise it is destroyed.
        /// </summary>
        public void OnShootFinish(BubbleEntity bubble)
        {
            this.FindObjectOfTypeInCache<GameMode>().OnShootBubbleFinish(bubble);

            TailParticle particle = bubble.m_bubbleGraphic.GetComponentInChildren<TailParticle>();

            if (particle != null)
            {
                // Reparenting with true keeps the particle's world position, so the trail can
                // finish playing where the ammo stopped.
                particle.m_cachedTr.SetParent(this.FindObjectOfTypeInCache<GameEnv>().m_effectRootTr, true);

                if (bubble.m_bubbleType == BubbleType.Type.FireBubble)
                {
                    particle.gameObject.SetActive(false);
                    particle.Despawn();
                }
                else
                {
                    particle.DespawnOnParticleEnd();
                }
            }

            if (bubble.m_bubbleType == BubbleType.Type.FireBubble)
            {
                this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowCollectedAnimation(bubble);
                return;
            }

            var movement = bubble.m_bubbleGraphic.m_movement;

            if (!movement.m_isCancel && (movement.m_hitBubble != null || movement.m_hitWall != null || movement.m_isInOffscreenPosition))
            {
                HexPoint point = movement.m_perfectPoint;

                var attachedBubble = m_bubbleManager.AttachBubbleAmmoToBoard(bubble, point);

                if (attachedBubble != null)
                {
                    // Attaching can destroy the ammo entity, so its graphic is only hidden when it
                    // still exists. Scrolling is then blocked through the level context.
                    if (!bubble.m_isDestroyed)
                    {
                        bubble.m_bubbleGraphic.gameObject.SetActive(false);
                    }
                    m_gameLevel.m_gameContext.BlockScroll();
                }
                else
                {
                    bubble.DestroyBubble();
                }
            }
            else
            {
                bubble.DestroyBubble();
            }
        }

        /// <summary>
        /// Only regular bubbles react to hitting a wall; every other type is ignored here.
        /// </summary>
        public void OnCollisionWithWall(BubbleEntity bubble)
        {
            if (bubble.m_bubbleType == BubbleType.Type.RegularBubble)
            {
                this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowMatchAnimation(bubble);
            }
        }

        /// <summary>
        /// A removed neighbor clears both cloud and ice on this bubble, with animation, before
        /// subscribers are told. Each step returns early when its flag is absent.
        /// </summary>
        public void OnRemoveNeighborBubble(BubbleEntity bubble, BubbleEntity nbBubble)
        {
            //去掉云朵
            Uncover(bubble, true);

            UnFreeze(bubble, true);

            if (m_onNeighborBubbleRemovedEvent != null)
            {
                m_onNeighborBubbleRemovedEvent(bubble, nbBubble);
            }
        }

        #region idle animation

        /// <summary>
        /// Forwarded only when the bubble has a graphic and something subscribes; otherwise nothing
        /// happens.
        /// </summary>
        public void PlayIdleAnimation(BubbleEntity bubble)
        {
            if (bubble.m_bubbleGraphic != null && m_ctlPlayIdleAnimationEvent != null)
            {
                m_ctlPlayIdleAnimationEvent(bubble);
            }
        }

        public void StopIdleAnimation(BubbleEntity bubble)
        {
            if (bubble.m_bubbleGraphic != null && m_ctlStopIdleAnimationEvent != null)
            {
                m_ctlStopIdleAnimationEvent(bubble);
            }
        }

        #endregion

        #region ui

        /// <summary>
        /// Does nothing when a graphic already exists. The root is scaled by the level's current
        /// bubble scale on x and y with z kept at 1, so a scale of 0.8 gives (0.8, 0.8, 1). The
        /// graphic is linked to the entity before painting and the attribute overlay update, so
        /// both steps see it.
        /// </summary>
        public void CreateBubbleGraphic(BubbleEntity bubble)
        {
            if (bubble.m_bubbleGraphic != null)
            {
                return;
            }

            var bubbleUI = this.FindObjectOfTypeInCache<GameFactory>().CreateBubbleGraphic(bubble);

            bubbleUI.Init();

            var scale = m_gameLevel.m_curBubbleScale;
            bubbleUI.m_rootObjectTr.localScale = new Vector3(scale, scale, 1);

            bubble.m_bubbleGraphic = bubbleUI;
            bubbleUI.AttachEntity(bubble);


            bubble.PaintBubble();

            bubble.UpdateBubbleUIByAttr();
        }

        /// <summary>
        /// The entity's reference is cleared at once, while the pooled graphic is despawned later
        /// by a coroutine.
        /// </summary>
        public void RemoveBubbleGraphic(BubbleEntity bubble)
        {
            if (bubble.m_bubbleGraphic == null)
            {
                return;
            }

            BubbleGraphic bubbleGraphic = bubble.m_bubbleGraphic;

            bubbleGraphic.DetachEntity();
            bubbleGraphic.DestroyBubble();

            StartCoroutine(DelayDespawnCoroutine(bubbleGraphic));

            bubble.m_bubbleGraphic = null;
        }

        /// <summary>
        /// Waits the short delay and then the end of a frame, so the despawn always lands at a
        /// frame end after the graphic was destroyed.
        /// </summary>
        private IEnumerator DelayDespawnCoroutine(BubbleGraphic bubbleUI, float delay = 0.001f)
        {
            yield return new WaitForSeconds(delay);

            yield return new WaitForEndOfFrame();

            bubbleUI.Despawn();
        }

        /// <summary>
        /// Only group heads are recorded, so a multi-space group counts once. Each change is logged
        /// with the running count.
        /// </summary>
        public void OnAttachedAndVisibilityBecameVisible(BubbleEntity bubble)
        {
            if (m_recordVisibleBubble && bubble.m_gridSpace.IsGroupHead)
            {
                m_visibleBubbleList.Add(bubble);
                Debug.LogFormat("Visible {0} count = {1}", bubble.m_bubbleType, m_visibleBubbleList.Count);
            }

            if (m_onBecameVisibleEvent != null)
            {
                m_onBecameVisibleEvent(bubble);
            }
        }

        public void OnAttachedAndVisibilityBecameInvisible(BubbleEntity bubble)
        {
            if (m_recordVisibleBubble && bubble.m_gridSpace.IsGroupHead)
            {
                // List.Remove returns false when the bubble was never recorded, for example if it
                // became visible while recording was off; this is logged.
                if (!m_visibleBubbleList.Remove(bubble))
                {
                    Debug.LogError("error to remove bubble");
                }

                Debug.LogFormat("Visible {0} count = {1}", bubble.m_bubbleType, m_visibleBubbleList.Count);
            }

            if (m_onBecameInvisibleEvent != null)
            {
                m_onBecameInvisibleEvent(bubble);
            }
        }

        /// <summary>
        /// Clears the attached flag first. The bubble is removed from the visible list only when it
        /// has a graphic. The grid space's UI link is cleared before the bubble's own grid space
        /// reference, because the second line nulls the object the first reads. m_gridSpace must be
        /// non-null on entry.
        /// </summary>
        public void OnDetachFromBoard(BubbleEntity bubble)
        {
            bubble.m_isAttachedToGrid = false;

            if (m_recordVisibleBubble && bubble.m_gridSpace.IsGroupHead && bubble.m_bubbleGraphic != null)
            {
                m_visibleBubbleList.Remove(bubble);
            }

            bubble.m_gridSpace.m_gridSpaceUI = null;
            bubble.m_gridSpace = null;

            if (bubble.m_bubbleGraphic != null)
            {
                bubble.m_bubbleGraphic.EnableCollider(false);
            }
            
            // Tracker list membership is checked through the list nodes, so a bubble that was
            // never registered is not removed.
            if (bubble.m_iceListNode.List != null)
            {
                m_bubbleTracker.RemoveIceBubble(bubble); 
            }

            if (bubble.m_animalListNode.List != null)
            {
                m_bubbleTracker.RemoveAnimalBubble(bubble);
            }
        }

        /// <summary>
        /// Mirror of OnDetachFromBoard. Ice and animal bubbles are registered with the tracker here
        /// when their flag is already set and they are not yet in a list, which covers flags added
        /// while off the grid.
        /// </summary>
        public void OnAttachedToBoard(BubbleEntity bubble, GridSpaceContainer spaceUI)
        {
            bubble.m_isAttachedToGrid = true;
            bubble.m_gridSpace = spaceUI.m_gridSpace;

            if (bubble.HasAttr(BubbleAttrFlagType.Ice) && bubble.m_iceListNode.List == null)
            {
                m_bubbleTracker.AddIceBubble(bubble);
            }

            if (bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal) && bubble.m_animalListNode.List == null)
            {
                m_bubbleTracker.AddAnimalBubble(bubble);
            }
        }

        /// <summary>
        /// Prefers the grid space UI transform and falls back to the graphic's. With neither, it
        /// logs and returns null.
        /// </summary>
        public Transform GetRootTransform(BubbleEntity bubble)
        {
            if (bubble.m_gridSpaceUI != null)
            {
                return bubble.m_gridSpaceUI.m_cachedTr;
            }

            if (bubble.m_bubbleGraphic != null)
            {
                return bubble.m_bubbleGraphic.m_cachedTr;
            }

            Debug.LogError("GetTransform null");

            return null;
        }

        public void OnAttrChange(BubbleEntity bubble)
        {
        }
        /// <summary>
        /// Clears the overlay renderer and then applies at most one attribute, in priority order
        /// Ice, Cloud, Punishment, Shield, Tint, AttachedAnimal. A bubble with both Cloud and
        /// Shield shows only the cloud sprite. Graphics without a second renderer are skipped.
        /// </summary>
        public void UpdateBubbleGraphicFromAttr(BubbleEntity bubble)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;
            if (bubbleGraphic == null || bubbleGraphic.m_spriteRenderer_2 == null)
            {
                return;
            }

            bubbleGraphic.m_spriteRenderer_2.enabled = false;
            bubbleGraphic.m_spriteRenderer_2.sprite = null;

            if (bubble.m_attr == (uint) BubbleAttrFlagType.None)
            {
                return;
            }

            if (bubble.HasAttr(BubbleAttrFlagType.Ice))
            {
                OnBubbleGraphicFreeze(bubble, false);
            }
            else if (bubble.HasAttr(BubbleAttrFlagType.Cloud))
            {
                OnBubbleGraphicCover(bubble, false);
            }
            else if (bubble.HasAttr(BubbleAttrFlagType.Punishment))
            {
                OnBubbleGraphicPunishmentAdded(bubble, false);
            }
            else if (bubble.HasAttr(BubbleAttrFlagType.Shield))
            {
                OnBubbleGraphicShieldAdded(bubble, false);
            }
            else if (bubble.HasAttr(BubbleAttrFlagType.Tint))
            {
                OnBubbleGraphicTintAdded(bubble, false);
            }
            else if (bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal))
            {
                OnBubbleGraphicAttachedAnimalAdded(bubble, false);
            }
        }


        /// <summary>
        /// Adding a flag that is already set is a no-op. Ice and animal bubbles are registered with
        /// the tracker only while on the grid; off the grid, OnAttachedToBoard registers them
        /// later.
        /// </summary>
        public void AddAttr(BubbleEntity bubble, BubbleAttrFlagType type)
        {
            if (bubble.HasAttrFlag((uint) type))
            {
                return;
            }

            bubble.AddAttrFlag((uint) type);

            if (type == BubbleAttrFlagType.Ice)
            {
                if (bubble.m_isAttachedToGrid && bubble.m_iceListNode.List == null)
                {
                    m_bubbleTracker.AddIceBubble(bubble);
                }
            }else if (type == BubbleAttrFlagType.AttachedAnimal)
            {
                if (bubble.m_isAttachedToGrid && bubble.m_animalListNode.List == null)
                {
                    m_bubbleTracker.AddAnimalBubble(bubble);
                }
            }
        }

        /// <summary>
        /// Unlike AddAttr, removal from the tracker depends only on list membership, not on being
        /// attached.
        /// </summary>
        public void RemoveAttr(BubbleEntity bubble, BubbleAttrFlagType type)
        {
            if (!bubble.HasAttrFlag((uint)type))
            {
                return;
            }

            bubble.RemoveAttrFlag((uint)type);
            if (type == BubbleAttrFlagType.Ice)
            {
                if (bubble.m_iceListNode.List != null)
                {
                    m_bubbleTracker.RemoveIceBubble(bubble);
                }
            }
            else if (type == BubbleAttrFlagType.AttachedAnimal)
            {
                if (bubble.m_animalListNode.List != null)
                {
                    m_bubbleTracker.RemoveAnimalBubble(bubble);
                }
            }
        }

        /// <summary>
        /// Clears the flag through the entity, despawns any spine on the graphic, then recomputes
        /// the overlay so the next attribute by priority shows.
        /// </summary>
        public void RemoveAttachedAnimal(BubbleEntity bubble)
        {
            if (!bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal))
            {
                return;
            }

            bubble.RemoveAttr(BubbleAttrFlagType.AttachedAnimal);

            RemoveSpine(bubble.m_bubbleGraphic);

            UpdateBubbleGraphicFromAttr(bubble);
        }

        /// <summary>
        /// Spawns a spine entity under the graphic's root and places it last among its siblings.
        /// RemoveSpine is subscribed to the graphic's destroy event so the spine is despawned along
        /// with the graphic.
        /// </summary>
        private void OnBubbleGraphicAttachedAnimalAdded(BubbleEntity bubble, bool withAnimation)
        {
            BubbleGraphic bubbleGraphic = bubble.m_bubbleGraphic;

            GameFactory bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            var entity = bubbleFactory.CreateEntity<SpineEntity>(PrefabName.KittenSpine);

            entity.m_cachedTr.SetParent(bubbleGraphic.m_rootObjectTr, false);
            entity.m_cachedTr.SetAsLastSibling();
            entity.enabled = true;
            entity.gameObject.SetActive(true);
            bubbleGraphic.m_spineEntity = entity;

            bubbleGraphic.m_onDestroyEvent += RemoveSpine;
        }

        /// <summary>
        /// A second call finds m_spineEntity null and returns.
        /// </summary>
        private void RemoveSpine(BubbleGraphic bubbleUI)
        {
            var entity = bubbleUI.m_spineEntity;
            if (entity == null)
            {
                return;
            }

			entity.Despawn();
            bubbleUI.m_spineEntity = null;
        }

        /// <summary>
        /// Resets the overlay scale and shows the tint sprite on the second renderer; the base
        /// renderer is left as it is.
        /// </summary>
        private void OnBubbleGraphicTintAdded(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;
            var bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            bubbleGraphic.m_spriteRenderer_2.transform.localScale = Vector3.one;
            bubbleGraphic.m_spriteRenderer_2.sprite = bubbleFactory.m_resource.m_tintSprite;
            bubbleGraphic.m_spriteRenderer_2.enabled = true;
        }

        /// <summary>
        /// Same overlay pattern as the tint, using the punishment sprite.
        /// </summary>
        private void OnBubbleGraphicPunishmentAdded(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;
            var bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            bubbleGraphic.m_spriteRenderer_2.transform.localScale = Vector3.one;
            bubbleGraphic.m_spriteRenderer_2.sprite = bubbleFactory.m_resource.m_punishmentSprite;
            bubbleGraphic.m_spriteRenderer_2.enabled = true;
        }

        /// <summary>
        /// Skips bubbles that already have a shield or whose type cannot hold one. The overlay is
        /// drawn only when a graphic exists; a graphic created later goes through
        /// UpdateBubbleUIByAttr in CreateBubbleGraphic.
        /// </summary>
        public void AddShield(BubbleEntity bubble, bool withAnimation)
        {
            if (bubble.HasAttr(BubbleAttrFlagType.Shield))
            {
                return;
            }

            if (!BubbleUtility.CanAddShield(bubble.m_bubbleType))
            {
                return;
            }

            bubble.AddAttr(BubbleAttrFlagType.Shield);

            if (bubble.m_bubbleGraphic != null)
            {
                OnBubbleGraphicShieldAdded(bubble, withAnimation);
            }
        }

        private void OnBubbleGraphicShieldAdded(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;
            var bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            bubbleGraphic.m_spriteRenderer_2.transform.localScale = Vector3.one;
            bubbleGraphic.m_spriteRenderer_2.sprite = bubbleFactory.m_resource.m_shieldSprite;
            bubbleGraphic.m_spriteRenderer_2.enabled = true;

        }

        #region Shield
        /// <summary>
        /// Uses the same type check as AddShield, so a type that cannot hold a shield keeps any
        /// flag it somehow has.
        /// </summary>
        public void RemoveShield(BubbleEntity bubble, bool withAnimation)
        {
            if (!bubble.HasAttr(BubbleAttrFlagType.Shield))
            {
                return;
            }

            if (!BubbleUtility.CanAddShield(bubble.m_bubbleType))
            {
                return;
            }

            bubble.RemoveAttr(BubbleAttrFlagType.Shield);

            if (bubble.m_bubbleGraphic != null)
            {
                OnBubbleGraphicShieldRemoved(bubble, withAnimation);
            }
        }

        /// <summary>
        /// Clears the overlay only; the base renderer was never hidden for a shield.
        /// </summary>
        private void OnBubbleGraphicShieldRemoved(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;

            bubbleGraphic.m_spriteRenderer_2.sprite = null;
            bubbleGraphic.m_spriteRenderer_2.enabled = false;
        }
        #endregion

        /// <summary>
        /// Same gating as AddShield but for the Ice flag. Adding the attribute through the entity
        /// lets tracker registration happen when the bubble is on the grid.
        /// </summary>
        public void Freeze(BubbleEntity bubble, bool withAnimation)
        {
            if (bubble.HasAttr(BubbleAttrFlagType.Ice))
            {
                return;
            }

            if (!BubbleUtility.CanBeFreeze(bubble.m_bubbleType))
            {
                return;
            }

            bubble.AddAttr(BubbleAttrFlagType.Ice);

            if (bubble.m_bubbleGraphic != null)
            {
                OnBubbleGraphicFreeze(bubble, withAnimation);
            }
        }

        /// <summary>
        /// Hides the base renderer and shows the ice sprite on the overlay renderer, so the bubble
        /// appears entirely as ice.
        /// </summary>
        private void OnBubbleGraphicFreeze(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;
            var bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            bubbleGraphic.m_spriteRenderer_1.enabled = false;

            bubbleGraphic.m_spriteRenderer_2.sprite = bubbleFactory.m_resource.m_iceBubbleSprite;

            bubbleGraphic.m_spriteRenderer_2.enabled = true;
        }

        /// <summary>
        /// Returns early when there is no ice or the type cannot be frozen; otherwise it clears the
        /// flag and restores the graphic.
        /// </summary>
        public void UnFreeze(BubbleEntity bubble, bool withAnimation)
        {
            if (!bubble.HasAttr(BubbleAttrFlagType.Ice))
            {
                return;
            }

            if (!BubbleUtility.CanBeFreeze(bubble.m_bubbleType))
            {
                return;
            }
            
            bubble.RemoveAttr(BubbleAttrFlagType.Ice);

            if (bubble.m_bubbleGraphic != null)
            {
                OnBubbleGraphicUnFreeze(bubble, withAnimation);
            }
        }

        /// <summary>
        /// Shows the base renderer again and empties the overlay.
        /// </summary>
        private void OnBubbleGraphicUnFreeze(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;

            bubbleGraphic.m_spriteRenderer_1.enabled = true;
            bubbleGraphic.m_spriteRenderer_2.sprite = null;
            bubbleGraphic.m_spriteRenderer_2.enabled = false;
        }

        /// <summary>
        /// Cloud counterpart of Freeze, with the same already-set and type checks.
        /// </summary>
        public void Cover(BubbleEntity bubble, bool withAnimation)
        {
            if (bubble.HasAttr(BubbleAttrFlagType.Cloud))
            {
                return;
            }

            if (!BubbleUtility.CanBeCover(bubble.m_bubbleType))
            {
                return;
            }

            bubble.AddAttr(BubbleAttrFlagType.Cloud);

            if (bubble.m_bubbleGraphic != null)
            {
                OnBubbleGraphicCover(bubble, withAnimation);
            }
        }

        /// <summary>
        /// Like the ice overlay: the base renderer is hidden and the cover sprite is shown.
        /// </summary>
        private void OnBubbleGraphicCover(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;
            var bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();

            bubbleGraphic.m_spriteRenderer_1.enabled = false;
            bubbleGraphic.m_spriteRenderer_2.sprite = bubbleFactory.m_resource.m_coverBubbleSprite;
            bubbleGraphic.m_spriteRenderer_2.enabled = true;
        }

        /// <summary>
        /// The cloud-off animation plays whenever withAnimation is true, even for a bubble without
        /// a graphic.
        /// </summary>
        public void Uncover(BubbleEntity bubble, bool withAnimation)
        {
            if (!bubble.HasAttr(BubbleAttrFlagType.Cloud))
            {
                return;
            }

            if (!BubbleUtility.CanBeCover(bubble.m_bubbleType))
            {
                return;
            }
            bubble.RemoveAttr(BubbleAttrFlagType.Cloud);

            if (bubble.m_bubbleGraphic != null)
            {
                OnBubbleGraphicUncover(bubble, withAnimation);
            }
            if (withAnimation)
            {
                this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowCloudOffAnimation(bubble);
            }
        }

        private void OnBubbleGraphicUncover(BubbleEntity bubble, bool withAnimation)
        {
            var bubbleGraphic = bubble.m_bubbleGraphic;

            bubbleGraphic.m_spriteRenderer_1.enabled = true;
            bubbleGraphic.m_spriteRenderer_2.sprite = null;
            bubbleGraphic.m_spriteRenderer_2.enabled = false;
        }

        #endregion

        #region variant

        /// <summary>
        /// Only forwards to subscribers; with none attached, nothing happens.
        /// </summary>
        public void GeneratorGoToNextState(BubbleEntity bubble)
        {
            if (m_ctlGeneratorGoToNextEvent != null)
            {
                m_ctlGeneratorGoToNextEvent(bubble);
            }
        }

        #endregion
    }


}
