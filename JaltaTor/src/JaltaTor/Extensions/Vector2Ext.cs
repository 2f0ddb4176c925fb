using UnityEngine;

namespace JaltaTor.Extensions
{
    public static class Vector2Ext
    {
        /// <summary>
        /// Crossing point of the line through a1 and a2 with the line through b1 and b2 (whole
        /// lines, not segments). Parallel lines give found false and Vector2.zero.
        /// </summary>
        public static Vector2 GetIntersectionPointCoordinates(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out bool found)
        {
            float denominator = (b2.x - b1.x) * (a2.y - a1.y) - (b2.y - b1.y) * (a2.x - a1.x);
            if (denominator == 0f)
            {
                found = false;
                return Vector2.zero;
            }

            float mu = ((a1.x - b1.x) * (a2.y - a1.y) - (a1.y - b1.y) * (a2.x - a1.x)) / denominator;
            found = true;
            return b1 + (b2 - b1) * mu;
        }
    }
}
