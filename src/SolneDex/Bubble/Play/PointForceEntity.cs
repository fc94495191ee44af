/*
 * A pooled effect that pushes bubbles on the attached and hang layers away from its position for a
 * set time. OnSpawn leaves it disabled so FixedUpdate does not run. ApplyForce enables it and
 * starts a timer; each physics step then gathers colliders in the radius and adds an
 * inverse-square push to each bubble anchor's force, and when the timer ends it despawns, raises
 * m_onForceFinish and clears the collider buffer.
 */
using System;
using UnityEngine;
using System.Collections;

namespace SolneDex.Bubble.Play
{
    public class PointForceEntity : RecyclableGameObject
    {
        [SerializeField]
        private float _radius;

        private Transform cachedTransform;
        private Collider2D[] _bufferCollider;
        private LayerMask m_mask;
        private int _maxBufferUsed;

        [SerializeField]
        private float _forceMagnitude;

        private bool _hasAngleClamp;
        private Vector2 _angleClampNormal;
        private float _angleClampDotMin;
        private float _angleClampDotMax;

        private Coroutine _timerCoroutine;

        public event Action m_onForceFinish;

        #region Unity Method
        protected override void Awake()
        {
            base.Awake();
            if (_bufferCollider == null)
            {
                // A fixed 60-slot buffer for the non-allocating overlap query, which fills at most
                // that many colliders per step.
                _bufferCollider = new Collider2D[60];
            }
            cachedTransform = transform;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            enabled = false;
            _hasAngleClamp = false;
            _maxBufferUsed = 0;
            m_mask = BubbleLayer.GetAttachedLayerMask() | 1 << BubbleLayer.HangLayerIndex;
        }

        #endregion

        public void SetRadius(float r)
        {
            this._radius = r;
        }

        /// <summary>
        /// Limits the push to bubbles whose direction from the center has a dot product with normal
        /// within [min, max], and that dot also scales the force. With min 0 and max 1, bubbles
        /// behind the normal are skipped and one at 60 degrees gets half strength.
        /// </summary>
        public void SetAngleClamp(Vector2 normal, float min, float max)
        {
            _angleClampNormal = normal;
            _angleClampDotMin = min;
            _angleClampDotMax = max;
            _hasAngleClamp = true;
        }

        /// <summary>
        /// Apply force to nearby colliders. This should be called when the bubble hits them.
        /// </summary>
        public void ApplyForce(float fm, float time)
        {
            _forceMagnitude = fm;
            enabled = true;
            // A second call while running restarts the duration instead of adding a second timer.
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
            }
            _timerCoroutine = StartCoroutine(_Timer(time));
        }

        private IEnumerator _Timer(float delay)
        {
            yield return new WaitForSeconds(delay);
            _timerCoroutine = null;
            this.Despawn();
            if (m_onForceFinish != null)
            {
                m_onForceFinish();
            }

            // Clears only the slots ever written, tracked by _maxBufferUsed, so no stale collider
            // references stay in the buffer.
            Array.Clear(_bufferCollider, 0, _maxBufferUsed);
            yield break;
        }

        /// <summary>
        /// 碰撞位置应用外力，以明确要计算的碰撞格子，不触发逻辑
        /// </summary>
        /// <param name="colliders"></param>
        /// <param name="count"></param>
        private void ApplyForceToCollider(Collider2D[] colliders, int count)
        {
            var center = (Vector2)cachedTransform.position;
            for (int i = 0; i < count; i++)
            {
                var collider2d = colliders[i];
                // Apply force
                if (BubbleLayer.IsAttachedLayer(collider2d.gameObject.layer) ||
                    collider2d.gameObject.layer == BubbleLayer.HangLayerIndex)
                {
                    var graphic = collider2d.GetComponentInParent<BubbleGraphic>();
                    if (graphic == null) continue;
                    // Bubbles without grid space UI have no anchor to push and are skipped.
                    if (graphic.m_bubbleEntity.m_gridSpaceUI == null) continue;
                    Vector2 curPos = graphic.m_cachedTr.position;
                    var dir = (curPos - center).normalized;
                    float ratio = 1f;

                    if (_hasAngleClamp)
                    {
                        ratio = Vector2.Dot(dir, _angleClampNormal);
                        if (ratio < _angleClampDotMin || ratio > _angleClampDotMax)
                        {
                            continue;
                        }
                    }

                    var distance = Vector2.Distance(curPos, center);
                    var distanceSqr = distance * distance;
                    //防止division by zero
                    distanceSqr = Mathf.Clamp(distanceSqr, 1f, float.MaxValue);
                    Vector2 force = dir * _forceMagnitude / distanceSqr * ratio;
                    // The force accumulates into the anchor on each physics step while enabled;
                    // this class does not reset it.
                    graphic.m_bubbleEntity.m_gridSpaceUI.m_bubbleAnchor.m_force += force;
                }
            }
        }

        private void FixedUpdate()
        {
            int hitCount = Physics2D.OverlapCircleNonAlloc((Vector2)cachedTransform.position,
                _radius, _bufferCollider, m_mask);
            if (hitCount != 0)
            {
                _maxBufferUsed = Mathf.Max(_maxBufferUsed, hitCount);
                ApplyForceToCollider(_bufferCollider, hitCount);
            }
        }
    }
}
