/*
 * Rescue gadget that plays a drop animation while tweening to its spawn point, plays a touch-floor
 * animation on arrival, then sits idle with occasional random idle animations on an overlay track.
 * Finishing the touch-floor animation counts it as collected: OnAnimationComplete moves it to
 * SitdownIdle and reports to the game target. States change only through GotoState, which drives a
 * nested FSM named after the State values. Exiting involves no movement: it hides the skeleton and
 * returns the gadget to the RescueEntityManager's pool at once.
 */
using Dest.Math;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class KittenFlyEntity : GadgetEntity
	{
		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		public string m_startDropAnimationName;

		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		public string m_touchFloorAnimationName;

		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		public string m_sitdownIdleAnimationName;

		[SerializeField]
		[SpineAnimation(dataField: "skeletonAnimation")]
		public string m_sitdownRandidleAnimationName;

		[SerializeField]
		private SkeletonAnimation skeletonAnimation;

		[SerializeField]
		private float flySpeed = 5f;

		private Tweener m_moveToTween;

		private State currentState;

		public override event System.Action<GadgetEntity> m_onCollision;

		private FSM m_fsm;

		protected void Awake()
		{
			m_fsm = new FSM(this);
			m_fsm.AddState(State.Droping.ToString());
			m_fsm.AddState(State.FallOffGround.ToString());
			m_fsm.AddState(State.SitdownIdle.ToString());
		}

		public override void InitGadget()
		{
			base.InitGadget();
			m_onCollision = null;
			skeletonAnimation.state.ClearTracks();
			// A reused gadget starts in the sitting idle with empty Spine tracks until GadgetEnter
			// starts the drop.
			GotoState(State.SitdownIdle);
		}

		private void GotoState(State newState)
		{
			currentState = newState;
			m_fsm.TriggerState(newState.ToString());
		}

		// //  exit speed && position to final target
		public override void GadgetExit(Vector2 exitLocalPosition, float speed = -1f)
		{
			if (m_moveToTween != null)
			{
				// The kitten leaves at once without moving. Kill(true) completes any running drop
				// tween before it is killed.
				m_moveToTween.Kill(true);
			}
			skeletonAnimation.enabled = false;
			this.FindObjectOfTypeInCache<RescueEntityManager>().m_pool.Put(this);
		}

		private void playAnimMoveTo(Vector3 from)
		{
            // Both ends keep the spawn point's z, so the tween only moves x and y. SetSpeedBased
            // turns flySpeed into units per second.
            Vector3 fromLocalPos = new Vector3(from.x, from.y, m_spawnLocalPosition.z);
            base.transform.localPosition = fromLocalPos;
            Vector3 toLocalPos = new Vector3(m_spawnLocalPosition.x, m_spawnLocalPosition.y, m_spawnLocalPosition.z);

            m_moveToTween = base.transform.DOLocalMove(toLocalPos, flySpeed).SetSpeedBased().OnComplete(delegate
			{
				m_moveToTween = null;
                GotoState(State.FallOffGround);
            });
		}

        public override void GadgetEnter(Vector2 fromLocalPosition, Vector3 spawnLocalPoint)
		{
			m_spawnLocalPosition = spawnLocalPoint;
			gameObject.SetActive(true);
			skeletonAnimation.enabled = true;
			// Droping is triggered before the tween starts, so the drop animation plays from the
			// first frame of the move.
			GotoState(State.Droping);
            playAnimMoveTo(fromLocalPosition);
        }

		private void Update()
		{
			m_fsm.Update();
		}

        void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // Reached through the Complete handler added in FallOffGround_OnEnter; the name check
            // ignores any other animation that completes here. DecreaseTargetIsOnGoing is called
            // before OnCollectTarget.
            string animName = state.GetCurrent(trackIndex).Animation.Name;
			if(animName == m_touchFloorAnimationName)
			{
				GotoState(State.SitdownIdle);
				this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.DecreaseTargetIsOnGoing();
				this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.OnCollectTarget();
			}
        }

        public enum State
		{
			Droping,
			FallOffGround,
			SitdownIdle
		}

		private class FSM : FiniteStateMachine
		{
			private KittenFlyEntity entity;

			private SkeletonAnimation skeletonAnimation;

			private float nextBlinkTime;

			private float lastBlinkTime;

			public FSM(KittenFlyEntity entity)
				: base("KittenFlyEntity")
			{
				this.entity = entity;
				this.skeletonAnimation = entity.skeletonAnimation;
			}

			private void Droping_OnEnter()
			{
				skeletonAnimation.state.SetAnimation(0, entity.m_startDropAnimationName, false);
			}

			private void Droping_OnExit()
			{
			}
            private void  FallOffGround_OnEnter()
			{
                // The touch-floor animation plays once on track 0, and its Complete event is the
                // only way out of this state.
                skeletonAnimation.state.SetAnimation(0, entity.m_touchFloorAnimationName, false).Complete += entity.OnAnimationComplete;
            }

            private void FallOffGround_OnExit()
			{
			}

            private void SitdownIdle_OnEnter()
			{
				lastBlinkTime = 0f;
                nextBlinkTime = 0f;
                // The looping sit idle on track 0 replaces the touch-floor animation. Because both
                // timers are zero, the first random idle check runs on the next update.
                skeletonAnimation.state.SetAnimation(0, entity.m_sitdownIdleAnimationName, true);
                skeletonAnimation.state.ClearTrack(1);
            }

            private void SitdownIdle_OnUpdate()
			{
                if (skeletonAnimation.state.GetCurrent(1) == null)
                {
                    // When the overlay track is free and the wait has passed, a roll above 0.1
                    // plays the random idle once on track 1. Either way, the next wait is a random
                    // value times 5 seconds, counted only while track 1 is empty.
                    if (lastBlinkTime >= nextBlinkTime)
                    {
                        if ((Rand.Instance.NextFloat() > 0.1f))
                        {
                            skeletonAnimation.state.SetAnimation(1, entity.m_sitdownRandidleAnimationName, false);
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

            private void SitdownIdle_OnExit()
			{
                // Stops an overlay idle so it cannot keep playing over the next state's animation.
                skeletonAnimation.state.ClearTrack(1);
            }
		}
	}
}
