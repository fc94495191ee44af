using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public static class Mathfx
    {
        /// <summary>
        /// 2D cross product of a scalar (a z axis of length s) with v: v turned a quarter left, times s.
        /// </summary>
        public static Vector2 Cross(float s, ref Vector2 v)
        {
            return new Vector2(-s * v.y, s * v.x);
        }
    }
}
