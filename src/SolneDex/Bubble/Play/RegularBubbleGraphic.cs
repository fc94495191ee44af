/*
 * Regular bubble graphic whose reset also clears and hides both sprite renderers and despawns any
 * particle entity. These steps run on top of the base rigidbody, movement and collider reset.
 * Because the base Awake and DestroyBubble both call ResetComponent, this extended reset runs in
 * both places.
 */
using SolneDex.Bubble.Play.Movement;
using UnityEngine;
using SolneDex.Bubble.GameUI;

namespace SolneDex.Bubble.Play
{
	public class RegularBubbleGraph : BubbleGraphic
	{
		protected override void ResetComponent () {
			base.ResetComponent ();
			OnResetSpriteRenderer_1();
			OnResetSpriteRenderer_2();
			OnResetParticleEntity();
		}

		protected virtual void OnResetSpriteRenderer_1() {
			if (m_spriteRenderer_1 != null) {
				m_spriteRenderer_1.sprite = null;
				m_spriteRenderer_1.enabled = false;
			}
		}

		protected virtual void OnResetSpriteRenderer_2() {
			if (m_spriteRenderer_2 != null) {
				m_spriteRenderer_2.sprite = null;
				m_spriteRenderer_2.enabled = false;
			}
		}

		protected virtual void OnResetParticleEntity() {
			if (m_particleEntity != null) {
				m_particleEntity.Despawn();
				m_particleEntity = null;
			}
		}
	}
}
