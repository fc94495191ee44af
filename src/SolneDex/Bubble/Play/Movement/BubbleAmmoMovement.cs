/*
 * Drives a shot bubble from launch until it stops. Shoot resets per-shot state and starts the run.
 * FixedUpdate splits each physics step into two substeps that call the subclass's
 * UpdateBubbleMove. Once FinishShoot clears the running flag, OnShootFinish picks the final hex
 * cell and notifies the bubble entity. Each substep circle-casts ahead against walls and attached
 * bubbles, records the first hit, and may clamp the move to stop at the contact. The public flags
 * record the shot's outcome, and subclasses such as StandardBubbleAmmoMovement decide per substep
 * whether to stop, reflect or continue.
 */
using UnityEngine;
using SolneDex.Bubble.Play;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace SolneDex.Bubble.Play.Movement
{
	public abstract class BubbleAmmoMovement : MonoBehaviour
	{
		private Transform		m_targetTransform;

		// Output
		public bool				m_isRunning { get; protected set; }
		public BubbleEntity		m_bubbleEntity { get; protected set; }
		public WallEntity		m_hitWall { get; protected set; }
		public BubbleEntity		m_hitBubble { get; protected set; }
		public List<BubbleEntity> m_hitBubbleList { get; protected set; }
		public bool				m_isHitGround { get; protected set; }
		public bool				m_isHitTopWithSpecialBubble { get; protected set; }
		public bool				m_isInInvalidPosition { get; protected set; }
		public bool				m_isInOffscreenPosition { get; protected set; }
		public bool				m_isCancel { get; protected set; }
		public Vector2			m_velocity { get; protected set; }
		internal HexPoint		m_curHexPoint;
		internal HexPoint		m_lastHexPoint;
		internal HexPoint		m_perfectPoint;
		protected Vector2		m_lastVelocity;
		protected float 		m_innerRadius;
		protected float 		m_outerRadius;
		protected float 		m_radius;

		/// <summary>
		/// Holds up to six cast hits. The NonAlloc casts drop any hits beyond that.
		/// </summary>
		protected RaycastHit2D[]	m_tmpHitBuffer = new RaycastHit2D[6];
		protected RaycastHit2D		m_hitRay = new RaycastHit2D();
		protected GameLevel			m_gameLevel;
		protected GameMode			m_gameMode;
		protected GamePlayUIManager m_guiManager;
		protected int				m_collisionCount;
		protected Vector2			m_direction;
		protected float				m_initialMagnitude;
		protected LayerMask			m_mask;
		protected GridSpaceVisibilityManager m_gridSpaceUIVisibilityManager;

		protected virtual void Awake()
		{
			// Requires a BubbleGraphic on this object. Movement is applied to the entity's root
			// transform, not to this object.
			m_bubbleEntity = GetComponent<BubbleGraphic>().m_bubbleEntity;
			m_targetTransform = m_bubbleEntity.GetRootTransform();
			m_mask = new LayerMask();
			// Casts only hit the wall layer and the attached-bubble layers.
			m_mask.value = (1 << BubbleLayer.WallLayerIndex) | BubbleLayer.GetAttachedLayerMask();

			m_gameLevel = CachedMonoBehavior<GameLevel>.Instance;
			m_gridSpaceUIVisibilityManager = CachedMonoBehavior<GridSpaceVisibilityManager>.Instance;

			m_hitBubbleList = new List<BubbleEntity>();
		}

		protected virtual void ResetData()
		{
			m_isCancel = false;
			m_isInInvalidPosition = false;
			m_isInOffscreenPosition = false;
			m_isHitGround = false;
			m_isHitTopWithSpecialBubble = false;
			m_hitWall = null;
			m_hitBubble = null;
			m_collisionCount = 0;
		}

		public virtual void Shoot(Vector2 dir, float magnitude)
		{
			// A second Shoot during a run is rejected with an error, and the current shot is left
			// unchanged.
			if (m_isRunning) {
				Debug.LogError("movement is running");
				return;
			}
			
			m_gameMode = this.FindObjectOfTypeInCache<GameMode>();
			m_guiManager = this.FindObjectOfTypeInCache<GamePlayUIManager>();

			// ResetData leaves m_hitBubbleList alone. OnStartUpdate clears it at the start of
			// every substep.
			ResetData ();

			m_isRunning = true;
			m_velocity = dir * magnitude;
			m_initialMagnitude = magnitude;
			m_direction = dir.normalized;

			OnStartShoot();
		}

		protected virtual bool CanAttachedToBubble(BubbleEntity otherBubble)
		{
			return true;
		}

		protected virtual void OnStartShoot()
		{
			m_curHexPoint = m_gameLevel.WorldPositionToCubic(m_targetTransform.position);
			m_lastHexPoint = m_curHexPoint;
			m_radius = this.FindObjectOfTypeInCache<GameLevel>().m_bubbleCellRadius;
			// The cast radius is just under half the cell radius. For example, a cell radius of 1
			// gives 0.499.
			m_innerRadius = m_radius * 0.5f - 0.001f;
		}

		protected virtual void OnShootFinish()
		{
			// OnBubbleFoundValidPosition sets this flag and ignores its argument. When it is set,
			// the final cell is the previous distinct cell; otherwise it is the current one.
			if (m_isInOffscreenPosition) {
				m_perfectPoint = m_lastHexPoint;
			} else {
				m_perfectPoint = m_curHexPoint;
			}
			m_bubbleEntity.OnShootFinish();
		}

		public virtual void FinishShoot()
		{
			if (!m_isRunning) {
				Debug.LogError("error");
				return;
			}
			m_isRunning = false;
		}

		public virtual void CancelShoot()
		{
			if (!m_isRunning) {
				Debug.LogError("");
				return;
			}
			// Cancelling finishes and notifies at once rather than in FixedUpdate. The final cell
			// follows the same rule as a normal finish.
			m_isCancel = true;
			FinishShoot();
			OnShootFinish();
		}

		protected bool IsHitGround()
		{
			// A bubble moving upward is never flagged as hitting the ground, even below the frame.
			// Only a falling or horizontal bubble can be.
			float dot = Vector2.Dot(m_velocity, Vector2.up);
			if (dot > 0.0f) {
				return false;
			}
			if (m_targetTransform.position.y < m_guiManager.m_gameFrame.yMin) {
				OnHitGround();
				return true;
			}
			return false;
		}

		protected virtual void UpdateCurrentHexPoint()
		{
			Vector3 worldPos = m_targetTransform.position;
			HexPoint hexPos = m_gameLevel.WorldPositionToCubic(worldPos);
			// The last hex point changes only when the cell changes, so it holds the previous
			// distinct cell rather than the previous substep's cell.
			if (hexPos != m_curHexPoint) {
				m_lastHexPoint = m_curHexPoint;
				m_curHexPoint = hexPos;
			}
		}

		protected void OnHitGround()
		{
			m_isHitGround = true;
		}

		protected virtual void OnBubbleInInvalidPosition()
		{
			m_isInInvalidPosition = true;
		}

		internal virtual void OnBubbleFoundValidPosition(HexPoint hexPoint)
		{
			m_isInOffscreenPosition = true;
		}

		protected virtual void UpdateBubbleMove(float dt)
		{
		}

		protected virtual void OnStartUpdate()
		{
			m_hitWall = null;
			m_hitBubble = null;
			m_collisionCount = 0;
			m_hitBubbleList.Clear();
		}

		protected virtual bool ShouldClampMoveOnCollision()
		{
			return true;
		}

		protected virtual void MoveAndUpdateCollision(float dt)
		{
			Vector3 curPos = m_targetTransform.position;
			m_direction = m_velocity.normalized;
			Vector2 moveDelta = m_velocity * dt;

			float moveDistance = moveDelta.magnitude;
			// The cast reaches the cell radius plus this substep's travel. For example, radius
			// 0.5, speed 20 and dt 0.01 give 0.7.
			m_outerRadius = m_radius + moveDistance;
			m_collisionCount = Physics2D.CircleCastNonAlloc(curPos, m_innerRadius, m_direction, m_tmpHitBuffer, m_outerRadius, m_mask.value);
			UpdateCollisionTarget();

			float hitDis = 0.0f;
			if ((m_hitWall != null || m_hitBubble != null) && ShouldClampMoveOnCollision()) {
				// The move is shortened to the distance to the hit point minus the radius. For
				// example, a hit 0.8 away with radius 0.5 allows 0.3. A hit closer than one radius
				// gives a negative distance, which moves the bubble backward.
				hitDis = Vector2.Distance(curPos, m_hitRay.point);
				float dis = hitDis - m_radius;
				moveDelta = moveDelta.normalized * dis;
			}
			m_targetTransform.localPosition += new Vector3(moveDelta.x, moveDelta.y);
		}

		protected virtual void UpdateCollisionTarget()
		{
			// Layers other than wall and attached bubbles are skipped. The first wall or bubble
			// hit ends the scan, so each call adds at most one entry to m_hitBubbleList.
			for (int i = 0; i < m_collisionCount; ++i) {
				RaycastHit2D raycast = m_tmpHitBuffer[i];
				int layer = raycast.collider.gameObject.layer;

				if (BubbleLayer.IsAttachedLayer(layer)) {

					if (m_hitBubble == null && m_hitWall == null) {
						m_hitBubble = raycast.collider.gameObject.GetComponentInParent<BubbleGraphic>().m_bubbleEntity;
						m_hitRay = raycast;

						m_hitBubbleList.Add(m_hitBubble);
					}
					else {
						BubbleEntity bubbleEntity = raycast.collider.gameObject.GetComponentInParent<BubbleGraphic>().m_bubbleEntity;
						m_hitBubbleList.Add(bubbleEntity);
					}
				}
				else if (layer == BubbleLayer.WallLayerIndex) {
					if (m_hitWall == null && m_hitBubble == null) {
						m_hitWall = raycast.collider.gameObject.GetComponent<WallEntity>();
						m_hitRay = raycast;
					}
				}
				else {
					continue;
				}
				break;
			}
		}

		protected virtual bool DoWallReflection()
		{
			// A missing or non-bouncing wall returns false. StandardBubbleAmmoMovement then
			// finishes the shot on a wall hit.
			if (m_hitWall == null || !m_hitWall.m_canBounce)
				return false;

			SolneDex.Bubble.Audio.AudioManager.Instance.PlaySound(m_hitWall.bounceSoundType, null);

			Vector3 curPos = m_targetTransform.position;
			// Recasts with the full radius to find the same collider again and get its contact
			// normal. If that collider is not among the hits, no reflection happens.
			int count = Physics2D.CircleCastNonAlloc(curPos, m_radius, m_direction, m_tmpHitBuffer, m_outerRadius, m_mask.value);
			int raycastIndex = -1;
			Collider2D hitCollider = m_hitRay.collider;
			for(int i = 0; i < count; ++i) {
				RaycastHit2D raycast = m_tmpHitBuffer[i];
				if (raycast.collider == hitCollider) {
					raycastIndex = i;
					break;
				}
			}
			if (raycastIndex != -1) {
				RaycastHit2D hitResult = m_tmpHitBuffer[raycastIndex];
				curPos = hitResult.centroid;
				// Reflection keeps the speed and flips the component along the normal. For
				// example, (1,1)/√2 against a wall with normal (-1,0) becomes (-1,1)/√2.
				m_direction = Vector3.Reflect(m_direction, hitResult.normal);
				m_velocity = m_direction * m_velocity.magnitude;
				return true;
			}

			return false;
		}

		protected bool IsSpecialBubbleHitTopFloor()
		{
			// Regular bubbles and levels with a bouncing roof never trigger this. Other types stop
			// once their cell's Y exceeds the top visible row.
			if (m_bubbleEntity.m_bubbleType == BubbleType.Type.RegularBubble) {
				return false;
			}

			if (m_gameLevel.m_roofCanBounce) {
				return false;
			}
			
			if (m_curHexPoint.Y > m_gridSpaceUIVisibilityManager.m_curTopVisibleHeight) {
				OnSpecialBubbleTopRow();
				return true;
			}

			return false;
		}

		protected void OnSpecialBubbleTopRow()
		{
			m_isHitTopWithSpecialBubble = true;
		}

		private void FixedUpdate()
		{
			if (!m_isRunning) {
				return;
			}
			// Each physics step is split into two equal substeps. For example, fixedDeltaTime 0.02
			// gives two of 0.01. The loop stops early when a substep finishes the shot.
			int count = 2;
			float fDt = Time.fixedDeltaTime / count;

			while (count-- > 0 && m_isRunning) {
				OnStartUpdate();
				UpdateBubbleMove(fDt);
			}

			// When a substep finished the run, OnShootFinish runs in this same FixedUpdate. Later
			// frames return at the first check.
			if (!m_isRunning) {
				OnShootFinish();
			}
		}
	}
}
