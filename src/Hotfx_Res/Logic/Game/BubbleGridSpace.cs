using UnityEngine;
using com.dalrelia.common.datastruct.vector;
using SolneDex.Bubble.CommonDef;
using SolneDex.Bubble.GameDef;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play.Logic;
using SolneDex.Bubble.GameUI.UI;
using DG.Tweening;
using SolneDex.Bubble.Game.Level;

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
