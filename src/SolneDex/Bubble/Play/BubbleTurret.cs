/*
 * Turns pointer input on the turret into aiming, shooting, ammo swaps and extra-move clicks. A
 * press that passes ShouldLockTurret arms the touch. Each drag and the release then run the same
 * pipeline: UpdateTouchState sorts the point into an area, CalculateDirection derives the angles
 * and shot direction, UpdateTouchEvent decides whether the aim is valid, and UpdateRotation turns
 * the rotater. On release a valid aim fires from the first slot; otherwise a tap swaps bubbles or
 * clicks the supplement-moves control. After scene layout, the turret's own collider is stretched
 * over the play area so it can receive those pointer events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using SolneDex.Bubble.Play.Event;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.Logic;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Turret that user can control to shoot bubble.
    /// </summary>
    public class BubbleTurret : BaseBubbleTurret
        , IPointerDownHandler
        , IPointerUpHandler
        , IDragHandler
    {
        #region field

        public DateTime m_touchTime { get; private set; }

        /// <summary>
        /// Refreshed to the current time by every pointer handler.
        /// </summary>
        private DateTime _touchTime = DateTime.Now;

        public float m_shootSpeed = 5f;

        [SerializeField]
        private GameObject _rotater;
        [SerializeField]
        private BoxCollider2D _boundsCollider;
        [SerializeField]
        private BoxCollider2D _boundsSupplementMovesCollider;
        private LogicManager m_logicManager;
        private GameLevel m_gameLevel;
        private GameState m_gameState;
        [SerializeField]
        private Animation m_shootAnim;
        [SerializeField]
        private SpriteRenderer m_turrentSpriteRenderer;
        private BubbleShooterManager m_shooterManager;
        [SerializeField]
        private ParticleSystem m_swapBubbleEffect;

        private bool _isSupplementMovesAreas;

        #endregion

        #region Unity event

        private void Start()
        {
            m_shooterManager = ObjectExtension.FindObjectOfTypeInCache<BubbleShooterManager>(this);
            m_logicManager = ObjectExtension.FindObjectOfTypeInCache<LogicManager>(this);
            m_gameLevel = ObjectExtension.FindObjectOfTypeInCache<GameLevel>(this);
            m_gameState = ObjectExtension.FindObjectOfTypeInCache<GameState>(this);
            m_gameState.m_resultTypeChangedEvent += OnPlayResultChanged;
            GameEvent.m_gameBackgroundDimEvent += OnGameBackgroundDimEvent;

            CurrentEventManager.Subscribe<OnSceneLayoutFinishEvent>(OnSceneLayoutFinish);
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);

            if (m_shootAnim != null)
            {
                // Scales playback of the Shoot clip, so the default 5 plays it five times faster.
                m_shootAnim["Shoot"].speed = m_shootSpeed;
            }
        }

        void EnableSwapBubbleEffect()
        {
            if (m_swapBubbleEffect == null)
                return;

            if (!m_swapBubbleEffect.gameObject.activeSelf)
            {
                m_swapBubbleEffect.gameObject.SetActive(true);
                m_swapBubbleEffect.Play();
            }
        }

        private void OnDestroy()
        {
            CurrentEventManager.Unsubscribe<OnSceneLayoutFinishEvent>(OnSceneLayoutFinish);
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
            GameEvent.m_gameBackgroundDimEvent -= OnGameBackgroundDimEvent;
        }

        /// <summary>
        /// The swap effect is switched on when the background dim ends; EnableSwapBubbleEffect
        /// starts it only if its object is still inactive.
        /// </summary>
        void OnGameBackgroundDimEvent(bool isStart)
        {
            if (!isStart)
                EnableSwapBubbleEffect();
        }
        #endregion

        #region Events
        private void OnPlayResultChanged(GameResultType oldResult, GameResultType newResult)
        {
            // On a win the barrel eases back to its rest angle over 0.2 s; at game start it snaps
            // back at once.
            if (newResult == GameResultType.Win && _rotater != null)
                _rotater.transform.DOLocalRotate(Vector3.zero, 0.2f);
        }

        private void OnGameStart(OnGameStartEvent e)
        {
            if (_rotater != null)
                _rotater.transform.eulerAngles = new Vector3(0, 0, 0);
        }

        private void OnSceneLayoutFinish(OnSceneLayoutFinishEvent e)
        {
            AddCollision();
        }
        #endregion

        #region Help Methods

        /// <summary>
        /// The touch angle is measured from straight up, growing counterclockwise: left of up is
        /// 0..180 and right is 180..360, because Vector2.Angle is unsigned and the right side is
        /// mirrored. Example: touching straight right gives 90, mirrored to 270.
        /// </summary>
        private void CalculateDirection(BaseEventData baseEventData)
        {
            var firstSlot = m_shooterManager.GetBubbleAmmoSlot(BubbleSlotName.First);
            // 泡泡坐标
            Vector2 shooterPos = firstSlot.m_position;
            // 点击方向
            Vector2 dir = (m_touchPos - shooterPos).normalized;
            // 点击的近似角度
            float touchAngle = Vector2.Angle(dir, Vector2.up);
            // 点击方向在右边
            if (dir.x > 0)
            {
                touchAngle = 360 - touchAngle;
            }
            m_touchAngle = touchAngle;
            // The rotation uses the clamped angle, while UpdateTouchEvent checks the raw touch
            // angle for validity.
            m_shooterAngle = m_shooterManager.ClampAngle(m_touchAngle);

            float angleFromXAxis;
            // Converts to an angle from the +x axis: 45 (up-left) becomes 135, and 270 (right)
            // becomes 0.
            if (touchAngle < 180)
            {
                angleFromXAxis = touchAngle + 90;
            }
            else
            {
                angleFromXAxis = touchAngle - 180 - 90;
            }

            // At 90 the tangent is unbounded, so straight up is set directly. Otherwise the vector
            // (sign x, sign x times tan) keeps the touch side: for 135 the tangent is -1 and x is
            // negative, giving (-1, 1), up-left.
            if (angleFromXAxis != 90)
            {
                float tanAngle = Mathf.Tan(angleFromXAxis * Mathf.Deg2Rad);
                _shooterDir = new Vector2(Mathf.Sign(dir.x), Mathf.Sign(dir.x) * tanAngle).normalized;
            }
            else
            {
                _shooterDir = Vector2.up;
            }
        }

        /// <summary>
        /// 判断手指是否在反弹区域外
        /// </summary>
        /// <returns></returns>
        private bool IsTouchOutside()
        {
            if (!m_gameLevel.m_playArea.Contains(m_touchPos))
                return true;
            return false;
        }

        private void OnDrawGizmos()
        {
            if (m_gameState == null || !m_gameState.m_isPlayingState)
                return;

            Gizmos.color = Color.red;

            var secondSlotPos = m_shooterManager.GetBubbleAmmoSlot(BubbleSlotName.Second).m_position;

            Gizmos.DrawSphere(secondSlotPos, 0.5f);
        }

        private void UpdateTouchState(BaseEventData baseEventData)
        {
            PointerEventData pointerEventData = baseEventData as PointerEventData;
            m_touchPos = Camera.main.ScreenToWorldPoint(pointerEventData.position);
            Vector3 touchPosition3 = new Vector3(m_touchPos.x, m_touchPos.y);
            m_isDragging = pointerEventData.dragging;
            _isTouchSwapArea1 = false;
            _isTouchSwapArea2 = false;
            _isSupplementMovesAreas = false;
            // Areas are tested in priority order: supplement moves, then the bounds collider (swap
            // area 1), then a 0.5-unit circle around the second slot (swap area 2). At most one
            // flag ends up set, and all are cleared on each call.
            if (_boundsSupplementMovesCollider.OverlapPoint(touchPosition3))
            {
                _isSupplementMovesAreas = true;
            }
            else if (_boundsCollider.OverlapPoint(touchPosition3))
            {
                _isTouchSwapArea1 = true;
            }
            else
            {
                var secondSlotPos = m_shooterManager.GetBubbleAmmoSlot(BubbleSlotName.Second).m_position;
                if (Vector2.Distance(secondSlotPos, touchPosition3) <= 0.5f)
                {
                    _isTouchSwapArea2 = true;
                }
            }
        }

        /// <summary>
        /// 更新炮台可拖动状态
        /// </summary>
        private void UpdateTouchEvent()
        {
            // 是否超出了手动开炮的范围
            bool isTouchOutside = IsTouchOutside();

            // A valid aim needs a touch inside the play area, outside the swap and supplement
            // areas, at an allowed angle, with bubbles left in the queue.
            bool isValidTouch = !isTouchOutside
                && !_isTouchSwapArea1
                    && m_shooterManager.IsAngleValid(m_touchAngle)
                        && m_shooterManager.GetBubbleQueueCount() > 0
                    && !_isSupplementMovesAreas;

            // A press on the second slot without dragging counts as a swap tap, but a drag may
            // still aim across that spot.
            if (isValidTouch && !m_isDragging)
            {
                if (_isTouchSwapArea2)
                {
                    isValidTouch = false;
                }
            }

            // These branches leave m_isValidDrag equal to isValidTouch.
            if (isValidTouch && !m_isValidDrag)
                m_isValidDrag = true;
            else if (!isValidTouch && m_isValidDrag)
                m_isValidDrag = false;

            // The shooter manager is notified on every update while the aim is valid, and
            // listeners are told the drag state after each update.
            if (m_isValidDrag)
                m_shooterManager.OnDragTurret();

            GameEvent.OnTurretDragStateChange(this);
        }

        /// <summary>
        /// 监听手指按屏幕之后拖动操作
        /// 指定当前炮台方向，执行炮台瞄准操作
        /// </summary>
        /// <param name="baseEventData"></param>
        public void OnDrag(PointerEventData baseEventData)
        {
            _touchTime = DateTime.Now;
            // Drags are ignored until OnPointerDown arms the touch, for example when the press
            // came while the turret was locked.
            if (!m_isTouchDown)
            {
                return;
            }

            // Order matters: direction uses the touch position set here, validity uses the
            // computed angle, and the rotation uses the validity result.
            UpdateTouchState(baseEventData);

            CalculateDirection(baseEventData);

            UpdateTouchEvent();

            UpdateRotation();
        }

        private void UpdateRotation()
        {
            if (m_isValidDrag && _rotater != null)
            {
                _rotater.transform.localRotation = Quaternion.Euler(0, 0, m_shooterAngle);
            }
        }

        /// <summary>
        /// Locks input while shooting is blocked, bubbles are in flight or still queued, a result
        /// is about to be decided, or enough hits are already on their way to finish the target.
        /// </summary>
        private bool ShouldLockTurret()
        {
            // 是否有泡泡正在射出
            // 正在发射的时候不允许再发射
            if (m_logicManager.m_shootLogic.m_blockReason != ShootLogic.BlockReasonType.None)
            {
                return true;
            }

            // 有泡泡正在射出
            if (m_gameLevel.m_gameContext.m_shootingBubbleList.Count > 0 ||
                // 只有走剧情的时候通关泡泡才会通过m_bubbleEffectQueue掉到场上
                m_gameLevel.m_gameContext.m_playerBubbleQueue.Count > 0 ||
                // 只有剩余1个泡泡的时候m_playerBubbleQueue才会变为0，此时判断是否有胜利要播放
                m_gameLevel.m_gameContext.m_bubbleEffectQueue.Count > 0)
            {
                return true;
            }

            var gameMode = ObjectExtension.FindObjectOfTypeInCache<GameMode>(this);
            if (gameMode.m_isAboutToHasGameResult)
            { // 剩余泡泡数量小于等于加步数，相当于必赢
                return true;
            }

            var target = gameMode.m_gameTarget;
            // For a hit target the remainder is its current count; otherwise it is max minus
            // current. Example: max 10 and current 7 leave 3, so 3 bubbles already heading for
            // targets lock the turret.
            var surplus = target is HitGameTarget ? target.m_curCollectionCount : target.m_maxCollectionCount - target.m_curCollectionCount;
            if (target.m_targetIsOnGoingNum >= surplus)
            {
                return true;
            }

            return false;
        }

        public void OnPointerDown(PointerEventData baseEventData)
        {
            _touchTime = DateTime.Now;
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(baseEventData.position);

            Vector3 touchPosition3 = new Vector3(touchPos.x, touchPos.y);

            // The supplement-moves press is forwarded before the lock check, so that control still
            // reacts while the turret is locked.
            if (!m_isDragging && _boundsSupplementMovesCollider.OverlapPoint(touchPosition3))
            {
                m_shooterManager.m_supplementMoves.OnPointerDown();
            }

            if (ShouldLockTurret())
            {
                return;
            }

            var firstSlot = m_shooterManager.GetBubbleAmmoSlot(BubbleSlotName.First);
            // A press with no bubble in the first slot is not armed.
            if (firstSlot.m_bubble == null)
            {
                return;
            }

            // Resets the per-touch flags, then runs the drag pipeline once so the press point
            // alone is classified and can aim.
            m_isTouchDown = true;
            m_isDragging = false;
            m_isValidDrag = false;
            _isTouchSwapArea1 = false;
            _isSupplementMovesAreas = false;
            OnDrag(baseEventData);

            MainCharacter cat = ObjectExtension.FindObjectOfTypeInCache<MainCharacter>(this);
            // The character plays its aiming animation only when the press is not on a control
            // area.
            if (cat != null && !_isSupplementMovesAreas && !_isTouchSwapArea1 && !_isTouchSwapArea2)
            {
                cat.PlayShooterAnim(false);
            }
        }

        public void OnPointerUp(PointerEventData baseEventData)
        {
            _touchTime = DateTime.Now;
            Vector3 touchPos = Camera.main.ScreenToWorldPoint(baseEventData.position);

            Vector3 touchPosition3 = new Vector3(touchPos.x, touchPos.y);

            // The supplement-moves release is forwarded even when the touch was never armed.
            if (!m_isDragging && _boundsSupplementMovesCollider.OverlapPoint(touchPosition3))
            {
                m_shooterManager.m_supplementMoves.OnPointerUp();
            }

            // 这个是用来处理不合法拖拽后松开手指的情况
            if (!m_isTouchDown)
            {
                return;
            }
            // Reruns the pipeline with the release point, so the final position decides between a
            // shot and a tap.
            OnDrag(baseEventData);

            if (m_isValidDrag)
            {// 射击
                // The lock is checked again because game state may have changed since the press.
                if (!ShouldLockTurret())
                {
                    m_shooterManager.ShootWithFirstSlot();
                }
            }
            else
            {
                // Swaps and supplement clicks fire only for taps; a drag that ended outside a
                // valid aim does nothing.
                if ((_isTouchSwapArea1 || _isTouchSwapArea2) && !m_isDragging)
                {
                    m_shooterManager.SwapBubble();
                }
                else if (_isSupplementMovesAreas && !m_isDragging)
                {
                    m_shooterManager.m_supplementMoves.OnPointerClick();
                }
            }

            if (m_isValidDrag)
                m_isValidDrag = false;

            // Disarms the touch and tells listeners the drag has ended.
            m_isTouchDown = false;
            m_isDragging = false;

            GameEvent.OnTurretDragStateChange(this);
        }

        #endregion
        public override Bounds GetLocalBounds()
        {
            var worldBounds = GetWorldBounds();
            // Converts the sprite renderer's world bounds into the turret's local space.
            worldBounds.center = transform.InverseTransformPoint(worldBounds.center);
            worldBounds.size = transform.InverseTransformVector(worldBounds.size);
            return worldBounds;
        }

        public override Bounds GetWorldBounds()
        {
            return m_turrentSpriteRenderer.bounds;
        }

        private void AddCollision()
        {
            // Only the x scale is used, so the conversion assumes the turret is scaled uniformly.
            float scale = this.transform.localScale.x;
            Rect launchRect = m_gameLevel.m_playArea;
            // Extends the play area's bottom down to the game camera rect's bottom.
            launchRect.yMin = ObjectExtension.FindObjectOfTypeInCache<GamePlayUIManager>(this).m_gameCameraRect.yMin;
            // Moves the rect's corner into local space, and the division turns the world size into
            // local units.
            launchRect.position = transform.InverseTransformPoint(launchRect.position);
            launchRect.size = launchRect.size / scale;
            var boxCollider = base.GetComponent<BoxCollider2D>();
            // Reuses an existing BoxCollider2D or adds one, so repeated layout events resize a
            // single collider.
            boxCollider = boxCollider == null ? base.gameObject.AddComponent<BoxCollider2D>() : boxCollider;

            boxCollider.offset = launchRect.center;
            boxCollider.size = launchRect.size;
        }

        public override void PlayShootAnim()
        {
            if (m_shootAnim != null)
            {
                m_shootAnim.Play();
            }
        }

    }
}
