/*
 * Abstract turret state that other components read: touch position, touch angle, drag and touch
 * flags, and the shooting angle and direction. Subclasses write these values and supply bounds and
 * the shoot animation.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public abstract class BaseBubbleTurret : MonoBehaviour
    {
        public Vector2 m_touchPos { get; protected set; }
        public float m_touchAngle { get; protected set; }
        public bool m_isValidDrag { get; protected set; }
        public float m_shooterAngle { get; protected set; }
        public Vector2 m_shooterDir { get { return _shooterDir; } }
        /// <summary>
        /// The aim starts straight up until a subclass changes it.
        /// </summary>
        protected Vector2 _shooterDir = Vector2.up;
        public bool m_isDragging { get; protected set; }
        protected bool _isTouchSwapArea1 = false;
        protected bool _isTouchSwapArea2 = false;
        public abstract Bounds GetLocalBounds();
        public abstract Bounds GetWorldBounds();
        public abstract void PlayShootAnim();

        public bool m_isTouchDown { get; protected set; }
    }
}
