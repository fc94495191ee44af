/*
 * Gives the range-trigger system the visible area that MapScroller writes into the map content,
 * measured from the content's min corner.
 */
using UnityEngine;
using SolneDex.RangeTrigger;

namespace SolneDex.Bubble.LevelSelect {
    public class MapTriggerManager : RangeTriggerManager {

        public MapScroller m_mapScroller;

        public override Bounds GetVisibleRange() {
            return m_mapScroller.m_mapContent.m_visibleBounds;
        }
    }

}
