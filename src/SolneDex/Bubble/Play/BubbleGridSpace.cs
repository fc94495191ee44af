/*
 * Extension that finds the bubble entity occupying a grid space. Pattern-group spaces use their
 * group head's UI and other spaces use their own. Null is returned for a null space or a
 * non-pattern space without UI.
 */
using UnityEngine;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play.Logic;
using DG.Tweening;

namespace SolneDex.Bubble.Play {
	public static class BubbleGridSpaceExtension {
		public static BubbleEntity GetBubbleEntity ( this GridSpaceDef space ) {
			if ( space == null ) {
				return null;
			}
			if ( space.m_groupType == BubbleGroupType.Group_Pattern ) {
				if ( space.m_groupPatternType == BubbleGroupPatternType.T7 ) {
				}
				return space.m_groupHead.m_gridSpaceUI.m_bubbleEntity;
			} else {
				if ( space.m_gridSpaceUI == null ) {
					return null;
				}
				return space.m_gridSpaceUI.m_bubbleEntity;
			}
		}
	}
}
