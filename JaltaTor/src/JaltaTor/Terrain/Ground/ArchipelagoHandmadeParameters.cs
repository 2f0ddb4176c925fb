/*
 * Supplies a fixed, hand-authored archipelago layout through the ArchipelagoParameters queries:
 * the island count, a gap per island index, and each platform's length, height and position. The
 * three arrays are serialized but hidden from the default inspector. OnValidate clamps every gap
 * to zero or more and lets each platform entry clamp its own values, so the getters never return a
 * negative distance. The island count and the gap count come from two separate arrays, and this
 * class does not keep them the same length.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    [CreateAssetMenu(fileName = "ArchipelagoHandmadeParameters", menuName = "Data/Terrain/Ground/Archipelago/HandmadeParameters", order = 0)]
    public class ArchipelagoHandmadeParameters : ArchipelagoParameters
    {
        [SerializeField, HideInInspector]
        private IslandHandmadeParameters[] _islandHandmadeParameters = new IslandHandmadeParameters[1];
        [SerializeField, HideInInspector]
        private float[] _islandDistance = new float[0];
        [SerializeField, HideInInspector]
        private PlatformHandmadeParameters[] _platformHandmadeParameters = new PlatformHandmadeParameters[0];

        /// <summary>
        /// Unity calls this on asset edits. Platform entries are plain serializable objects, so
        /// their OnValidate runs only because it is called from here.
        /// </summary>
        private void OnValidate()
        {
            for (int i = 0; i < _islandDistance.Length; i++)
            {
                if (_islandDistance[i] < 0)
                {
                    _islandDistance[i] = 0;
                }
            }
            for (int i = 0; i < _platformHandmadeParameters.Length; i++)
            {
                _platformHandmadeParameters[i].OnValidate();
            }
        }

        //API

        public override int GetIslandNumber()
        {
            return _islandHandmadeParameters.Length;
        }

        /// <summary>
        /// Unlike the procedural variant, the index matters here: each slot reads its own stored
        /// gap. The Check is against _islandDistance, not against the island count.
        /// </summary>
        public override float GetIslandDistance(int index)
        {
            Check.IsTrue(index >= 0 && index < _islandDistance.Length, "Index out of range!");
            return _islandDistance[index];
        }

        public override int GetPlatformNumber()
        {
            return _platformHandmadeParameters.Length;
        }

        public override int GetPlatformLength(int index)
        {
            Check.IsTrue(index >= 0 && index < _platformHandmadeParameters.Length, "Index out of range!");
            return _platformHandmadeParameters[index].Length;
        }

        public override float GetPlatformHeight(int index)
        {
            Check.IsTrue(index >= 0 && index < _platformHandmadeParameters.Length, "Index out of range!");
            return _platformHandmadeParameters[index].Height;
        }

        /// <summary>
        /// This and GetPlatformPosition are not in the abstract base, so callers need the concrete
        /// handmade type to reach them.
        /// </summary>
        public IslandHandmadeParameters GetIslandParameters(int index)
        {
            Check.IsTrue(index >= 0 && index < _islandHandmadeParameters.Length, "Index out of range!");
            return _islandHandmadeParameters[index];
        }

        public float GetPlatformPosition(int index)
        {
            Check.IsTrue(index >= 0 && index < _platformHandmadeParameters.Length, "Index out of range!");
            return _platformHandmadeParameters[index].Position;
        }
    }
}
