/*
 * Asset with one fish's jump strength, jump duration and the pause between jumps, which
 * FishBehavior.Init reads.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "FishData", menuName = "Data/Gameplay/Fish", order = 1)]
    public class FishData : ScriptableObject
    {
        public float Strength = 4f;
        public float Duration = 2.5f;
        public float Interval = 1f;
    }

}
