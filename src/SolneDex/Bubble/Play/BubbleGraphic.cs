/*
 * Base visual object for a pooled bubble. It holds renderers, an animator, a collider object and
 * optional Spine and particle entities, and reads type and color through its attached
 * BubbleEntity. A flag tracks its life: Awake starts it destroyed, and Init makes it live with the
 * collider off. DestroyBubble resets components, runs the subclass hook, then fires and clears the
 * one-shot destroy callback. Subclasses extend the reset steps and override the paint, color and
 * layout hooks.
 */
using UnityEngine;
using SolneDex.Bubble.Play.Movement;
using System;

namespace SolneDex.Bubble.Play {
	/// <summary>
	/// 主要负责图形
	/// </summary>
	public class BubbleGraphic : RecyclableGameObject {
		public GameObject m_colliderGameObject;
		public SpriteRenderer m_spriteRenderer_2;
		public SpriteRenderer m_spriteRenderer_1;
		public ParticleEntity m_particleEntity;
		public Animator m_animator;
		public SpineEntity m_spineEntity;

		[NonSerialized]
		public Rigidbody2D m_rigidbody2D;

		[NonSerialized]
		public BubbleAmmoMovement m_movement;

		public BubbleEntity m_bubbleEntity { get; private set; }

		/// <summary>
		/// These read through m_bubbleEntity, so they throw NullReferenceException while no entity
		/// is attached.
		/// </summary>
		public BubbleType.Type m_bubbleType { get { return m_bubbleEntity.m_bubbleType; } }
		public BubbleColor.Color m_bubbleColor { get { return m_bubbleEntity.m_bubbleColor; } }
		public BubbleTypeColor m_typeColor { get { return m_bubbleEntity.m_typeColor; } }

		public Transform m_rootObjectTr { get; private set; }

		public bool m_isDestroyed { get; protected set; }

		/// <summary>
		/// DestroyBubble invokes this once and then sets it to null, so handlers must be added
		/// again for each life.
		/// </summary>
		public Action<BubbleGraphic> m_onDestroyEvent;

		protected override void Awake () {
			base.Awake ();
			// Starting in the destroyed state lets the first Init pass its check without an error.
			m_isDestroyed = true;
			// The first child is taken as the root that content such as Spine entities is parented
			// to.
			m_rootObjectTr = m_cachedTr.GetChild (0);

			ResetComponent ();
		}

		public void Init () {
			m_cachedTr.localScale = Vector3.one;
			if (!m_isDestroyed) {
				Debug.LogError ("Bubble not in destroy state");
			}
			m_isDestroyed = false;

			EnableCollider (false);

			OnInit ();
		}

		protected virtual void OnInit () {
		}

		public void AttachEntity ( BubbleEntity bubble ) {
			m_bubbleEntity = bubble;
		}

		public bool DetachEntity () {
			m_bubbleEntity = null;
			return true;
		}

		/// <summary>
		/// Hashes by Unity instance ID, which is distinct for each live object.
		/// </summary>
		public override int GetHashCode () {
			return GetInstanceID ();
		}

		public void EnableCollider ( bool enable ) {
			if ( m_colliderGameObject != null ) {
				m_colliderGameObject.SetActive ( enable );
			}
		}

		protected virtual void ResetComponent () {
			OnResetRigidbody ();
			OnResetMovement ();
			OnResetColliderGameObject ();
		}

		public void DestroyBubble () {
			// A second destroy only logs an error, so reset and the destroy event never run twice
			// for one life.
			if (m_isDestroyed ) {
				Debug.LogError("Bubble has been destroyed");
				return;
			}
			m_isDestroyed = true;
			ResetComponent();
			OnBubbleDestroy();
			if (m_onDestroyEvent != null ) {
				m_onDestroyEvent ( this );
				m_onDestroyEvent = null;
			}
		}

		protected virtual void OnBubbleDestroy () { }
		protected virtual void OnResetRigidbody() {
			if (m_rigidbody2D != null) {
				Destroy(m_rigidbody2D);
				m_rigidbody2D = null;
			}
		}

		protected virtual void OnResetMovement() {
			if (m_movement != null) {
				Destroy(m_movement);
				m_movement = null;
			}
		}

		protected virtual void OnResetColliderGameObject() {
			if (m_colliderGameObject != null) {
				m_colliderGameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 会导致颜色变化
		/// 确保新的颜色图形资源已加载
		/// </summary>
		public virtual void OnChangeColor ( BubbleColor.Color newColor, bool withAnim ) {
		}

		/// <summary>
		/// 重绘图形
		/// 在此之前 Entity 已经准备好数据(color typeColor)
		/// </summary>
		public virtual void OnPaint () {
		}
		/// <summary>
		/// 变化排列
		/// </summary>
		public virtual void OnLayout () {
		}
	}
}
