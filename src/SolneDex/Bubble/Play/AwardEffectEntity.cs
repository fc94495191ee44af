/*
 * Effect entity that plays its Animation's Main clip at the serialized _speed each time it is
 * spawned.
 */
using UnityEngine;
using DG.Tweening;

namespace SolneDex.Bubble.Play
{
    public class AwardEffectEntity : EntityBase
    {
        [SerializeField]
        private float _speed;

        [SerializeField]
        private Animation m_animation;

        public float splineLength { get; set; }

        public override void OnSpawn()
        {
            base.OnSpawn();
            m_animation["Main"].speed = _speed;
            m_animation.Play();
        }
    }
}
