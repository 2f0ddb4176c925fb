/*
 * Ordered list of regions, each with an id and a key count defaulting to 200, with lookups by
 * index or id and neighbour lookups following list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [System.Serializable]
    public class DataSelectedRegion
    {
        public string Id;
        public int NbKeyToUnlock = 200;
    }
    
    [CreateAssetMenu(fileName = "Database", menuName = "Database/Region", order = 1)]
    public class RegionDatabase : ScriptableObject
    {
        [SerializeField] public List<DataSelectedRegion> regions;
        
        public DataSelectedRegion GetRegionAtIndex(int regionIndex)
        {
            // Out-of-range indexes clamp to the ends: with 5 regions, -2 gives regions[0] and 7
            // gives regions[4]; an empty list throws ArgumentOutOfRangeException.
            if (regionIndex < 0)
            {
                return regions[0];
            }
            else if (regionIndex >= regions.Count)
            {
                return regions[regions.Count - 1];
            }
            else
            {
                return regions[regionIndex];
            }
        }
        
        public int GetRegionCount()
        {
            return regions.Count;
        }
        
        public string GetNextRegionName(string regionName)
        {
            // An unknown name makes FindIndex return -1, so newIndex is 0 and the first region's
            // id comes back.
            var currentRegionIndex = regions.FindIndex(e => regionName == e.Id);
            var newIndex = currentRegionIndex + 1;

            if (newIndex >= regions.Count)
            {
                // This is the literal text "null", not a null reference, so callers must compare
                // against that string.
                return "null";
            }
            
            return regions[newIndex].Id;
        }

        public int GetRegionIndex(string regionName)
        {
            return regions.FindIndex(e => regionName == e.Id);
        }
        
        public string GetPreviousRegionName(string regionName)
        {
            var currentRegionIndex = regions.FindIndex(e => regionName == e.Id);
            var newIndex = currentRegionIndex - 1;

            // Reached for the first region and for an unknown name, where -1 - 1 gives -2.
            if (newIndex < 0)
            {
                return "null";
            }
            
            return regions[newIndex].Id;
        }
    }
}
