/*
 * Gives an entity a public reference to a Spine SkeletonAnimation, with no other behavior.
 */
using Spine.Unity;

namespace SolneDex.Bubble
{
	public class SpineEntity : EntityBase
	{
		public SkeletonAnimation m_spineAnimation;
	}
}
