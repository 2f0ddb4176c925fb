// Stand-in for the Unity engine's Keyframe (one key of an AnimationCurve), written for this project.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
    }
}
