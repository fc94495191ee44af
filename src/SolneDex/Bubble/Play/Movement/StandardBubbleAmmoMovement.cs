using UnityEngine;
using System.Collections.Generic;

namespace SolneDex.Bubble.Play.Movement
{
	/// <summary>
	/// Shot movement for standard ammo: destroys pass-through bubbles on contact, reflects off
	/// walls, and ends the shot on landing, blocking or reaching the ground.
	/// </summary>
	public class StandardBubbleAmmoMovement : BubbleAmmoMovement
	{
		int m_wallReflectCount;

		protected override void OnStartShoot()
		{
			base.OnStartShoot();
			// A fire bubble starts at 0, so its first wall reflection ends the shot. Other bubbles
			// use -1, which never reaches 0 because the counter only decrements above 0, so their
			// reflections are unlimited.
			if (m_bubbleEntity.m_bubbleType == BubbleType.Type.FireBubble) {
				m_wallReflectCount = 0;
			}
			else {
				m_wallReflectCount = -1;
			}
		}

		/// <summary>
		/// Returns true when it has ended the shot at or below the visible top row. The shot lands
		/// in the last hex if the current hex is occupied, or is invalid if the last hex is
		/// occupied. Wheel mode never takes this path.
		/// </summary>
		protected bool UpdateRegularBubbleOnInvisibleAttach()
		{
			if (m_gameMode.m_modeType == GameModeType.WHEEL) {
				return false;
			}

			int visibleTopIndex = m_gridSpaceUIVisibilityManager.m_curTopVisibleHeight;
			if (m_curHexPoint.Y < visibleTopIndex) {
				return false;
			}
			
			GridSpaceDef lastSpace = m_gameLevel.m_levelData.GetItem(m_lastHexPoint);
			if (lastSpace != null) {
				OnBubbleInInvalidPosition();
				return true;
			}
			
			GridSpaceDef curSpace = m_gameLevel.m_levelData.GetItem(m_curHexPoint);
			if (curSpace != null) {
				OnBubbleFoundValidPosition(m_lastHexPoint);
				return true;
			}
			return false;
		}

		protected override bool ShouldClampMoveOnCollision()
		{
			if (m_hitWall != null) {
				return true;
			}

			if (m_bubbleEntity.m_bubbleType == BubbleType.Type.FireBubble) {
				// for fire bubble, if we hit any normal color bubble,
				// we should not cross the bubble
				for (int i = 0; i < m_hitBubbleList.Count; ++i) {
					if (!BubbleUtility.CanBubbleBlockFireBubble(m_hitBubbleList[i].m_bubbleType)) {
						return true;
					}
				}
			} else {
				// for normal color bubble, if we hit any bubble except empty bubble,
				// we should not cross the bubble
				for (int i = 0; i < m_hitBubbleList.Count; ++i) {
					if (m_hitBubbleList[i].m_bubbleType != BubbleType.Type.EmptyBubble) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Only a fire bubble can return false: it does so when a hit bubble fails
		/// CanBubbleBlockFireBubble. Other bubbles only destroy empty bubbles and always return
		/// true.
		/// </summary>
		private bool DestroyHitBubble()
		{
			if (m_hitBubble == null) {
				return true;
			}

			// Check whether we hit only the frozen or burning bubbles or not
			bool isHitAllFrozenBurning = true;

			// Destroy hit bubble
			List<BubbleEntity> list = ListPool<BubbleEntity>.Get();
			for (int i = 0; i < m_hitBubbleList.Count; ++i) {
				BubbleEntity bubbleEntity = m_hitBubbleList[i];
				// We should block the ball if we hit rainbow while fire was flying,
				// regardless of the type, so return false for frozen/burn bubble.
				if (m_bubbleEntity.m_bubbleType == BubbleType.Type.FireBubble) {
					if (!BubbleUtility.CanBubbleBlockFireBubble(bubbleEntity.m_bubbleType)) {
						isHitAllFrozenBurning = false;
						continue;
					}
				} else if (bubbleEntity.m_bubbleType != BubbleType.Type.EmptyBubble) {
					continue;
				}
				
				if (!bubbleEntity.m_isAlive) {
					continue;
				}
				
				m_gameLevel.m_gameContext.BlockHang(0.1f);
				bubbleEntity.OnHitByPlayerBubble(m_bubbleEntity);
				if (bubbleEntity.m_isAlive) {
					this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowMatchAnimation(bubbleEntity, 0);
				}
				list.Add(bubbleEntity);
			}
			
			// Removal is deferred until after the loop so the indices used while iterating stay
			// valid.
			for (int i = 0; i < list.Count; ++i) {
				m_hitBubbleList.Remove(list[i]);
			}
			ListPool<BubbleEntity>.Release(list);

			// Reset m_hitBubble if previous hit bubble is already destroyed
			if (m_hitBubble != null && !m_hitBubble.m_isAlive) {
				if (m_hitBubbleList.Count > 0) {
					m_hitBubble = m_hitBubbleList[0];
				} else {
					m_hitBubble = null;
				}
			}

			return isHitAllFrozenBurning;
		}

		protected override void UpdateBubbleMove(float dt)
		{
			MoveAndUpdateCollision(dt);
			UpdateCurrentHexPoint();
			if (IsHitGround()) {
				FinishShoot();
				return;
			}

			// For fire bubble, we shouldn't destroy bubbles if it is going to be blocked
			if (m_bubbleEntity.m_bubbleType == BubbleType.Type.FireBubble) {
				// If DestroyHitBubble returns false, it was not able to destroy the bubble,
				// since it hit only the frozen or burning bubble
				if (!DestroyHitBubble()) {
					FinishShoot();
					return;
				}
			} else {
				DestroyHitBubble();
			}

			if (IsSpecialBubbleHitTopFloor()) {
				FinishShoot();
				return;
			}

			if (UpdateRegularBubbleOnInvisibleAttach()) {
				FinishShoot();
				return;
			}

			// A bubble hit is checked before any wall hit, so touching both ends the shot rather
			// than reflecting.
			if (m_hitWall == null && m_hitBubble == null) {
				return;
			}
			
			if (m_hitBubble != null) {
				FinishShoot();
				return;
			}

			if (DoWallReflection()) {
				if (m_wallReflectCount == 0) {
					FinishShoot();
					return;
				}

				if (m_wallReflectCount > 0) {
					--m_wallReflectCount;
				}
				return;
			}

			if (m_hitWall != null) {
				FinishShoot();
				return;
			}
		}
	}
}
