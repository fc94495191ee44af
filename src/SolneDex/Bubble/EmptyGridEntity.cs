/*
 * Represents an empty grid cell as a Rigidbody2D-backed entity whose physics simulation can be
 * switched on and off and whose sprite is scaled to fit a given cell radius.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class EmptyGridEntity : EntityBase
    {
        [field: SerializeField] public Rigidbody2D body { get; protected set; }
        [SerializeField] private SpriteRenderer spriteRender = null;

        protected override void Awake()
        {
            base.Awake();

            body = GetComponent<Rigidbody2D>();
        }

        public bool EnablePhysics
        {
            get { return body.simulated; }
            set { body.simulated = value; }
        }

        internal void UpdateRadius(float gridRadius)
        {
            // Uses the smaller of the two axis scales so the sprite fits inside a square of the
            // cell diameter, e.g. radius 0.5 with sprite bounds 2 by 1 gives scales 0.5 and 1, so
            // 0.5; the z scale is kept.
            Bounds bound = spriteRender.sprite.bounds;
            float diameter = gridRadius * 2;
            float scaleX = diameter / bound.size.x;
            float scaleY = diameter / bound.size.y;
            var scale = Mathf.Min(scaleX, scaleY);
            transform.localScale = new Vector3(scale, scale, transform.localScale.z);
        }
    }
}
