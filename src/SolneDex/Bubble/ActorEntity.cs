/*
 * Abstract entity base that gives subclasses a Spine skeleton animation assigned in the editor.
 */
using UnityEngine;
using Spine.Unity;

namespace SolneDex.Bubble
{
    public abstract class ActorEntity : EntityBase
    {
        [SerializeField]
        protected SkeletonAnimation skeletonAnimation;
    }
}
