/*
 * Turns the level into a wheel that spins around a pivot cell taken from the level definition. The
 * pivot is handed to GameLevel before level data loads. At game start, scrolling is disabled, the
 * target is set up and the spin is reset. Bubble impacts add angular velocity, and FixedUpdate
 * damps it and rotates the shared rigidbody, raising m_onLevelRotationEvent on each step in which
 * it moves.
 */
using UnityEngine;

using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play {
	public class WheelGameMode : GameMode {
		private Rigidbody2D m_rotaterRigidBody;

		public float angularVelocity;

		public float angularDamping = 2f;

		public event System.Action m_onLevelRotationEvent;

		#region Interface
		public override GameModeType m_modeType {
			get {
				return GameModeType.WHEEL;
			}				
		}


		#endregion

		#region Util
		private HexPoint GetPivotPoint() {
			return GameUtil.OffsetPointToHexPoint(CachedMonoBehavior<PlaySceneSettings>.Instance.levelDefinition.pivotPoint.x,
				CachedMonoBehavior<PlaySceneSettings>.Instance.levelDefinition.pivotPoint.y);
		}
		#endregion

		#region Event handling
		protected override void OnBeforeLoadLevelData (OnBeforeLoadLevelDataEvent e)
		{
			base.OnBeforeLoadLevelData (e);

			HexPoint pivotPoint = GetPivotPoint ();

			GameLevel gameLevel = m_playScene.m_gameLevel;
			gameLevel.SetWheelPivot (pivotPoint);
		}
			
		protected override void OnGameStart(OnGameStartEvent e) {
			base.OnGameStart (e);

			HexPoint pivotPoint = GetPivotPoint ();
			GameLevel gameLevel = m_playScene.m_gameLevel;
			GridSpaceDef pivotSpaceDef = gameLevel.m_levelData.GetItem(pivotPoint);

			CachedMonoBehavior<PlaySceneSettings>.Instance.IsLevelCanScroll = false;

			m_rotaterRigidBody = m_playScene.m_gameEnv.m_rotationRigidBody;

			m_gameTarget.SetupTarget();
			angularVelocity = 0;
			m_rotaterRigidBody.rotation = 0f;
		}
			
		protected override void Start ()
		{
			base.Start ();

			m_playScene.m_gameLevel.m_roofCanBounce = true;
		}

		#endregion

		protected override void CreateGameTarget() {
			base.CreateGameTarget();

			Transform gameTargetTr = m_playScene.m_gameEnv.m_targetObjectTr;
			// Replaces whatever target the base created with a SaveGhostGameTarget on the target
			// object.
			this.m_gameTarget = gameTargetTr.gameObject.AddComponent<SaveGhostGameTarget> ();
		}

		protected override void OnApplyForceToLevel (BubbleEntity bubble, Vector2 velocity)
		{
			base.OnApplyForceToLevel (bubble, velocity);

			Vector2 pivotPosition = m_gameEnv.m_rotationObjectTr.position;
			Vector2 bubblePosition = bubble.GetRootTransform ().position;
			Vector2 dir = (bubblePosition - pivotPosition).normalized;

			// The z of the cross product gives the spin direction and strength: a bubble to the
			// right of the pivot (dir 1,0) hit upward at (0,5) gives 5, which adds 50.
			angularVelocity += Vector3.Cross (dir, velocity).z * 10f;
		}


		protected override void FixedUpdate ()
		{
			base.FixedUpdate ();

			if (m_gameState.m_state != GameState.State.Running) {
				return;
			}

			// At a magnitude of 0.1 or less the wheel is left still and no rotation event fires.
			if (Mathf.Abs (angularVelocity) <= 0.1f) {
				return;
			}
			// Damping factor per step: with fixedDeltaTime 0.02 and damping 2 it is 1/1.04, about
			// 0.96.
			angularVelocity *= (1.0f / (1.0f + Time.fixedDeltaTime * angularDamping));

			m_rotaterRigidBody.MoveRotation (m_rotaterRigidBody.rotation  + Time.fixedDeltaTime * angularVelocity);

			if (m_onLevelRotationEvent != null) {
				m_onLevelRotationEvent ();
			}
		}
	}
}
