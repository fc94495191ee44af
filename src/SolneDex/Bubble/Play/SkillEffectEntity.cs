/*
 * Base for animator-driven skill effects that stay paused after spawning until PlayAnimation
 * enables the animator, then despawn themselves once the layer-0 state has run past its end.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public abstract class SkillEffectEntity : EntityBase
    {
        [SerializeField] protected Animator _animator = null;

        public override void OnSpawn()
        {
            base.OnSpawn();

            // Disabled on spawn so the effect does not start before PlayAnimation.
            _animator.enabled = false;
        }
        public void PlayAnimation()
        {
            _animator.enabled = true;
        }

        public void Update()
        {
            var progress = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

            // A normalizedTime above 1 means the current state has played through once.
            if (progress > 1)
            {
                this.Despawn();
            }
        }
    }
}
