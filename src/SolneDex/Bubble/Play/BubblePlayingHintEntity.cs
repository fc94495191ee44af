/*
 * A pooled hint that OnSpawn resets to a small, opaque state at a fixed local position, and that
 * OnAnimOver floats upward while it fades and grows before it despawns itself. Update sets the
 * world rotation back to identity every frame, so the hint stays upright whatever its parent's
 * rotation. OnDespawn kills the tweens that target the transform before the object returns to the
 * pool.
 */
using UnityEngine;
using DG.Tweening;

namespace SolneDex.Bubble.Play
{
    public class BubblePlayingHintEntity : EntityBase
    {
        [SerializeField]
        private SpriteGroup rootGroup;

        [SerializeField]
        private float yDelta;

        [SerializeField]
        private float duration;

        [SerializeField]
        private float delay;

        [SerializeField]
        private float targetAlpha;

        public void OnAnimOver()
        {
            // yDelta is added to the current local y, so the rise is relative to where the hint is
            // when the animation starts.
            var tweenMv = transform.DOLocalMoveY(transform.localPosition.y + yDelta, duration);
            var tweenTransparent = DOVirtual.Float(1, targetAlpha, duration, (value) =>
            {
                rootGroup.SetAllAlpha(value);
                Debug.Log("tweenAlpha value is " + value);
            }).SetEase(Ease.OutSine);
            // Goes from the spawn scale of 0.2 to 0.3 while it fades.
            var tweenScale = transform.DOScale(new Vector3(0.3f, 0.3f, 1), duration);
            DG.Tweening.Sequence seq = DOTween.Sequence();

            // Move, fade and scale run together over duration, starting after delay; the hint
            // despawns when the sequence completes.
            seq.Append(tweenMv)
                .Join(tweenTransparent)
                .Join(tweenScale)
                .OnComplete(() =>
                {
                    this.Despawn();
                }).SetDelay(delay);
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            transform.localPosition = new Vector3(0f, 0f, -1f);
            // Alpha goes back to 1 because the previous use faded it to targetAlpha.
            rootGroup.SetAllAlpha(1);
            transform.localScale = new Vector3(0.2f, 0.2f, 1);
        }

        public override void OnDespawn()
        {
            // Kills the move and scale tweens on the transform so a reused instance starts from
            // the state OnSpawn sets.
            transform.DOKill();
            base.OnDespawn();
        }
        private void Update()
        {
            transform.rotation = Quaternion.identity;
        }

    }
}
