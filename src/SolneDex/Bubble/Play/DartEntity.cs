/*
 * A pooled dart that homes in on a bubble graphic. Init picks one of two sprites at random and
 * drops old listeners, SetTarget stores a reference to the target, and Fire lets Update move the
 * dart toward the target each frame while turning it to face the target. When it arrives, or when
 * the target reference is no longer valid, it stops and raises m_onTargetReachEvent with itself.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace SolneDex.Bubble.Play
{
    public class DartEntity : RecyclableGameObject
    {
        public Sprite m_spriteDart1;
        public Sprite m_spriteDart2;

        public SpriteRenderer m_spriteRenderer;
        public RecyclableGameObjectRef m_targeObjectRef;

        public event Action<DartEntity> m_onTargetReachEvent;
        public bool m_isFired { get; private set; }

        public void Init()
        {
            m_isFired = false;
            RandomColor();
            m_onTargetReachEvent = null;
        }

        void RandomColor()
        {
            // The integer Random.Range excludes its upper bound, so this picks 0 or 1.
            m_spriteRenderer.sprite = UnityEngine.Random.Range(0, 2) == 0 ? m_spriteDart1 : m_spriteDart2;
        }

        public void SetTarget(BubbleGraphic bubbleGraphic)
        {
            m_targeObjectRef = bubbleGraphic.GetRef();
        }

        public void AimToTarget()
        {
            Vector3 targetPos = m_targeObjectRef.m_refObject.m_cachedTr.position;
            Vector3 currentPos = m_cachedTr.position;
            // The dart's own z is used so the direction and the distance are measured in the x-y
            // plane only.
            targetPos.z = currentPos.z;

            Vector2 dir = (targetPos - currentPos).normalized;

            // Vector2.Angle returns an unsigned angle from 0 to 180 degrees; for targets to the
            // right it is mirrored, because a positive z rotation turns counterclockwise. Example:
            // dir (1, 0) gives 90, changed to 270, which turns the dart's up axis to point right.
            float angle = Vector2.Angle(dir, Vector2.up);

            if (dir.x > 0)
            {
                angle = 360 - angle;
            }
            
            m_cachedTr.eulerAngles = new Vector3(0, 0, angle);

        }

        public void Fire()
        {
            m_isFired = true;
        }

        private void DoAnim()
        {
            // If the reference no longer points to a valid object, the dart stops and raises the
            // same event as on arrival, so listeners handle both cases in one place.
            if (!m_targeObjectRef.IsValid())
            {
                m_isFired = false;
                if (m_onTargetReachEvent != null)
                {
                    m_onTargetReachEvent(this);
                }
                return;
            }

            Vector3 targetPos = m_targeObjectRef.m_refObject.m_cachedTr.position;
            Vector3 currentPos = m_cachedTr.position;
            targetPos.z = currentPos.z;

            AimToTarget();

            // The step is 0.1 units each Update call and is not scaled by frame time.
            Vector3 nextPos = Vector3.MoveTowards(currentPos, targetPos, 0.1f);

            // Within 0.1 units counts as arrival; the dart then snaps exactly onto the target.
            bool isArriveTarget = Vector3.Distance(nextPos, targetPos) < 0.1f;

            if (isArriveTarget)
            {
                nextPos = targetPos;
            }

            m_cachedTr.position = nextPos;

            if (isArriveTarget)
            {
                m_isFired = false;
                if (m_onTargetReachEvent != null)
                {
                    m_onTargetReachEvent(this);
                }
            }
        }

        void Update()
        {
            if (!m_isFired)
            {
                return;
            }

            DoAnim();
        }
    }
}
