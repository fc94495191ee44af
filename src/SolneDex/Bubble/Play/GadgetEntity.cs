/*
 * Base for pooled gadgets: InitGadget resets m_level to 1 on each reuse, LevelUp does nothing
 * unless overridden, and subclasses supply enter/exit movement and the collision event.
 */
using System;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public abstract class GadgetEntity : MonoBehaviour
	{
		public virtual void InitGadget()
		{
			m_level = 1;
		}

		public virtual void LevelUp()
		{
		}

		public abstract void GadgetExit(Vector2 exitLocalPosition, float speed = -1f);

		public abstract void GadgetEnter(Vector2 fromLocalPosition, Vector3 spawnLocalPoint);

		public abstract event Action<GadgetEntity> m_onCollision;

		public Vector3 m_spawnLocalPosition { get; protected set; }

		public int m_level { get; protected set; }
	}
}
