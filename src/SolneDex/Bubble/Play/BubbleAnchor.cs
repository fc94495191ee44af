/*
 * Pulls a target transform toward an anchor point using a soft spring-damper velocity constraint,
 * then adds force and drag and moves the transform. The anchor point is stored in the local space
 * of the scene's bubbles root and converted to world space each step, so Reset must run before
 * Tick to cache that root. Setting the target position, velocity or force wakes the anchor. Half a
 * second of near-zero speed puts it back to sleep.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class BubbleAnchor : MonoBehaviour
	{
		private Vector2 _targetPosition;
		private Transform m_cachedBubbleObjectTr;
		float m_sleepTime;

		public float maxForce;
		public float frequencyHz;
		public float dampingRatio;
		float m_gamma;
		float m_beta;

		Vector2 m_C;
		Vector2 m_impulse;

		Vector2 _velocity;
		Vector2 _force;

		bool m_isSleep = false;

		float m_invMass = 1.0f;

		Matrix2x2 m_massMat = new Matrix2x2();

		public Vector2 m_targetPosition { 		
			get {
				return _targetPosition;
			}
			set {
				_targetPosition = value;
				m_isSleep = false;
			}
		}

		public Vector2 m_velocity {
			get {
				return _velocity;
			}
			set {
				_velocity = value;
				m_isSleep = false;
			}
		}

		public Vector2 m_force {
			get { return _force; }
			set {
				_force = value;
				m_isSleep = false;
			}
		}

		public bool m_enableAnchor { get; set; }

		public Transform m_targetTr { get; set; }
		
		void Awake()
		{
			m_enableAnchor = true;
		}

		Vector2 CurTargetPosition()
		{
			return m_cachedBubbleObjectTr.TransformPoint(_targetPosition);
		}

		internal void Reset()
		{
			m_isSleep = true;
			_force = Vector2.zero;
			_velocity = Vector2.zero;
			m_cachedBubbleObjectTr = GamePlayScene.Instance.m_gameEnv.bubblesObjectTr;
		}

		public void InitVelocityConstraints(ref Vector2 position, ref Vector2 velocity, float dt)
		{
			Vector2 pos = position;
			Vector2 v = velocity;
			
			float mass = 1f / m_invMass;
			float omega = 2f * Mathf.PI * frequencyHz;
			float d = 2f * mass * dampingRatio * omega;
			float k = mass * omega * omega;

			// Soft constraint terms: gamma = 1 / (dt * (d + dt * k)) and beta = dt * k * gamma.
			// With a frequency of 0, gamma stays 0 and beta is 0, so the position error term
			// vanishes.
			m_gamma = dt * (d + dt * k);

			if (m_gamma != 0f) {
				m_gamma = 1f / m_gamma;
			}

			m_beta = dt * k * m_gamma;

			// The effective mass matrix is diagonal with invMass + gamma and is then inverted. For
			// example, invMass 1 and gamma 1 give 0.5 on the diagonal.
			m_massMat.ex.x = m_invMass + m_gamma;
			m_massMat.ex.y = 0.0f;
			m_massMat.ey.x = m_massMat.ex.y;
			m_massMat.ey.y = m_invMass + m_gamma;
			m_massMat = m_massMat.GetInverse();
			m_C = pos - CurTargetPosition();
			m_C *= m_beta;
			// Warm-starts the solve by applying the impulse accumulated in the previous tick.
			v += m_invMass * m_impulse;

			velocity = v;
		}

		public void SolveVelocityConstraints(ref Vector2 velocity, float dt)
		{
			Vector2 v = velocity;
			Vector2 vT = v;

			Vector2 impulse = m_massMat.Mul(-(vT + m_C + m_gamma * m_impulse));
			Vector2 oldImpulse = m_impulse;
			m_impulse = m_impulse + impulse;
			// The accumulated impulse is clamped to a magnitude of dt * maxForce. Only its change
			// from the old value is applied to the velocity.
			float maxImpulse = dt * maxForce;
			if (m_impulse.sqrMagnitude > maxImpulse * maxImpulse) {
				m_impulse *= maxImpulse / m_impulse.magnitude;
			}
			impulse = m_impulse - oldImpulse;

			v = v + m_invMass * impulse;

			velocity = v;
		}

		public void Tick(float dt)
		{
			if (m_isSleep || m_targetTr == null) {
				return;
			}

			if (m_enableAnchor) {
				Vector2 position = m_targetTr.position;
				InitVelocityConstraints(ref position, ref _velocity, dt);
				for (int i = 0; i < 1; ++i) {
					SolveVelocityConstraints(ref _velocity, dt);
				}
			}

			_velocity += dt * m_force;
			// drag
			_velocity *= (1.0f / (1.0f + dt * 0.1f));
			// A speed below 0.01 (squared 0.0001) accumulates sleep time. Any faster tick resets
			// the timer and moves the transform.
			if (_velocity.sqrMagnitude < 0.0001f) {
				m_sleepTime += dt;
			} else {
				m_sleepTime = 0.0f;
				Vector3 dPos = _velocity * dt;
				m_targetTr.position += dPos;
			}

			if (m_sleepTime >= 0.5f) {
				m_isSleep = true;
			}

			// Force lasts for one tick only, so callers must set it again before each step.
			_force = Vector2.zero;
		}

		void OnEnable()
		{
			m_isSleep = false;
		}
	}
}
