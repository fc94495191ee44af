// Stand-in for the Dest.Math library (Dest.Math): own code, written from the game's calls. Random
// numbers and points, list shuffling, 2D lines and Poisson-disk sampling, all computed for real.
using System.Collections.Generic;
using UnityEngine;

namespace Dest.Math
{
    /// <summary>A random source; Instance is the shared one.</summary>
    public class Rand
    {
        /// <summary>Fixed seed, as UnityEngine.Random here: a game runs the same way each time.</summary>
        public static readonly Rand Instance = new Rand(1);
        readonly System.Random m_random;

        public Rand() { m_random = new System.Random(); }
        public Rand(int seed) { m_random = new System.Random(seed); }

        /// <summary>In [0, 1).</summary>
        public float NextFloat() => (float)m_random.NextDouble();
        /// <summary>In [min, max).</summary>
        public float NextFloat(float min, float max) => min + (max - min) * (float)m_random.NextDouble();
        /// <summary>In [0, max).</summary>
        public int NextInt(int max) => max <= 0 ? 0 : m_random.Next(max);
        public bool NextBool() => m_random.Next(2) == 1;

        /// <summary>A point spread evenly over the disc of the given radius around the origin.</summary>
        public Vector2 InCircle(float radius)
        {
            double angle = m_random.NextDouble() * 2.0 * System.Math.PI, r = radius * System.Math.Sqrt(m_random.NextDouble());
            return new Vector2((float)(System.Math.Cos(angle) * r), (float)(System.Math.Sin(angle) * r));
        }
    }

    public static class Util
    {
        /// <summary>Fisher-Yates shuffle in place, with Rand.Instance.</summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Rand.Instance.NextInt(i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }

    /// <summary>A line through Center along the unit Direction.</summary>
    public struct Line2
    {
        public Vector2 Center;
        public Vector2 Direction;

        public Line2(Vector2 center, Vector2 direction) { Center = center; Direction = direction; }

        public static Line2 CreateFromTwoPoints(Vector2 p0, Vector2 p1) => new Line2(p0, (p1 - p0).normalized);

        /// <summary>The parallel line moved by distance along the left-hand normal (-dir.y, dir.x); negative moves right.</summary>
        public static Line2 CreateParallelToGivenLineAtGivenDistance(Line2 line, float distance)
            => new Line2(line.Center + new Vector2(-line.Direction.y, line.Direction.x) * distance, line.Direction);

        /// <summary>The point at parameter t: Center + t * Direction.</summary>
        public Vector2 Eval(float t) => Center + Direction * t;
    }

    /// <summary>
    /// Points in the rectangle [min, max] no two closer than the given distance, filled until no more fit
    /// (Bridson's method: candidates in the ring r..2r around active points, a grid of cells r/sqrt(2)).
    /// </summary>
    public class PoissonDiskSampler
    {
        const int Candidates = 30;
        readonly Rand m_rand;
        readonly Vector2 m_min, m_max;
        readonly float m_distance;

        public PoissonDiskSampler(Rand rand, Vector2 min, Vector2 max, float distance)
        {
            m_rand = rand ?? Rand.Instance;
            m_min = min;
            m_max = max;
            m_distance = distance;
        }

        public List<Vector2> Sample()
        {
            var result = new List<Vector2>();
            Vector2 size = m_max - m_min;
            if (size.x < 0f || size.y < 0f || m_distance <= 0f) return result;
            float cell = m_distance / Mathf.Sqrt(2f);
            int cols = Mathf.Max(1, Mathf.CeilToInt(size.x / cell)), rows = Mathf.Max(1, Mathf.CeilToInt(size.y / cell));
            var grid = new int[cols, rows];
            var active = new List<int>();

            void Add(Vector2 p)
            {
                result.Add(p);
                active.Add(result.Count - 1);
                grid[Cell(p.x - m_min.x, cell, cols), Cell(p.y - m_min.y, cell, rows)] = result.Count;
            }

            bool Fits(Vector2 p)
            {
                if (p.x < m_min.x || p.x > m_max.x || p.y < m_min.y || p.y > m_max.y) return false;
                int cx = Cell(p.x - m_min.x, cell, cols), cy = Cell(p.y - m_min.y, cell, rows);
                for (int x = System.Math.Max(0, cx - 2); x <= System.Math.Min(cols - 1, cx + 2); x++)
                    for (int y = System.Math.Max(0, cy - 2); y <= System.Math.Min(rows - 1, cy + 2); y++)
                        if (grid[x, y] > 0 && (result[grid[x, y] - 1] - p).sqrMagnitude < m_distance * m_distance) return false;
                return true;
            }

            Add(new Vector2(m_rand.NextFloat(m_min.x, m_max.x), m_rand.NextFloat(m_min.y, m_max.y)));
            while (active.Count > 0)
            {
                int pick = m_rand.NextInt(active.Count);
                Vector2 from = result[active[pick]];
                bool placed = false;
                for (int k = 0; k < Candidates && !placed; k++)
                {
                    float angle = m_rand.NextFloat(0f, 2f * Mathf.PI), r = m_rand.NextFloat(m_distance, 2f * m_distance);
                    Vector2 p = from + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * r;
                    if (Fits(p)) { Add(p); placed = true; }
                }
                if (!placed) active.RemoveAt(pick);
            }
            return result;
        }

        static int Cell(float offset, float cell, int count) => Mathf.Clamp((int)(offset / cell), 0, count - 1);
    }
}
