/*
 * Abstract asset contract that generation code queries for island and platform counts, per-index
 * gaps, and platform lengths and heights, whichever concrete asset backs it.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    public abstract class ArchipelagoParameters : ScriptableObject
    {
        public abstract int GetIslandNumber();
        public abstract float GetIslandDistance(int index);
        public abstract int GetPlatformNumber();
        public abstract int GetPlatformLength(int index);
        public abstract float GetPlatformHeight(int index);
    }
}
