using UnityEngine;

namespace SolneDex.Bubble.LevelSelect
{
    /// <summary>
    /// A page of a PageScrollRect.
    /// </summary>
    public class PageViewItem : MonoBehaviour
    {
        // its place among the pages, set by the PageScrollRect
        public int m_pageIndex { get; internal set; }
    }
}
