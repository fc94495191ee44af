/*
 * Draws the aim line as a row of pooled dots along the indicator's key points, spaced by the
 * indicator's gap. StartDraw and StopDraw switch drawing on and off. OnRefresh stores the latest
 * indicator and rebuilds only while drawing is on. Each rebuild despawns the previous dots first,
 * and SetColor repaints the current dots in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Draws the aim line as pooled dots, one every indicator.gap along the path, in the loaded bubble's colour.
    /// Sits beside the ShooterIndicator.
    /// </summary>
    public class ShooterDotIndicatorDrawer : MonoBehaviour, IShooterIndicatorDrawer
    {
        [SerializeField]
        ShooterDot m_dotPrefab;

        readonly List<ShooterDot> m_dots = new List<ShooterDot>();
        ShooterIndicator m_indicator;
        Color m_color = Color.white;
        /// <summary>
        /// While this is false, OnRefresh only stores the indicator, and StartDraw draws from it
        /// later.
        /// </summary>
        bool m_isDrawing;

        public void StartDraw()
        {
            m_isDrawing = true;
            Redraw();
        }

        public void StopDraw()
        {
            m_isDrawing = false;
            ClearDots();
        }

        public void OnRefresh(ShooterIndicator indicator)
        {
            m_indicator = indicator;
            if (m_isDrawing)
            {
                Redraw();
            }
        }

        public void SetColor(Color color)
        {
            m_color = color;
            foreach (ShooterDot dot in m_dots)
            {
                Paint(dot);
            }
        }

        void Redraw()
        {
            ClearDots();
            // A gap of 0 or less would never advance nextDot, so it is refused here.
            if (m_indicator == null || m_dotPrefab == null || m_indicator.gap <= 0f)
            {
                return;
            }
            List<Vector2> points = m_indicator.keyPoint;
            float pathDistance = 0f;
            // The first dot falls one gap from the start of the path, not at the start.
            float nextDot = m_indicator.gap;
            for (int i = 1; i < points.Count; i++)
            {
                Vector2 from = points[i - 1];
                Vector2 to = points[i];
                float length = Vector2.Distance(from, to);
                // With gap 0.5 and segments of length 1.2 then 0.6, dots go at 0.5 and 1.0 on the
                // first segment and at 1.5 (t = 0.5) on the second; 2.0 lies past the end at 1.8.
                // A zero-length segment never enters this loop, because nextDot always exceeds
                // pathDistance here.
                while (nextDot <= pathDistance + length)
                {
                    Vector2 p = Vector2.Lerp(from, to, (nextDot - pathDistance) / length);
                    ShooterDot dot = m_dotPrefab.SpawnEntity();
                    dot.m_cachedTr.SetParent(transform, false);
                    // Only x and y come from the path; z keeps the value the dot got from being
                    // parented.
                    dot.m_cachedTr.position = new Vector3(p.x, p.y, dot.m_cachedTr.position.z);
                    // The distance along the whole polyline, not along the current segment.
                    dot.distance = nextDot;
                    Paint(dot);
                    m_dots.Add(dot);
                    nextDot += m_indicator.gap;
                }
                pathDistance += length;
            }
        }

        void Paint(ShooterDot dot)
        {
            // Only the first SpriteRenderer in the dot's children is tinted.
            SpriteRenderer sprite = dot.GetComponentInChildren<SpriteRenderer>();
            if (sprite != null)
            {
                sprite.color = m_color;
            }
        }

        void ClearDots()
        {
            foreach (ShooterDot dot in m_dots)
            {
                // Skips dots that Unity has already destroyed, which compare equal to null.
                if (dot != null)
                {
                    dot.Despawn();
                }
            }
            m_dots.Clear();
        }
    }
}
