/*
 * Flying gadget that tweens from an entry point to its assigned spawn point and idles there with
 * occasional random overlay animations. When hit, it awards 100 points and raises m_onCollision
 * for its manager. A nested FSM keyed by the State names drives the Spine tracks and toggles
 * physics: Rigidbody2D simulation is off while Entering and on in Idle, so collisions only arrive
 * once the gadget has settled. Every state change goes through GotoState, which keeps currentState
 * in step with the FSM, and OnCollisionEnter2D reads currentState to ignore hits outside Idle.
 * Leaving ends with the gadget in the GadgetManager's pool in the Sleep state.
 */
using Dest.Math;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class DragonFlyEntity : GadgetEntity
	{
		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		private string collisionAnimation;

		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		private string flyAnimation;

		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		private string idleAnimation;

		[SerializeField]
		private SkeletonAnimation skeletonAnimation;

		[SerializeField]
		private float flySpeed = 5f;

		private Tweener m_moveToTween;

		[SerializeField]
		private Rigidbody2D _rigidBody;

		private BubbleScoreManager m_scoreManager;

		private State currentState;

		public override event System.Action<GadgetEntity> m_onCollision;

		private FSM m_fsm;

		protected void Awake()
		{
			// All four states are registered once per component lifetime, so InitGadget can
			// trigger them again on every reuse from the pool.
			m_fsm = new FSM(this);
			m_fsm.AddState(State.Idle.ToString());
			m_fsm.AddState(State.Entering.ToString());
			m_fsm.AddState(State.Exiting.ToString());
			m_fsm.AddState(State.Sleep.ToString());
		}

		public override void InitGadget()
		{
			base.InitGadget();
			// Drops handlers left from a previous use. GadgetManager.SpawnGadget subscribes right
			// after calling InitGadget, so this must run before that.
			m_onCollision = null;
			m_scoreManager = this.FindObjectOfTypeInCache<BubbleScoreManager>();
			skeletonAnimation.state.ClearTracks();
			GotoState(State.Entering);
		}

		private void GotoState(State newState)
		{
			currentState = newState;
			m_fsm.TriggerState(newState.ToString());
		}

		private void ShowScore()
		{
			m_scoreManager.AddScore(100);
		}

		private void OnCollisionEnter2D(Collision2D col)
		{
			if (currentState == State.Idle)
			{
				skeletonAnimation.state.SetAnimation(1, collisionAnimation, false);
				ShowScore();
				if (this.m_onCollision != null)
				{
					this.m_onCollision(this);
				}
			}
		}

		private void OnCollisionStay2D(Collision2D col)
		{
			if (col.collider.gameObject.layer != BubbleLayer.HangLayerIndex)
			{
				return;
			}
			// Only nudges a body that is nearly stopped, since sqrMagnitude below 4 means a speed
			// below 2. The impulse is (r, 1) times 5 with r random in [-1, 1]: r = 0.4 gives (2,
			// 5), pushing it up and a little sideways.
			if (col.rigidbody.velocity.sqrMagnitude < 4f)
			{
				col.rigidbody.AddForce(new Vector2(Random.Range(-1f, 1f), 1f) * 5f, ForceMode2D.Impulse);
			}
		}

		// //  exit speed && position to final target
		public override void GadgetExit(Vector2 exitLocalPosition, float speed = -1f)
		{
			// Kill(true) completes any running move tween before killing it, so its OnComplete
			// runs first. A speed of exactly 0 sends the gadget straight to Sleep and back to the
			// pool. Any other value, including the default -1, flies it out to exitLocalPosition
			// at flySpeed.
			if (m_moveToTween != null)
			{
				m_moveToTween.Kill(true);
			}
			if (speed == 0f)
			{
				GotoState(State.Sleep);
				this.FindObjectOfTypeInCache<GadgetManager>().m_pool.Put(this);
				return;
			}
			// SetSpeedBased makes flySpeed a rate in units per second rather than a duration, so a
			// longer exit path takes longer.
			m_moveToTween = base.transform.DOLocalMove(exitLocalPosition, flySpeed).SetSpeedBased().OnComplete(delegate
			{
				m_moveToTween = null;
				GotoState(State.Sleep);
				this.FindObjectOfTypeInCache<GadgetManager>().m_pool.Put(this);
			});
			GotoState(State.Exiting);
		}

		private void playAnimMoveTo(Vector3 from)
		{
			base.transform.localPosition = from;
			m_moveToTween = base.transform.DOLocalMove(m_spawnLocalPosition, flySpeed).SetSpeedBased().OnComplete(delegate
			{
				m_moveToTween = null;
				GotoState(State.Idle);
			});
		}

		public override void GadgetEnter(Vector2 fromLocalPosition, Vector3 spawnLocalPoint)
		{
			m_spawnLocalPosition = spawnLocalPoint;
			playAnimMoveTo(fromLocalPosition);
		}

		private void Update()
		{
			m_fsm.Update();
		}

		public enum State
		{
			Idle,
			Entering,
			Exiting,
			Sleep
		}

		private class FSM : FiniteStateMachine
		{
			private DragonFlyEntity entity;

			private SkeletonAnimation skeletonAnimation;

			private float nextBlinkTime;

			private float lastBlinkTime;

			public FSM(DragonFlyEntity entity)
				: base("DragonFlyEntity")
			{
				this.entity = entity;
				this.skeletonAnimation = entity.skeletonAnimation;
			}

			private void Entering_OnEnter()
			{
				entity._rigidBody.simulated = false;
				skeletonAnimation.state.SetAnimation(0, entity.flyAnimation, true);
				skeletonAnimation.state.ClearTrack(1);
			}

			private void Entering_OnExit()
			{
			}

			private void Entering_OnUpdate()
			{
			}

			private void Idle_OnEnter()
			{
				entity._rigidBody.simulated = true;
				lastBlinkTime = 0f;
				nextBlinkTime = 0f;
			}

			private void Idle_OnUpdate()
			{
				if (skeletonAnimation.state.GetCurrent(1) == null)
				{
					// Both timers are zeroed in Idle_OnEnter, so the first check passes at once.
					// After that, a roll above 0.1 plays idleAnimation once on track 1, and the
					// next wait is a random value times 5 seconds, counted only while track 1 is
					// empty.
					if (lastBlinkTime >= nextBlinkTime)
					{
						if ((Rand.Instance.NextFloat() > 0.1f))
						{
							skeletonAnimation.state.SetAnimation(1, entity.idleAnimation, false);
						}

						lastBlinkTime = 0f;
						nextBlinkTime = Rand.Instance.NextFloat() * 5f;
					}
					else
					{
						lastBlinkTime += Time.deltaTime;
					}
				}
			}

			private void Idle_OnExit()
			{
				skeletonAnimation.state.ClearTrack(1);
			}

			private void Exiting_OnUpdate()
			{
				// Keeps track 0 flying if its entry has ended or been cleared during the exit.
				if (skeletonAnimation.state.GetCurrent(0) == null)
				{
					skeletonAnimation.state.SetAnimation(0, entity.flyAnimation, true);
				}
			}
		}
	}
}
