/*
 * Fades a sprite in and out with DOTween as an entity placed over the camera. Init moves it to the
 * camera's x and y at depth _z and hides the renderer. PlayAnim runs fade-in, hold and fade-out,
 * while PlayShowAnim only fades in and PlayHideAnim only fades out. When the full or hide sequence
 * finishes, OnAnimComplete turns the background dim off through GameEvent and despawns the entity.
 * Every duration is multiplied by the scale argument.
 */
using DG.Tweening;
using UnityEngine;

namespace SolneDex.Bubble
{
    public class AlphaPlane : EntityBase
    {
        [SerializeField]
        private SpriteRenderer m_spriteRender = null;

        /// <summary>
        /// Alpha on a 0–255 scale, divided by 255 for DOFade, so 128 gives about 0.5.
        /// </summary>
        [SerializeField]
        private float _maxAlpha = 128f;

        // In second
        [SerializeField]
        private float _fadeInDuration = 1.0f;

        // In second
        [SerializeField]
        private float _fadeOutDuration = 1.0f;

        // In second
        [SerializeField]
        private float _stayDuration = 1.0f;

        // Position z of AlphaPlane
        [SerializeField]
        private float _z = -4f;

        public void PlayAnim(float scale = 1f)
        {
            m_spriteRender.enabled = true;
            // Kills tweens targeting the renderer so an earlier fade cannot fight the new one;
            // alpha then restarts from 0.
            m_spriteRender.DOKill();

            Color color = m_spriteRender.color;
            color.a = 0;
            m_spriteRender.color = color;

            Tweener fadeInTween = m_spriteRender.DOFade(_maxAlpha / 255.0f, _fadeInDuration * scale);
            Tweener fadeOutTween = m_spriteRender.DOFade(0f, _fadeOutDuration * scale);

            Sequence seq = DOTween.Sequence();
            // Join puts the fade-in at time 0, followed by the hold and then the fade-out; with
            // scale 2 that is 2 s in, 2 s held and 2 s out. SetTarget lets a later DOKill on the
            // renderer stop the whole sequence.
            seq.Join(fadeInTween).AppendInterval(_stayDuration * scale).Append(fadeOutTween).OnComplete(OnAnimComplete).SetTarget(m_spriteRender);
        }

        public void PlayShowAnim(float scale = 1f)
        {
            m_spriteRender.enabled = true;
            m_spriteRender.DOKill();

            Color color = m_spriteRender.color;
            color.a = 0;
            m_spriteRender.color = color;

            Tweener fadeInTween = m_spriteRender.DOFade(_maxAlpha / 255.0f, _fadeInDuration * scale);

            Sequence seq = DOTween.Sequence();
            // There is no completion callback, so the sprite stays at the maximum alpha until
            // PlayHideAnim runs.
            seq.Join(fadeInTween);
        }

        public void PlayHideAnim(float scale = 1f)
        {
            // Running tweens are not killed and alpha is not reset, so the fade starts from the
            // current alpha.
            Tweener fadeOutTween = m_spriteRender.DOFade(0f, _fadeOutDuration * scale);

            Sequence seq = DOTween.Sequence();
            seq.Join(fadeOutTween).OnComplete(OnAnimComplete);
        }

        private void OnAnimComplete()
        {
            GameEvent.GameBackgroundDim(false);
            this.Despawn();
        }

        public void Init(Camera camera)
        {
            float screenHeight = camera.orthographicSize * 2;
            float screenWidth = screenHeight * camera.aspect;

            Vector3 cameraPos = camera.transform.position;
            // Only the camera's x and y are copied; depth is always _z.
            transform.position = new Vector3(cameraPos.x, cameraPos.y, _z);

            m_spriteRender.enabled = false;
        }
    }
}
