/*
 * A floating score label. After the base OnSpawn puts the text at its origin with full alpha,
 * OnAnimOver raises the text by yDelta, fades it to targetAlpha and shrinks it to half scale over
 * duration, after delay, then despawns the entity.
 */
using UnityEngine;
using DG.Tweening;

namespace SolneDex.Bubble.Play
{
    public class BubbleScoreEntity : BubbleScoreEntityBase
    {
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
            // The rise is relative to the text's current local y, which OnSpawn sets to zero.
            var tweenMv = textMesh.transform.DOLocalMoveY(textMesh.transform.localPosition.y + yDelta, duration);
            var tweenTransparent = DOVirtual.Float(1, targetAlpha, duration, (value) =>
            {
                var color = textMesh.color;
                textMesh.color = new Color(color.r, color.g, color.b, value);
            }).SetEase(Ease.OutSine);
            var tweenScale = textMesh.transform.DOScale(new Vector3(0.5f, 0.5f, 1), duration);
            DG.Tweening.Sequence seq = DOTween.Sequence();

            seq.Append(tweenMv)
                .Join(tweenTransparent)
                .Join(tweenScale)
                .OnComplete(() =>
                {
                    this.Despawn();
                }).SetDelay(delay);
        }

        public override void OnDespawn()
        {
            // Kills tweens that target the text transform so a reused label starts from the
            // position and scale OnSpawn sets.
            textMesh.transform.DOKill();
            base.OnDespawn();
        }
        private void Update()
        {
            // Keeps the label unrotated in world space whatever its parent's rotation.
            transform.rotation = Quaternion.identity;
        }

    }
}
