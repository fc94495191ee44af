/*
 * Drives a Spine-animated dragon actor through idle, fly and hide states. A controller registers
 * itself through Init; FlyToBubble, accepted only while idle, starts a coroutine that flies the
 * dragon to a target bubble's grid position and calls the controller's OnReachTargetBubble on
 * arrival. Hide flies it off the side of the camera view it is on and then despawns it, while
 * Recycle despawns at once. OnSpawn resets the state to Idle and clears the target, so a pooled
 * instance starts fresh.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Spine.Unity;
using Dest.Math;

namespace SolneDex.Bubble.Play
{
    public class DragonActorEntity : ActorEntity
    {
        /// <summary>
        /// Fly returns to Idle on arrival; Hide is left only when OnSpawn resets the state.
        /// </summary>
        private enum State
        {
            Fly, Idle, Hide
        }

        [SerializeField, SpineAnimation("", "skeletonAnimation")] private string idleAnimationName;
        [SerializeField, SpineAnimation("", "skeletonAnimation")] private string flyAnimationName;

        [field: SerializeField] public BubbleEntity m_targetBubble { get; private set; }
        [field: SerializeField] public DragonController m_dragonController { get; private set; }

        private GamePlayScene playScene;
        private GameLevel m_gameLevel;
        private State m_curState;

        /// <summary>
        /// Movement speed in world units per second, used by both coroutines through
        /// Vector2.MoveTowards.
        /// </summary>
        [SerializeField] private float _flySpeed = 0;

        public void Init(DragonController controller)
        {
            m_dragonController = controller;
            m_targetBubble = null;
        }

        public override void OnSpawn()
        {
            playScene = GamePlayScene.Instance;
            m_gameLevel = GameLevel.Instance;

            skeletonAnimation.state.SetAnimation(0, idleAnimationName, true);
            m_curState = State.Idle;
            m_targetBubble = null;
        }

        IEnumerator FlyBehaviorCoroutine()
        {
            skeletonAnimation.state.SetAnimation(0, flyAnimationName, true);

            // Flips the horizontal scale sign to face the target; Mathf.Sign treats zero as
            // positive, so a target straight above or below keeps a positive scale.
            Vector3 normal = (m_targetBubble.m_bubbleGraphic.m_cachedTr.position - transform.position).normalized;
            var scaleX = Mathf.Abs(transform.localScale.x);
            scaleX = Mathf.Sign(normal.x) * scaleX;
            transform.localScale = new Vector3(scaleX, transform.localScale.y, 1);

            while (true)
            {
                // The target position is recomputed every frame from the bubble's hex point, so
                // the dragon follows the bubble if the grid moves during the flight.
                Vector2 pos = m_gameLevel.CubicToWorldPosition(m_targetBubble.m_gridSpace.m_hexPoint);
                var curPos = (Vector2)transform.position;
                float distance = Vector2.Distance(pos, curPos);
                // Within 0.01 units the dragon snaps to the target; the snap assigns a Vector2, so
                // z becomes 0, while in flight it is held at -1.
                if (distance <= 0.01f)
                {
                    transform.position = pos;
                    m_curState = State.Idle;
                    //callback
                    m_dragonController.OnReachTargetBubble();
                    skeletonAnimation.state.SetAnimation(0, idleAnimationName, true);
                    yield break;
                }
                else
                {
                    // MoveTowards never overshoots, so with speed 4 and a 0.02 s frame the dragon
                    // advances at most 0.08 units per frame.
                    Vector2 newPos = Vector2.MoveTowards(curPos, pos, Time.deltaTime * _flySpeed);
                    transform.position = new Vector3(newPos.x, newPos.y, -1);
                }
                yield return null;
            }
        }
        Vector3 GetHideTargetPosition()
        {
            var curPos = transform.position;
            // Half the orthographic view width plus one unit, e.g. size 5 and aspect 0.5 give 3.5;
            // the target x is this value with the sign of the dragon's current side, in world
            // space around x = 0.
            float cameraWidth = playScene.mainCamera.orthographicSize * playScene.mainCamera.aspect + 1;
            // The target y comes from Rand.Instance.NextFloat with bounds one and five units above
            // the current y.
            float yPos = Rand.Instance.NextFloat(curPos.y + 1, curPos.y + 5);
            Vector3 pos;
            if (curPos.x < 0)
            {
                pos = new Vector3(-cameraWidth, yPos);
            }
            else
            {
                pos = new Vector3(cameraWidth, yPos);
            }
            return pos;
        }

        IEnumerator _HideBehavior()
        {
            var targetPosition = GetHideTargetPosition();
            skeletonAnimation.state.SetAnimation(0, flyAnimationName, true);

            Vector3 normal = (targetPosition - transform.position).normalized;
            var scaleX = Mathf.Abs(transform.localScale.x);
            scaleX = Mathf.Sign(normal.x) * scaleX;
            transform.localScale = new Vector3(scaleX, transform.localScale.y, 1);

            while (true)
            {
                Vector2 pos = targetPosition;
                var curPos = (Vector2)transform.position;
                float distance = Vector2.Distance(pos, curPos);
                if (distance <= 0.01f)
                {
                    transform.position = pos;
                    skeletonAnimation.state.SetAnimation(0, idleAnimationName, true);
                    // The dragon despawns itself on arrival; its state stays Hide until the next
                    // OnSpawn.
                    this.Despawn();
                    yield break;
                }
                else
                {
                    Vector2 newPos = Vector2.MoveTowards(curPos, pos, Time.deltaTime * _flySpeed);
                    transform.position = new Vector3(newPos.x, newPos.y, -1);
                }
                yield return null;
            }
        }
        internal void Hide()
        {
            // A second Hide call while already hiding only logs and returns, so the hide coroutine
            // is never started twice.
            if (m_curState == State.Hide)
            {
                Debug.LogError("error");
                return;
            }
            m_targetBubble = null;
            m_curState = State.Hide;
            StartCoroutine(_HideBehavior());
        }

        internal void Recycle()
        {
            // Clears the target and despawns at once, without the fly-off used by Hide.
            m_targetBubble = null;
            this.Despawn();
        }

        internal void FlyToBubble(BubbleEntity target)
        {
            // Only an idle dragon accepts a new target, so calls during a flight or while hiding
            // log an error and are ignored.
            if (m_curState != State.Idle)
            {
                Debug.LogError("error");
                return;
            }

            Audio.AudioManager.Instance.PlaySound(Audio.SfxSoundType.Sfx_Dragon_Fly);

            m_targetBubble = target;
            m_curState = State.Fly;

            StartCoroutine(FlyBehaviorCoroutine());
        }
    }
}
