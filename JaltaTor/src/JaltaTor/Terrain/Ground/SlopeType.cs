/*
 * Slope kinds, plus a flags enum of compatible slopes.
 */
using System;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public enum SlopeType
    {
        Flat,
        SlopeUp,
        SlopeDown
    }

    [Flags]
    public enum CompatibleSlopeType
    {
        None = 0,
        /// <summary>
        /// SlopeUp equals 3 and SlopeDown equals 4; Both is 7, so Both.HasFlag holds for either of
        /// them.
        /// </summary>
        SlopeUp = 1 << 1 | 1 << 0,
        SlopeDown = 1 << 2,
        Both = 1 << 0 | 1 << 1 | 1 << 2
    }
}
