/*
 * Absolute difference of two floats: Distance(2, 5) is 3.
 */
using UnityEngine;

namespace JaltaTor.Extensions
{
    public static class MathExt
    {
        public static float Distance(float a, float b)
        {
            return Mathf.Abs(a - b);
        }
    }
}
