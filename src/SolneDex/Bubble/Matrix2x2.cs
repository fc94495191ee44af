/*
 * Holds a 2x2 matrix as two column vectors ex and ey and provides its inverse and matrix-vector
 * multiplication.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public struct Matrix2x2
    {
        public Vector2 ex;
        public Vector2 ey;

        public Matrix2x2(bool zero = true)
        {
            ex = new Vector2();
            ey = new Vector2();
        }

        public Matrix2x2 GetInverse()
        {
            float a = ex.x;
            float b = ey.x;
            float c = ex.y;
            float d = ey.y;
            var B = new Matrix2x2();
            float det = a * d - b * c;
            // When the determinant is zero it stays zero, so a singular matrix inverts to the
            // all-zero matrix instead of producing infinities.
            if (det != 0.0f)
            {
                det = 1.0f / det;
            }

            B.ex.x = det * d; B.ey.x = -det * b;
            B.ex.y = -det * c; B.ey.y = det * a;
            return B;
        }

        public Vector2 Mul(Vector2 v)
        {
            // Combines the columns: ex scaled by v.x plus ey scaled by v.y.
            return new Vector2(ex.x * v.x + ey.x * v.y, ex.y * v.x + ey.y * v.y);
        }
    }
}
