/*
 * Base type for a booster bar: input lock, tutorial dismissal and highlighting of one item.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public abstract class UIBaseBoosterBar : MonoBehaviour
    {
        /// <summary>
        /// Write-only; true disables input on the bar.
        /// </summary>
        public abstract bool m_lock { set; }

        public abstract bool HideTutorial();

        public abstract UIBaseBooster HighlightItem(GameItem.Type type, bool highlight);
    }
}
