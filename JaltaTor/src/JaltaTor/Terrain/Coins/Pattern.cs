/*
 * Two coin layout enums, one with three simple patterns and one with four complex ones, each
 * numbered from 0.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Coins
{
    public enum SimplePattern
    {
        StraightLine,
        ZigZag,
        DoubleLine
    }

    public enum ComplexPattern
    {
        ArrowBeautiful,
        ArrowUgly,
        Pyramid4,
        Cube3
    }
}
