/*
 * A GadgetEntity that does not move in or out. On entry it jumps to its spawn point, enables its
 * animator and starts a looping highlight fade. On exit it stops the highlight tweens and puts
 * itself back into GadgetManager's pool. Its skin follows m_level: a tie at level 2, and at level
 * 3 or above a hat with the hat highlight sprite. While it is active it triggers the Smile
 * animation every 3 or 4 seconds. It also knocks slow bodies on the hang layer upward when they
 * touch it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

namespace SolneDex.Bubble.Play
{
    public class SnowMan : GadgetEntity
    {
        private Animator m_animator = null;
        private int m_animation_collision;
        private int m_animation_smile;

        public SpriteRenderer m_spriteRenderer_Hat;
        public SpriteRenderer m_spriteRenderer_Tie;
        public SpriteRenderer m_spriteRenderer_highlight;

        public Sprite m_spriteHighlight_WithHat;
        public Sprite m_spriteHighlight_Normal;

        protected void Awake()
        {
            m_animator = this.GetComponent<Animator>();
            
            // The trigger names are hashed once, so SetTrigger does not hash the strings on every
            // call.
            m_animation_collision = Animator.StringToHash("Collision");
            m_animation_smile = Animator.StringToHash("Smile");
        }

        public override void InitGadget()
        {
            base.InitGadget();

            m_animator.enabled = false;

            UpdateSkin();

            ScheduleNextSmile();
            
            m_animator.SetTrigger(m_animation_smile);
        }

        public override void GadgetExit(Vector2 exitLocalPosition, float speed = -1)
        {
            m_spriteRenderer_highlight.DOKill();
            this.FindObjectOfTypeInCache<GadgetManager>().m_pool.Put(this);

        }

        public override void GadgetEnter(Vector2 fromLocalPosition, Vector3 spawnLocalPoint)
        {
            // RescueEntityManager.DespawnRandom later reads m_spawnLocalPosition to return this
            // point to the free spawn list.
            m_spawnLocalPosition = spawnLocalPoint;
            transform.localPosition = spawnLocalPoint;
            m_animator.enabled = true;
            ShowHighLight();
        }

        public override void LevelUp()
        {
            base.LevelUp();

            // Once m_level is 3 or more, no further increment happens, so the skin stays at the
            // hat stage.
            if (m_level >= 3)
            {
                return;
            }
            m_level++;
            UpdateSkin();
        }

        public override event Action<GadgetEntity> m_onCollision;

        void OnCollisionEnter2D(Collision2D col)
        {

            m_animator.SetTrigger(m_animation_collision);

            if (m_onCollision != null)
            {
                m_onCollision(this);
            }
            TryPushObject(col);
        }

        /// <summary>
        /// OnCollisionStay2D runs on every physics step of contact, so a body resting on the
        /// snowman is pushed again whenever its speed drops.
        /// </summary>
        void OnCollisionStay2D(Collision2D col)
        {
            TryPushObject(col);
        }

        void TryPushObject(Collision2D col)
        {
            if (col.collider.gameObject.layer != BubbleLayer.HangLayerIndex)
            {
                return;
            }

            // A sqrMagnitude below 4 means a speed below 2. The impulse is 5 × (x in [-1, 1], 1),
            // so at most about 7.07 and always with an upward component.
            if (col.rigidbody.velocity.sqrMagnitude < 4)
            {                
                col.rigidbody.AddForce(new Vector2(UnityEngine.Random.Range(-1f, 1f), 1) * 5f, ForceMode2D.Impulse);

            }
        }

        void UpdateSkin()
        {
            m_spriteRenderer_Hat.enabled = (m_level >= 3);
            m_spriteRenderer_Tie.enabled = (m_level == 2);


            m_spriteRenderer_highlight.sprite = m_level >= 3 ? m_spriteHighlight_WithHat : m_spriteHighlight_Normal;

        }

        void ScheduleNextSmile()
        {
            // The int overload of Random.Range excludes its upper bound, so the delay is 3 or 4
            // seconds. Each coroutine schedules the next one.
            int delay = UnityEngine.Random.Range(3, 5);
            StartCoroutine(SmileCoroutine(delay));
        }

        IEnumerator SmileCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            m_animator.SetTrigger(m_animation_smile);
            ScheduleNextSmile();
        }



        void ShowHighLight()
        {
            // Killing the earlier tweens first keeps the loops from stacking when the snowman is
            // spawned again.
            m_spriteRenderer_highlight.DOKill();

            m_spriteRenderer_highlight.color = new Color(1, 1, 1, 0);

            var sq = DOTween.Sequence();
            var fadeOut = m_spriteRenderer_highlight.DOFade(0, 1f);
            var fadeIn = m_spriteRenderer_highlight.DOFade(1, 1f);
            // Starting from alpha 0, the sequence fades in over 1 second and then out over 1
            // second. SetLoops(-1, Yoyo) repeats it forever, and SetTarget lets DOKill on the
            // renderer stop it.
            sq.Append(fadeIn).Append(fadeOut);
            sq.SetLoops(-1, LoopType.Yoyo).SetTarget(m_spriteRenderer_highlight);


        }


    }
}
