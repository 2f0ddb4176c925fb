/*
 * A serializable pair of a threshold, clamped to 0–1 in the inspector, and a fish configuration
 * asset.
 */
using UnityEngine;

namespace JaltaTor
{
    [System.Serializable]
    public class ConfiguredFishData
    {
        [Range(0f, 1f)]
        public float Threshold;
        public FishConfiguration fishData;
    }
}
