/*
 * A balloon that stays frozen after spawning until ReleaseBalloon is called. ReleaseBalloon turns
 * its body into a dynamic one and enables the component, so FixedUpdate pushes it with a constant
 * force on every physics step. Once it rises above m_despawnHeight it despawns itself. SetColor
 * loads the matching sprite from Resources, and OnDespawn clears it.
 */
namespace SolneDex.Bubble
{
	using UnityEngine;

	public class BalloonEntity : EntityBase
	{
		public enum Color : int
		{
			Blue,
			Yellow,
			Green,
		}

		[SerializeField]
		private SpriteRenderer _spriteRender;
		
		[SerializeField]
		private Rigidbody2D _rigidBody2d;

		[SerializeField] private Vector2 _constantForce;

		[HideInInspector]
		public float m_despawnHeight = 10;

		public Rigidbody2D m_rigidBody2d
		{
			get
			{
				return _rigidBody2d;
			}
		}
	
		protected override void Awake()
		{
			base.Awake();
		}

		public override void OnSpawn()
		{
			base.OnSpawn();
			// A kinematic body ignores forces, and disabling the component stops FixedUpdate, so
			// the balloon holds still until ReleaseBalloon reverses both.
			_rigidBody2d.isKinematic = true;
			enabled = false;
		}

		public override void OnDespawn()
		{
			base.OnDespawn();
			_spriteRender.sprite = null;
		}

		//释放气球
		public void ReleaseBalloon()
		{
			_rigidBody2d.isKinematic = false;
			enabled = true;
		}

		private static string ColorToSpriteName(Color c)
		{
			switch (c)
			{
				case Color.Blue:
					return "BalloonBlue";
				case Color.Green:
					return "BalloonGreen";
				case Color.Yellow:
					return "BalloonYellow";
			}
			return null;
		}

		private static Sprite GetSpriteByColor(Color c)
		{
			string spriteName = ColorToSpriteName(c);
			var sprite = Resources.Load<Sprite>("Sprites/" + spriteName);
			return sprite;
		}

		public void SetColor(Color c)
		{
			Sprite sprite = GetSpriteByColor(c);
			_spriteRender.sprite = sprite;
		}

		private void FixedUpdate()
		{
			// The force is relative, so it acts in the body's local frame and turns with its
			// rotation.
			_rigidBody2d.AddRelativeForce(_constantForce);
			// This compares world-space y, so the threshold does not depend on the parent
			// transform.
			if (transform.position.y > m_despawnHeight)
			{
				this.Despawn();
			}
		}
	}
}
