namespace UnityEngine
{
    /// <summary>
    /// Number helpers. In the UnityEngine namespace so that files importing UnityEngine reach it,
    /// while TerrainGenerator's alias MathExt (JaltaTor.Extensions.MathExt) does not clash with it.
    /// </summary>
    public static class MathExt
    {
        public static float Distance(float a, float b)
        {
            return Mathf.Abs(a - b);
        }

        /// <summary>
        /// Both ends included.
        /// </summary>
        public static bool IsWithin(this float value, RangeFloat range)
        {
            return value >= range.Min && value <= range.Max;
        }

        /// <summary>
        /// True when the two segments share at least one point (touching ends count).
        /// </summary>
        public static bool SegmentsIntersect1D(RangeFloat a, RangeFloat b)
        {
            return a.Min <= b.Max && b.Min <= a.Max;
        }

        /// <summary>
        /// Wraps value into [min, max): e.g. Loop(-1, 0, 8) is 7 and Loop(8, 0, 8) is 0.
        /// </summary>
        public static int Loop(int value, int min, int max)
        {
            int size = max - min;
            return min + ((value - min) % size + size) % size;
        }

        public static int Loop(int value, int min, int max, int add)
        {
            return Loop(value + add, min, max);
        }

        /// <summary>
        /// Blends three values set at three keys: a at keyA, b at keyB, c at keyC, linear between
        /// the keys and held at the ends.
        /// </summary>
        public static float Lerp3(float a, float b, float c, float keyA, float keyB, float keyC, float t)
        {
            if (t <= keyB)
            {
                return Mathf.Lerp(a, b, Mathf.InverseLerp(keyA, keyB, t));
            }
            return Mathf.Lerp(b, c, Mathf.InverseLerp(keyB, keyC, t));
        }
    }
}
