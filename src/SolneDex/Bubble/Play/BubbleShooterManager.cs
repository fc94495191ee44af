/*
 * Runs the bubble shooter's ammo. The queue is an explicit linked list of type/colour pairs plus a
 * virtual count whose colours are drawn from a shuffle bag only when a bubble is popped. Up to
 * three child ammo slots (First at the turret, Second next, Third while unlocked) are filled from
 * that queue, and each slot hands its bubble forward. Awake collects the slots, Start finds scene
 * objects and subscribes to events, and OnGameStart rebuilds the colour bag and queue size. After
 * FillSlotsFirstTime, Update refills and advances slots every frame. When a colour runs out on the
 * board, it is removed from the bag and the queue, and slotted bubbles of a removed colour are
 * recoloured.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SolneDex.Bubble.Audio;
using Fabric;
using EasyEditor;
using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play
{
    public class BubbleShooterManager : MonoBehaviour
    {
        GamePlayScene m_playScene;

        [SerializeField]
        ShooterIndicator m_shooterIndicator;
        [SerializeField]
        BoxCollider2D _boundsDropAnimalCollider;
        GameLevel m_gameLevel;

        public BoxCollider2D m_boundsDropAnimalCollider { get { return _boundsDropAnimalCollider; } }
        RandomColorManager m_randomColorManager;
        /// <summary>
        /// Queued bubbles that have no colour yet; PopAmmo picks one from m_typeColorRandom when it
        /// uses one of these.
        /// </summary>
        int m_ammoVirtualCount;
        /// <summary>
        /// Explicit queued bubbles, popped from the front before any virtual ammo. PushAmmo also
        /// adds at the front, so a pushed-back bubble comes out next.
        /// </summary>
        LinkedList<BubbleTypeColor> m_ammoStack;
        /// <summary>
        /// Weighted bag of regular-bubble colours that virtual ammo and run-out recolouring draw
        /// from. It stays null until ResetAmmoProbabilityFromUsedColor runs.
        /// </summary>
        public BubbleShuffleBag<BubbleTypeColor> m_typeColorRandom { get; private set; }

        public int m_ammoCount
        {
            get
            {
                // Queue size only, without slotted bubbles; e.g. 2 listed entries plus 5 virtual
                // gives 7.
                return m_ammoStack.Count + m_ammoVirtualCount;
            }
        }

        [SerializeField]
        [Range(0, 90)]
        private float angleClamp;
        /// <summary>
        /// Half-width in degrees of the allowed aim cone used by IsAngleValid and ClampAngle.
        /// </summary>
        public float m_angleClamp { get { return angleClamp; } }

        [SerializeField] //seconds
        private float _ammoSwitchDuration = 1f;
        public float ammoSwitchDuration { get { return _ammoSwitchDuration; } }
        /// <summary>
        /// Indexed by (int)BubbleSlotName and sized to BubbleSlotName.Max; an entry stays null when
        /// no child slot has that order.
        /// </summary>
        BaseAmmoSlot[] _ammoSlots;

        /// <summary>
        /// Set true in Start. While locked, FillSlots feeds the second slot straight from the
        /// queue; once unlocked, the third slot sits between them.
        /// </summary>
        public bool m_thirdSlotIsLocked { get; private set; }

        public System.Action<BubbleShooterManager> m_eventDragBubble;

        [SerializeField]
        UIBubbleQueueCount _uiQueueCount;
        [SerializeField]
        SupplementMoves _supplementMoves;
        public SupplementMoves m_supplementMoves { get { return _supplementMoves; } }

        [SerializeField]
        BaseBubbleTurret _bubbleTurret;
        public BaseBubbleTurret m_bubbleTurret { get { return _bubbleTurret; } }
        /// <summary>
        /// Both flags are set only by FillSlotsFirstTime and gate the per-frame work in SlotUpdate.
        /// </summary>
        bool m_autoReload;
        bool m_autoFillTarget;
        void Awake()
        {
            // The slot array is built in Awake so that the handlers subscribed in Start can use
            // GetBubbleAmmoSlot.
            collectBubbleSlot();
        }

        // Use this for initialization
        void Start()
        {
            m_playScene = this.FindObjectOfTypeInCache<GamePlayScene>();
            m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>();
            m_thirdSlotIsLocked = true;
            CurrentEventManager.Subscribe<OnSceneLayoutFinishEvent>(OnSceneLayoutFinish);
            GameEvent.m_onPlayerClickBoosterItem += OnPlayerClickInventoryItem;
            CurrentEventManager.Subscribe<OnBubbleTypeRunOutEvent>(OnBubbleTypeRunOut);
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
            // Needs m_gameLevel from the line above; the colour manager supplies random colours
            // and the level's mapped colours.
            m_randomColorManager = m_gameLevel.m_randomColorManager;
            // The queue list is created here, so SetVirtualCount, PopAmmo and m_ammoCount must not
            // run before Start.
            m_ammoStack = new LinkedList<BubbleTypeColor>();

        }

        void OnDestroy()
        {
            // Removes exactly the subscriptions made in Start, so a destroyed manager is no longer
            // called.
            CurrentEventManager.Unsubscribe<OnSceneLayoutFinishEvent>(OnSceneLayoutFinish);
            GameEvent.m_onPlayerClickBoosterItem -= OnPlayerClickInventoryItem;
            CurrentEventManager.Unsubscribe<OnBubbleTypeRunOutEvent>(OnBubbleTypeRunOut);
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
        }
        
        /// <summary>
        /// Each game start rebuilds the colour bag and resets the queue to the level's queue size,
        /// all of it virtual. Any bubbles left in the first two slots are destroyed before the
        /// labels are refreshed; the third slot is left as it is.
        /// </summary>
        void OnGameStart(OnGameStartEvent e)
        {
            ResetAmmoProbabilityFromUsedColor();
            SetVirtualCount(PlaySceneSettings.Instance.levelDefinition.queue);
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (firstSlot.m_bubble != null)
            {
                var bubble = firstSlot.ConsumeAmmo();
                bubble.DestroyBubble();
            }
            if (secondSlot.m_bubble != null)
            {
                var bubble = secondSlot.ConsumeAmmo();
                bubble.DestroyBubble();
            }

            UpdateQueueCountLabel();
        }

        

        /// <summary>
        /// True only outside the band [clamp, 360 - clamp]; with clamp 30, angles 10 and 335 pass,
        /// while 30, 200 and 330 fail.
        /// </summary>
        public bool IsAngleValid(float angle)
        {

            float minAngle = m_angleClamp;
            float maxAngle = 360 - m_angleClamp;
            return ((angle > maxAngle) || (angle < minAngle));
        }



        /// <summary>
        /// Angles in (clamp, 180] snap to clamp, angles in (180, 360 - clamp) snap to 360 - clamp,
        /// and others pass unchanged. With clamp 30: 100 gives 30, 250 gives 330, and 10 stays 10.
        /// </summary>
        public float ClampAngle(float angle)
        {
            float minAngle = m_angleClamp;
            float maxAngle = 360 - m_angleClamp;
            if (angle <= 180 && angle > minAngle)
            {
                return minAngle;
            }
            else
            {
                if (angle > 180 && angle < maxAngle)
                {
                    return maxAngle;
                }
                else
                {
                    return angle;
                }
            }
        }

        //Booster item
        void ToggleShieldToFrontBubble()
        {
            // Only a regular bubble in the first slot can carry the shield; special or missing
            // ammo ignores the toggle.
            BubbleEntity front = GetBubbleAmmoInSlot(BubbleSlotName.First);
            if (front == null || front.m_bubbleType != BubbleType.Type.RegularBubble) return;
            if (front.HasAttr(BubbleAttrFlagType.Shield))
            {
                front.RemoveShield(true);
            }
            else
            {
                front.AddShield(true);
            }
        }
        //Method: Add bubble
        void OnPlayerClickInventoryItem(GameItem.Type gameItem, BubbleType.Type bubbleType, bool fromTutorial)
        {
            // The shield item toggles the front bubble instead of adding ammo, so its bubbleType
            // is not looked at.
            if (gameItem == GameItem.Type.Shield)
            {
                ToggleShieldToFrontBubble();
                return;
            }
            if (bubbleType == BubbleType.Type.None) return;
            // A booster is refused while a special bubble already waits in the second slot, and
            // while a tutorial bubble is loaded in the first.
            if (HasSpecialAmmoLoadedAtPrepareSlot()) return;
            BubbleEntity firstAmmo = GetBubbleAmmoInSlot(BubbleSlotName.First);
            if (firstAmmo != null && firstAmmo.m_spawnSource == BubbleSpawnSourceType.Tutorials) return;
            BubbleSpawnSourceType storedType = BubbleSpawnSourceType.Inventory;
            if (fromTutorial)
            {
                storedType = BubbleSpawnSourceType.Tutorials;
            }
            // Regular bubbles get a random colour and special types get Color.None;
            // PushBackTopAmmo's result is not checked, so a busy or empty turret drops the
            // request.
            PushBackTopAmmo(new BubbleTypeColor(bubbleType, bubbleType == BubbleType.Type.RegularBubble ? m_randomColorManager.GetRandomColor() : BubbleColor.Color.None), storedType);
        }

        /// <summary>
        /// True only when the second slot holds a bubble whose type is not RegularBubble.
        /// </summary>
        bool HasSpecialAmmoLoadedAtPrepareSlot()
        {
            BaseAmmoSlot specialAmmo = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (specialAmmo.m_bubble != null && specialAmmo.m_bubble.m_bubbleType != BubbleType.Type.RegularBubble)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks one slot, using its falling bubble when it has no seated one. It stops once the
        /// game has a result, for special bubbles, and when the bubble's colour is still in the
        /// bag. Otherwise it recolours the bubble with the bag's next colour.
        /// </summary>
        void OnBubbleTypeRunOut(BaseAmmoSlot slot, BubbleTypeColor typeColor)
        {
            var bubble = slot.m_bubble;
            if (bubble == null)
            {
                bubble = slot.m_droppingBubble;
            }
            if (bubble == null)
            {
                return;
            }
            if (this.FindObjectOfTypeInCache<GameState>().m_resultType != GameResultType.None)
            {
                return;
            }
            if (bubble.m_bubbleType != BubbleType.Type.RegularBubble)
            {
                return;
            }

            // The caller removes the run-out colour from the bag before this runs, so only bubbles
            // of a removed colour get past this check.
            if (m_typeColorRandom.HasItem(bubble.m_typeColor))
            {
                return;
            }

            // The bag is filled only with regular colours, so a non-regular result is logged as an
            // error and left alone.
            BubbleTypeColor targetColor = m_typeColorRandom.NextItem();
            if (targetColor.type != BubbleType.Type.RegularBubble)
            {
                Debug.LogError("OnBubbleTypeRunOut, bug, cannot get bubble");
                return;
            }
            bubble.ChangeColor(targetColor.color, true);
        }

        void OnBubbleTypeRunOut (OnBubbleTypeRunOutEvent e)
        {
            // Logs only in the editor with the profiler off, so builds and profiling runs stay
            // quiet.
            if (!UnityEngine.Profiling.Profiler.enabled && Application.isEditor)
            {
                Debug.Log("OnBubbleTypeRunOut + " + e.typeColor);
            }
            if (e.typeColor.type != BubbleType.Type.RegularBubble)
            {
                return;
            }

            //If not at least have 2 color, return
            if (m_typeColorRandom.Count <= 1)
            {
                return;
            }

            // Once the game target is acquired, the colour set is no longer changed.
            if (m_playScene.m_gameMode.m_gameTarget.m_isTargetAcquired) return;
            //Update m_colorRandom
            m_typeColorRandom.RemoveItem(e.typeColor);
            m_typeColorRandom.Update();
            // Each queued entry of the dead colour becomes one virtual bubble, so the count holds.
            // Stack [red, blue, red] with red gone becomes [blue] with 2 more virtual.
            RemoveAmmoInStack(e.typeColor);

            BaseAmmoSlot slot2 = GetBubbleAmmoSlot(BubbleSlotName.Second);
            BaseAmmoSlot slot1 = GetBubbleAmmoSlot(BubbleSlotName.First);
            BaseAmmoSlot slot3 = GetBubbleAmmoSlot(BubbleSlotName.Third);

            // Each slot is checked separately, so bubbles already loaded or dropping in any of the
            // three slots are recoloured as well.
            if (slot1 != null)
            {
                OnBubbleTypeRunOut(slot1, e.typeColor);
            }
            if (slot2 != null)
            {
                OnBubbleTypeRunOut(slot2, e.typeColor);
            }
            if(slot3 != null)
            {
                OnBubbleTypeRunOut(slot3, e.typeColor);
            }

            if (slot1.m_bubble != null)
            {
                // The first slot's colour may have just changed, so the aim indicator's colour is
                // refreshed.
                UpdateIndicator();
            }
        }

        void ListenAnimation()
        {
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            // Once hooked, any bubble landing in the first slot triggers OnBubbleAmmoSwitch, which
            // refreshes the indicator and publishes the switch event.
            firstSlot.m_onHasBubbleEvent += OnBubbleSlotHasBubble;
        }

        void OnBubbleSlotHasBubble(BaseAmmoSlot ammoSlot)
        {
            // Forwards to the switch handler with the slot's own order and its newly seated
            // bubble.
            OnBubbleAmmoSwitch(ammoSlot.m_order, ammoSlot.m_bubble);
        }

        void OnSceneLayoutFinish(OnSceneLayoutFinishEvent args)
        {
            DebugUtils.Log("add ammo policy");
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            // Slot positions are only final after scene layout, so the aim line starts from the
            // first slot's position set here.
            m_shooterIndicator.startPoint = firstSlot.m_position;
        }

        /// <summary>
        /// Swaps the loaded and next bubbles, returning false if either slot is busy or empty, if
        /// the loaded bubble came from inventory or a tutorial, or if it carries any attribute.
        /// </summary>
        internal bool SwapBubble()
        {
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (firstSlot.IsBusy || secondSlot.IsBusy) return false;

            var firstAmmo = firstSlot.m_bubble;
            var secondAmmo = secondSlot.m_bubble;
            if (firstAmmo == null || secondAmmo == null) return false;
            if (firstAmmo.m_spawnSource == BubbleSpawnSourceType.Inventory || firstAmmo.m_spawnSource == BubbleSpawnSourceType.Tutorials) return false;
            if (firstAmmo.m_attr != (uint)BubbleAttrFlagType.None) return false; //Have shield or fire
            // Both bubbles leave their slots before either is handed on. Each slot then passes its
            // former bubble through FillTargetSlot to its target slot.
            firstSlot.ConsumeAmmo();
            secondSlot.ConsumeAmmo();
            firstSlot.FillTargetSlot(firstAmmo, -1);
            secondSlot.FillTargetSlot(secondAmmo, -1);
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Bubble_Swipe, gameObject);
            return true;
        }

        public void OnDragTurret()
        {
            // Raises the drag callback only when a listener is set.
            if (m_eventDragBubble != null)
            {
                m_eventDragBubble(this);
            }
        }

        /// <summary>
        /// position above dropAnimalBound
        /// </summary>
        public void DoLayout()
        {
            float bottomEdge = -this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera.orthographicSize;
            var dropAnimalBound = this.FindObjectOfTypeInCache<BaseBubbleCollectorManager>();
            // Layout is skipped when there is no collector or when it is a
            // SimpleBubbleCollectorManager; otherwise the turret sits above the collector's top
            // edge.
            if (dropAnimalBound == null || dropAnimalBound is SimpleBubbleCollectorManager) return;
            if (dropAnimalBound != null)
            {
                bottomEdge = dropAnimalBound.GetCachedBoundsInWorld().max.y;
            }

            var localBounds = _bubbleTurret.GetLocalBounds();
            // The turret's centre sits 1/8 plus 1/2 of its height above the collector; with height
            // 2 and collector top 0, y = 0.25 + 1 = 1.25.
            bottomEdge += localBounds.size.y / 8; //avoid bubble overlap the first row;
            float y = bottomEdge + localBounds.size.y / 2;
            float z = transform.localPosition.z;
            transform.localPosition = new Vector3(0, y, z);
            transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Type and colour of the first slot's bubble, or BubbleTypeColor.None when that slot is
        /// empty.
        /// </summary>
        public BubbleTypeColor m_loadedBubbleType
        {
            get
            {
                var firstAmmo = GetBubbleAmmoInSlot(BubbleSlotName.First);
                if (firstAmmo != null)
                {
                    return firstAmmo.m_typeColor;
                }
                return BubbleTypeColor.None;
            }
        }

        /// <summary>
        /// True only when the first slot is empty and not busy.
        /// </summary>
        public bool CanFillAmmo()
        {
            if (m_loadedBubbleType != BubbleTypeColor.None) return false;
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            if (firstSlot.IsBusy) return false;
            return true;
        }

        BubbleEntity SpawnBubbleAmmo(BubbleType.Type type, BubbleColor.Color color)
        {
            // Every ammo bubble is created with no attributes; shields are added later by the
            // booster toggle.
            return this.FindObjectOfTypeInCache<GameFactory>().CreateBubbleAmmo(type, color, BubbleAttrFlagType.None);
        }

        public BubbleEntity InstanceBubbleAmmo(BubbleTypeColor typeColor)
        {                      
            return SpawnBubbleAmmo(typeColor.type, typeColor.color);
        }

        public BubbleEntity InstanceBubbleAmmo(BubbleType.Type bubbleType)
        {
            return SpawnBubbleAmmo(bubbleType, BubbleColor.Color.None);
        }

        public BubbleEntity InstanceTopAmmoInQueue()
        {
            // Pops the queue and returns null once both the list and the virtual count are used
            // up.
            var topAmmo = PopAmmo();
            if (topAmmo == BubbleTypeColor.None) return null;
            return InstanceBubbleAmmo(topAmmo);
        }


        public bool OnFinishFillFrontAmmo()
        {   
            // Does no work and always returns true.
            return true;
        }

        internal BaseAmmoSlot GetBubbleAmmoSlot(BubbleSlotName order)
        {
            // No bounds or null check: BubbleSlotName.Max is out of range, and a slot order with
            // no child slot returns null.
            return _ammoSlots[(int)order];
        }

        internal BubbleEntity GetBubbleAmmoInSlot(BubbleSlotName order)
        {
            var slot = GetBubbleAmmoSlot(order);
            return slot.m_bubble;
        }

        public bool AmmoIsIdle
        {
            get
            {
                // The ammo is idle only when no slot is mid-move; the third slot counts only once
                // it is unlocked.
                BaseAmmoSlot slot1 = GetBubbleAmmoSlot(BubbleSlotName.First);
                if (slot1.IsBusy) return false;

                BaseAmmoSlot slot2 = GetBubbleAmmoSlot(BubbleSlotName.Second);
                if (slot2.IsBusy) return false;

                if (!m_thirdSlotIsLocked)
                {
                    BaseAmmoSlot slot3 = GetBubbleAmmoSlot(BubbleSlotName.Third);
                    if (slot3.IsBusy) return false;
                }

                return true;
            }
        }

        public void FillSlotsFirstTime()
        {
            // Turns on per-frame refill of the second slot and its hand-off to its target slot.
            m_autoReload = true;
            m_autoFillTarget = true;
            ListenAnimation();
        }

        /// <summary>
        /// Advances ammo one step. The first slot takes from the second, then the second takes from
        /// the queue or from the third slot, and the third takes from the queue.
        /// </summary>
        public void FillSlots()
        {
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (firstSlot.m_bubble == null)
            {
                if (!firstSlot.IsBusy)
                {
                    var bubble = secondSlot.ConsumeAmmo();
                    if (bubble != null)
                    {
                        // A busy first slot cannot take a bubble now, so m_requestFillBubble is
                        // set on it instead.
                        firstSlot.FillSlot(bubble, -1);
                    }
                }
                else
                {
                    firstSlot.m_requestFillBubble = true;
                }
            }

            if (m_thirdSlotIsLocked)
            {
                if (secondSlot.m_bubble == null)
                {
                    if (!secondSlot.IsBusy)
                    {
                        BubbleEntity bubble = InstanceTopAmmoInQueue();
                        if (bubble != null)
                        {
                            // A new bubble is placed at full size directly at the second slot
                            // before being seated there.
                            bubble.m_bubbleGraphic.m_cachedTr.localScale = Vector3.one;
                            bubble.m_bubbleGraphic.m_cachedTr.position = secondSlot.m_position;
                            secondSlot.FillSlot(bubble, -1);
                        }
                    }
                    else
                    {
                        secondSlot.m_requestFillBubble = true;
                    }
                }
            }
            else
            {
                var thirdSlot = GetBubbleAmmoSlot(BubbleSlotName.Third);
                if (secondSlot.m_bubble == null && !secondSlot.IsBusy)
                {
                    var bubble = thirdSlot.ConsumeAmmo();
                    if (bubble != null)
                    {
                        secondSlot.FillSlot(bubble, -1);
                    }
                }

                if (thirdSlot.m_bubble == null && !thirdSlot.IsBusy)
                {
                    var bubble = InstanceTopAmmoInQueue();
                    if (bubble != null)
                    {
                        // A bubble entering the third slot starts at zero scale at that slot's
                        // position.
                        bubble.m_bubbleGraphic.m_cachedTr.localScale = Vector3.zero;
                        bubble.m_bubbleGraphic.m_cachedTr.position = thirdSlot.m_position;
                        thirdSlot.FillSlot(bubble, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the second slot's bubble into its target slot. This happens only when the first
        /// slot is empty and idle, and the second is idle and holds a bubble.
        /// </summary>
        public void FillTargetSlots()
        {
            BaseAmmoSlot firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            if (firstSlot.m_bubble != null || firstSlot.IsBusy) return;
            BaseAmmoSlot secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (secondSlot.IsBusy || secondSlot.m_bubble == null) return;
            secondSlot.FillTargetSlot(null, -1);
        }

        public void SlotUpdate()
        {
            if (m_autoReload)
            {
                AutoReloadUpdate();
            }
            if (m_autoFillTarget)
            {
                AutoFillTargetUpdate();
            }
        }

        void AutoReloadUpdate()
        {
            //auto reload
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            // Refills the second slot from the queue each frame it is empty and idle.
            if (secondSlot.m_bubble != null) return;
            if (secondSlot.IsBusy) return;
            var newBubble = GamePlayScene.Instance.bubbleShooter.InstanceTopAmmoInQueue();
            if (newBubble != null)
            {
                secondSlot.FillSlot(newBubble, -1);
            }
        }

        void AutoFillTargetUpdate()
        {
            //auto target
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            // Forwards the second slot's bubble once its target slot is empty and idle; unlike
            // FillTargetSlots, it does not check whether the second slot is busy.
            if (secondSlot.m_bubble == null) return;
            var targetSlot = secondSlot.m_targetBubbleSlot;
            if (targetSlot.m_bubble != null) return;
            if (targetSlot.IsBusy) return;
            secondSlot.FillTargetSlot(null, -1);
        }

        /// <summary>
        /// Move Ammo from queue position to turret
        /// </summary>
        /// <param name="typeColor"></param>
        /// <returns></returns>
        internal bool PushBackTopAmmo(BubbleTypeColor typeColor, BubbleSpawnSourceType reason)
        {
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (firstSlot.IsBusy || secondSlot.IsBusy)
            {
                Debug.Log("pushbackTopAmmo fail");
                return false;
            }

            var topBubble = firstSlot.m_bubble;
            if (topBubble == null)
            {
                return false;
            }

            if (topBubble.m_bubbleType != BubbleType.Type.RegularBubble)
            {
                //replace special bubble 
                var bubbleAmmo = firstSlot.ConsumeAmmo();

                if (bubbleAmmo.m_bubbleType == BubbleType.Type.FireBubble)
                {
                    // A fire bubble's tail particle is moved to the effect root, deactivated and
                    // despawned before the bubble is destroyed.
                    var tailParticle = bubbleAmmo.m_bubbleGraphic.GetComponentInChildren<TailParticle>();
                    if (tailParticle != null)
                    {
                        tailParticle.m_cachedTr.SetParent(this.FindObjectOfTypeInCache<GameEnv>().m_effectRootTr);
                        tailParticle.gameObject.SetActive(false);
                        tailParticle.Despawn();
                    }
                }

                var oldBubbleType = bubbleAmmo.m_bubbleType;
                bubbleAmmo.DestroyBubble();
                // Choosing the booster already loaded removes it, and FillSlots moves the second
                // slot's bubble forward.
                if (oldBubbleType == typeColor.type)
                {
                    FillSlots();
                }              
                else
                {
                    var newBubbleAmmo = InstanceBubbleAmmo(typeColor);
                    if (newBubbleAmmo == null)
                    {
                        Debug.Log("can not instance new bubble " + typeColor);
                        return false;
                    }
                    newBubbleAmmo.m_spawnSource = reason;
                    firstSlot.FillSlot(newBubbleAmmo, 0);
                }

            }
            else //regular bubble
            {
                //push back Bubble
                var newBubbleAmmo = InstanceBubbleAmmo(typeColor);
                if (newBubbleAmmo == null)
                {
                    Debug.Log("can not instance new bubble " + typeColor);
                    return false;
                }
                newBubbleAmmo.m_spawnSource = reason;
                // Both slots are emptied first. E.g. first red, second blue, list [green]; loading
                // fire gives first fire, second red, list [blue, green], and the total count is
                // unchanged.
                var oldShieldBubble = firstSlot.ConsumeAmmo();
                var oldTargetBubble = secondSlot.ConsumeAmmo();
                if (oldTargetBubble != null)
                {
                    // Added at the front so that PopAmmo returns this colour next.
                    PushAmmo(oldTargetBubble.m_typeColor);
                    oldTargetBubble.DestroyBubble();
                }
                if (oldShieldBubble != null)
                {
                    secondSlot.FillSlot(oldShieldBubble, -1);
                }
                firstSlot.FillSlot(newBubbleAmmo, 0);
                // Fire bubbles get their fire animation as soon as they are seated in the first
                // slot.
                if (firstSlot.m_bubble.m_bubbleType == BubbleType.Type.FireBubble)
                {
                    this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowBubbleFireAnimation(firstSlot.m_bubble);
                }
            }

            // Both branches end by refreshing counts, announcing the new first-slot bubble and
            // playing the swipe sound.
            UpdateQueueCountLabel();
            OnBubbleAmmoSwitch(BubbleSlotName.First, firstSlot.m_bubble);
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Bubble_Swipe, gameObject);
            return true;
        }

        /// <summary>
        /// Shooting bubble, caution - use when bubbleAmmo is front
        /// </summary>
        /// <param name="bubbleAmmo"></param>
        /// <param name="dir"></param>
        /// <param name="forceLength"></param>
        /// <returns></returns>
        internal bool ShootBubble(BubbleEntity bubbleAmmo, Vector2 dir, float forceLength, Vector3 position, bool isFromFirstSlot)
        {
            GameEnv gameEnv = this.FindObjectOfTypeInCache<GameEnv>();

            // The parent is changed without keeping the world pose, so the world position and unit
            // scale are set again right after.
            bubbleAmmo.m_bubbleGraphic.m_cachedTr.SetParent(gameEnv.m_objectRootTr, false);
            bubbleAmmo.m_bubbleGraphic.m_cachedTr.position = position;
            bubbleAmmo.m_bubbleGraphic.m_cachedTr.localScale = Vector3.one;
            //comsume
            if (bubbleAmmo.m_spawnSource == BubbleSpawnSourceType.Inventory)
            {
                // Inventory bubbles report their type as consumed; a shielded regular bubble
                // reports the shield item instead.
                m_playScene.Publish(new OnComsumeInventoryItemEvent
                {
                    bubbleType = bubbleAmmo.m_bubbleType,
                });
            }
            else if (bubbleAmmo.HasAttr(BubbleAttrFlagType.Shield))
            {
                m_playScene.Publish(new OnComsumeInventoryItemEvent
                {
                    itemType = GameItem.Type.Shield
                });
            }

            // Ammo advances before the shot, so the next bubble moves up while this one flies.
            FillTargetSlots();
            UpdateQueueCountLabel();

            if (isFromFirstSlot)
            {
                OnBubbleAmmoSwitch(BubbleSlotName.First, null);
            }

            DebugUtils.Log("dir "+m_bubbleTurret.m_shooterDir);
            bubbleAmmo.Shoot(dir, forceLength);

            // A count of zero means the queue and the first two slots are all empty; the third
            // slot is not counted.
            if (GetBubbleQueueCount() == 0)
            {
                m_playScene.m_gameMode.OnOutOfBubbleAmmo();
            }

            if (isFromFirstSlot)
            {
                m_bubbleTurret.PlayShootAnim();
                FindObjectOfType<AudioManager>().PlaySound(SfxSoundType.sfx_bubble_shoot);
            }

            return true;
        }


        internal bool ShootWithFirstSlot()
        {
            // Fires only when no slot is mid-move and the first slot holds a bubble, using the
            // turret's direction and a fixed force of 20.
            if (!AmmoIsIdle)
            {
                return false;
            }

            BaseAmmoSlot firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            if (firstSlot.m_bubble == null)
            {
                DebugUtils.Log("no bubble, wait for load");
                return false;
            }
            BubbleEntity bubbleAmmo = firstSlot.ConsumeAmmo();
            if (bubbleAmmo == null)
            {
                return false;
            }
            bool result = ShootBubble(bubbleAmmo, m_bubbleTurret.m_shooterDir, 20, firstSlot.m_position, true);
            if (result)
            {
                MainCharacter role = this.FindObjectOfTypeInCache<MainCharacter>();
                if(role != null)
                {
                    // The character's shoot animation plays only after a shot succeeds.
                    role.PlayShooterAnim(true);
                }
            }

            return result;
        }

        public void ShowShooter()
        {
            // Starts automatic slot filling and shows the queue counter with its current value.
            FillSlotsFirstTime();
            _uiQueueCount.gameObject.SetActive(true);
            UpdateQueueCountLabel();
        }

        BubbleSlotName IndexToSlotOrder(int index)
        {
            // Maps 0, 1 and 2 to the three slot names; any other index gives BubbleSlotName.Max.
            if (index == 0) return BubbleSlotName.First;
            if (index == 1) return BubbleSlotName.Second;
            if (index == 2) return BubbleSlotName.Third;
            return BubbleSlotName.Max;
        }

        /// <summary>
        /// Each child slot is stored at the index of its m_order, so a later child with the same
        /// order overwrites an earlier one. Every slot is given the current switch duration.
        /// </summary>
        void collectBubbleSlot()
        {
            var slotChild = gameObject.GetComponentsInChildren<BaseAmmoSlot>();
            _ammoSlots = new BaseAmmoSlot[(int)BubbleSlotName.Max];
            foreach (var slot in slotChild)
            {
                int index = (int)slot.m_order;
                _ammoSlots[index] = slot;
                slot.m_moveDuration = this.ammoSwitchDuration;
            }
        }

        internal void AddBubbleSlot(BaseAmmoSlot slot)
        {
            // Refuses an order that is already taken and logs an error.
            if (_ammoSlots[(int)slot.m_order] != null)
            {
                Debug.LogError("AddSlot fail");
                return;
            }
            _ammoSlots[(int)slot.m_order] = slot;
        }

        public void UnLockThirdSlot()
        {
            // Unlocking is one-way; nothing here locks the slot again.
            if (!m_thirdSlotIsLocked) return;
            m_thirdSlotIsLocked = false;
        }

        /// <summary>
        /// Queue size plus one for each of the first two slots that holds or is dropping a bubble.
        /// E.g. 1 listed + 4 virtual + both slots full gives 7.
        /// </summary>
        public int GetBubbleQueueCount()
        {
            var count = m_ammoCount;

            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);
            var secondSlot = GetBubbleAmmoSlot(BubbleSlotName.Second);
            if (firstSlot.m_bubble != null || firstSlot.m_droppingBubble != null)
            {
                count += 1;
            }
            if (secondSlot.m_bubble != null || secondSlot.m_droppingBubble != null)
            {
                count += 1;
            }

            return count;
        }

        public Vector2 GetFirstSlotPosition()
        {
            return GetBubbleAmmoSlot(BubbleSlotName.First).m_position;
        }

        public void OnDropAwardBubble()
        {
            // An award adds one regular bubble.
            OnDropBubble(ReplenishmentReason.Award10);
        }

        public void OnDropBubble(ReplenishmentReason reason, BubbleType.Type bubbleType = BubbleType.Type.RegularBubble, int count = 1)
        {
            var firstSlot = GetBubbleAmmoSlot(BubbleSlotName.First);

            // A special bubble goes straight into an empty, idle first slot, and count is ignored.
            // Otherwise, even for a special type, count regular virtual bubbles are added and the
            // slots are topped up.
            if (bubbleType != BubbleType.Type.RegularBubble && !firstSlot.IsBusy && firstSlot.m_bubble == null)
            {
                BubbleEntity newBubble = InstanceBubbleAmmo(bubbleType);
                newBubble.m_spawnSource = BubbleSpawnSourceType.UserReplenishment;
                firstSlot.FillSlot(newBubble, 0);
            }
            else
            {
                AddVirtualCount(count);
                FillSlots();
            }

            UpdateQueueCountLabel();


            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Award_Bubble, gameObject);
        }

        public void UpdateQueueCountLabel()
        {
            // The same count goes to the turret label, the top bar label, the supplement-moves
            // visibility and the global event.
            int count = GetBubbleQueueCount();

            _uiQueueCount.UpdateCount(count);
            _supplementMoves.UpdateVisibleByCount(count);
            this.FindObjectOfTypeInCache<GamePlayUIManager>().m_topBar.m_uiQueueCount.UpdateCount(count);

            GameEvent.OnTurretQueueCountChangeEvent(count);
        }

        void UpdateIndicator()
        {
            BubbleEntity firstBubble = GetBubbleAmmoInSlot(BubbleSlotName.First);

            if (firstBubble == null) return;
            // Uses the configured colour for the loaded bubble and falls back to white when none
            // is found.
            var colorInfo = PlaySceneSettings.Instance.getBubbleColorInfo(firstBubble.m_bubbleColor);
            Color color;
            if (colorInfo != null)
            {
                color = colorInfo.realColor;
            }
            else
            {
                color = Color.white;
            }

            m_shooterIndicator.setColor(color);
            m_shooterIndicator.bubbleRadius = GameLevel.Instance.m_bubbleCellRadius;
        }


        void OnBubbleAmmoSwitch(BubbleSlotName order, BubbleEntity bubbleAmmo)
        {
            // Colour info is looked up only for bubbles with a colour, so special or empty ammo
            // publishes null.
            BubbleColorMap colorInfo = null;
            if (bubbleAmmo != null && bubbleAmmo.m_bubbleColor != BubbleColor.Color.None)
            {
                colorInfo = PlaySceneSettings.Instance.getBubbleColorInfo(bubbleAmmo.m_bubbleColor);
            }

            if (bubbleAmmo != null)
            {
                bubbleAmmo.OnBubbleLoadToSlot(order);
            }

            if (order == BubbleSlotName.First)
            {
                // Only a change in the first slot affects the aim indicator.
                UpdateIndicator();
            }

            m_playScene.Publish(new OnBubbleAmmoSlotSwithEvent()
            {
                slot = order,
                bubbleAmmo = bubbleAmmo,
                colorInfo = colorInfo,
            });
        }

        internal void SetAmmoSwitchDuration(float duration)
        {
            // Updates the stored duration and every slot present now; slots added later through
            // AddBubbleSlot keep their own value.
            _ammoSwitchDuration = duration;

            for (int i = 0; i < _ammoSlots.Length; i++)
            {
                var slot = _ammoSlots[i];
                if (slot != null)
                {
                    slot.m_moveDuration = duration;
                }
            }
        }

        void OnGameSetup()
        {
            m_gameLevel.m_onAddBubbleEvent += OnAddBubble;
        }

        /// <summary>
        /// While the level is loading, board bubbles do not change the bag. Afterwards, a regular
        /// colour not yet in the bag is added with weight 1.
        /// </summary>
        void OnAddBubble(BubbleEntity bubble)
        {
            if (!m_gameLevel.m_isLevelLoaded) return; //when load level data not update color random
            if (bubble.m_bubbleType != BubbleType.Type.RegularBubble)
            {
                return;
            }

            if (!m_typeColorRandom.HasItem(bubble.m_typeColor))
            {
                m_typeColorRandom.Add(bubble.m_typeColor, 1);
                m_typeColorRandom.Update();
            }
        }

        /// <summary>
        /// Rebuilds the bag with weight 1 for each mapped colour except None, so later draws are
        /// spread evenly across the level's colours.
        /// </summary>
        public void ResetAmmoProbabilityFromUsedColor()
        {
            m_typeColorRandom = new BubbleShuffleBag<BubbleTypeColor>();
            foreach (var typeColor in m_randomColorManager.m_mappedColor)
            {
                if (typeColor == BubbleColor.Color.None) continue;

                m_typeColorRandom.Add(new BubbleTypeColor(BubbleType.Type.RegularBubble, typeColor), 1);
            }
            m_typeColorRandom.Update();
        }

        /// <summary>
        /// Rewrites matching entries in place, so queue order and size do not change.
        /// </summary>
        internal void ReplaceAmmoInStack(BubbleTypeColor targetType, BubbleTypeColor toType)
        {
            var listNode = m_ammoStack.First;
            LinkedListNode<BubbleTypeColor> nextNode = null;
            while (listNode != null)
            {
                nextNode = listNode.Next;
                if (listNode.Value == targetType)
                {
                    listNode.Value = toType;
                }
                listNode = nextNode;
            }
        }

        internal void RemoveAmmoInStack(BubbleTypeColor targetType)
        {
            var listNode = m_ammoStack.First;
            LinkedListNode<BubbleTypeColor> nextNode = null;
            while (listNode != null)
            {
                // The next node is saved before Remove, because a removed node no longer links to
                // the rest of the list.
                nextNode = listNode.Next;
                if (listNode.Value == targetType)
                {
                    m_ammoStack.Remove(listNode);
                    AddVirtualCount(1);
                }
                listNode = nextNode;
            }
        }

        /// <summary>
        /// Reset queue
        /// </summary>
        internal void SetVirtualCount(int count)
        {
            m_ammoVirtualCount = count;
            m_ammoStack.Clear();
        }

        void AddVirtualCount(int amount)
        {
            m_ammoVirtualCount += amount;
        }

        BubbleTypeColor PopAmmo()
        {
            // Listed entries are used first. With an empty list and 3 virtual, the count drops to
            // 2 and the bag's next colour is returned.
            if (m_ammoStack.Count > 0)
            {
                var ammo = m_ammoStack.First.Value;
                m_ammoStack.RemoveFirst();
                return ammo;
            }
            else
            {
                // Returns BubbleTypeColor.None when nothing is queued or the bag is empty.
                if (m_ammoVirtualCount <= 0) return BubbleTypeColor.None;
                m_ammoVirtualCount--;
                if (m_typeColorRandom.Count == 0)
                {
                    Debug.LogError("m_typeColorRandom is 0");
                    return BubbleTypeColor.None;
                }
                return m_typeColorRandom.NextItem();
            }
        }

        void PushAmmo(BubbleTypeColor newAmmo)
        {
            // Goes to the front of the queue, ahead of all other listed and virtual ammo.
            m_ammoStack.AddFirst(newAmmo);
        }

        public void GetPossibleColor(List<BubbleColor.Color> colorList)
        {
            // Appends the colour of each bag entry without clearing the list first, so the
            // caller's list keeps its earlier contents.
            foreach (BubbleTypeColor bubbleTypeColor in m_typeColorRandom.m_items)
            {
                colorList.Add(bubbleTypeColor.color);
            }
        }

        void Update()
        {
            // Drives automatic refill and hand-off each frame once FillSlotsFirstTime has enabled
            // them.
            SlotUpdate();
        }

        [Inspector]
        void Add10Bubble()
        {
            // Adds ten virtual bubbles and refreshes the counters.
            AddVirtualCount(10);
            UpdateQueueCountLabel();
        }
    }
}
