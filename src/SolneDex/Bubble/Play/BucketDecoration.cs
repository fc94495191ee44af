/*
 * Once setup finishes, sets the object's local y to half the sprite's original height times its
 * local y scale, keeping x and z; a height of 4 at scale 0.5 gives y 1.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play {
    public class BucketDecoration : BaseGameService {
        private SpriteRenderer _spriteRender;

        public override void OnFinishSetup() {
            base.OnFinishSetup();
            _spriteRender = GetComponent<SpriteRenderer>();
            UpdateDecoration();
        }

        public void UpdateDecoration() {
            var spriteSize = GameUtil.GetSpriteOriginalSize(_spriteRender.sprite);
            var pos = transform.localPosition;
            pos.y = spriteSize.y / 2 * transform.localScale.y;
            transform.localPosition = pos;
        }
    }
}
