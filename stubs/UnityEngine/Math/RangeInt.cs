// Stand-in for the Unity engine's RangeInt (a start and a length), written for this project.
// The game declares its own global RangeInt, which hides this one wherever it is in scope.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RangeInt
    {
        public int start;
        public int length;

        public RangeInt(int start, int length) { this.start = start; this.length = length; }
    }
}
