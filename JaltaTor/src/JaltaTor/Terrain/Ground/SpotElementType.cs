/*
 * Four spot element kinds; Character, not Empty, is 0 and therefore the default.
 */
using System;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public enum SpotElementType
    {
        Character,
        Stack,
        Empty,
        Token
    }
}
