/*
 * Describes an archipelago with random ranges and weighted picks instead of fixed lists. Each
 * query draws a fresh value, so two calls to GetIslandNumber can return different counts, and
 * every index argument is ignored. Island width and height ranges with their curves, and the
 * platform spacing limits, are exposed as properties for code outside this file.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    [CreateAssetMenu(fileName = "ArchipelagoProceduralParameters", menuName = "Data/Terrain/Ground/Archipelago/ProceduralParameters", order = 0)]
    public class ArchipelagoProceduralParameters : ArchipelagoParameters
    {
        //Islands

        [SerializeField]
        private RangeFloat _islandDistance = new RangeFloat(1f, 1f);

        /// <summary>
        /// The Header attribute is on _islandNumber, so in the inspector _islandDistance appears
        /// above the "Islands" heading, not under it.
        /// </summary>
        [Header("Islands")]
        [SerializeField]
        private WeightedValueInt _islandNumber;
        [SerializeField]
        private RangeInt _islandWidth = new RangeInt(1, 1);
        [SerializeField]
        private RangeInt _islandHeight = new RangeInt(0, 0);
        [SerializeField]
        private AnimationCurve _islandWidthCurve;
        [SerializeField]
        private AnimationCurve _islandHeightCurve;

        public RangeInt IslandWidth => _islandWidth;
        public AnimationCurve IslandWidthCurve => _islandWidthCurve;
        public RangeInt IslandHeight => _islandHeight;
        public AnimationCurve IslandHeightCurve => _islandHeightCurve;

        //Platforms

        [SerializeField]
        private RangeFloat _platformHeight = new RangeFloat(1f, 1f);
        [SerializeField]
        private float _platformMinSideBySide = 1f;
        [SerializeField]
        private RangeFloat _platformMaxCliffDistance = new RangeFloat(1f, 1f);

        /// <summary>
        /// As with the island heading, the three platform fields declared above show before this
        /// "Platforms" heading.
        /// </summary>
        [Header("Platforms")]
        [SerializeField]
        private WeightedValueInt _platformNumber;
        [SerializeField]
        private WeightedValueInt _platformLength;

        public float PlatformMinSideBySide => _platformMinSideBySide;
        public RangeFloat PlatformMaxCliffDistance => _platformMaxCliffDistance;

        //API

        public override int GetIslandNumber()
        {
            return _islandNumber.GetValue();
        }

        /// <summary>
        /// index is unused. Every call samples _islandDistance anew, so a caller that needs the
        /// same gap again must keep the returned value.
        /// </summary>
        public override float GetIslandDistance(int index)
        {
            return _islandDistance.RandomValue;
        }

        public override int GetPlatformNumber()
        {
            return _platformNumber.GetValue();
        }

        /// <summary>
        /// index is unused. Each call draws a new weighted length, so repeated calls for one
        /// platform can disagree.
        /// </summary>
        public override int GetPlatformLength(int index)
        {
            return _platformLength.GetValue();
        }

        public override float GetPlatformHeight(int index)
        {
            return _platformHeight.RandomValue;
        }
    }
}
