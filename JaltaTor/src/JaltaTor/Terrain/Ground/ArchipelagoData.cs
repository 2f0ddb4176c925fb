/*
 * Serializable snapshot of one archipelago: a row of islands, a set of platforms, its horizontal
 * offset in the terrain, a pivot offset and a size. Public queries take terrain-frame positions
 * and subtract the offset to reach the archipelago frame. They check platforms before islands, so
 * a platform under the point takes precedence over the island there. The class answers point
 * height, the edge point in a direction, the maximum height over an interval, and the free height
 * above an island edge or a platform. Fields are hidden from the Inspector and set only in the
 * constructor.
 */
using System;
using JaltaTor;
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public class ArchipelagoData
    {
        [SerializeField, HideInInspector]
        private IslandData[] _islandData;
        [SerializeField, HideInInspector]
        private PlatformData[] _platformData;

        [SerializeField, HideInInspector]
        private float _localPosition;
        [SerializeField, HideInInspector]
        private float _pivotOffset;
        [SerializeField, HideInInspector]
        private Vector2 _size;

        public ArchipelagoData(IslandData[] islandData, 
                               PlatformData[] platformData,
                               float localPosition, 
                               float pivotOffset, 
                               Vector2 size)
        {
            _islandData = islandData;
            _platformData = platformData;
            _localPosition = localPosition;
            _pivotOffset = pivotOffset;
            _size = size;
        }

        public IslandData[] IslandData => _islandData;

        public PlatformData[] PlatformData => _platformData;

        public float LocalPosition => _localPosition;

        public float PivotOffset => _pivotOffset;

        public Vector2 Size => _size;

        private float TerrainToArchipelagoPosition(float positionTerrainRf)
        {
            // The two frames differ only by the local position. With position 50, terrain x 62
            // becomes 12, and ArchipelagoToTerrainPosition reverses it.
            return positionTerrainRf - _localPosition;
        }

        private float ArchipelagoToTerrainPosition(float positionArchipelagoRf)
        {
            return positionArchipelagoRf + _localPosition;
        }

        private IslandData GetIsland(float positionArchipelagoRf)
        {
            return _islandData[GetIslandIndex(positionArchipelagoRf)];
        }

        /// <summary>
        /// Assumes islands lie end to end from x 0, each as wide as its Size.x, and finds the index
        /// by summing widths. For example, with widths 10, 20, 5 and x 25, the edges are 10 then
        /// 30, so the index is 1. Past the end it returns the last index, or the array length when
        /// offTrailIndex is set. A negative x returns -1 only with offTrailIndex.
        /// </summary>
        private int GetIslandIndex(float positionArchipelagoRf, bool offTrailIndex = false)
        {
            if (offTrailIndex && positionArchipelagoRf < 0)
            {
                return -1;
            }

            float islandEdgePos = 0;
            for (int i = 0; i < _islandData.Length; i++)
            {
                islandEdgePos += _islandData[i].Size.x;
                if (positionArchipelagoRf < islandEdgePos)
                {
                    return i;
                }
            }

            return offTrailIndex ? _islandData.Length : _islandData.Length - 1;
        }

        public float GetHeightAtPosition(Vector2 positionTerrainRf)
        {
            float x = TerrainToArchipelagoPosition(positionTerrainRf.x);
            // Converts only x; y is compared against platform heights directly.
            PlatformData platform = GetPlatformBelow(new Vector2(x, positionTerrainRf.y));
            if (platform != null)
            {
                return platform.Height;
            }

            // When no platform qualifies, the height comes from the island holding x, in the
            // archipelago frame.
            IslandData island = GetIsland(x);
            return island.GetHeightAtPosition(x);
        }

        public Vector2 GetEdgePointAtPosition(Vector2 positionTerrainRf, float direction)
        {
            float x = TerrainToArchipelagoPosition(positionTerrainRf.x);
            PlatformData platform = GetPlatformBelow(new Vector2(x, positionTerrainRf.y));
            if (platform != null)
            {
                // A negative direction picks the platform's left end and any other value its right
                // end, converted back to the terrain frame.
                float platformX = ArchipelagoToTerrainPosition(platform.LocalPosition + (direction < 0 ? 0 : platform.Size.x));
                return new Vector2(platformX, platform.Height);
            }

            IslandData island = GetIsland(x);
            Vector2 islandPoint = island.GetEdgePointAtPosition(x, direction);
            return new Vector2(ArchipelagoToTerrainPosition(islandPoint.x), islandPoint.y);
        }

        /// <summary>
        /// A platform counts when x is within its span and y is no more than 0.05 below its top.
        /// The loop does not stop at a match, so the last candidate in array order wins, not the
        /// highest. For example, platforms at heights 5 then 3 under y 6 return the height-3 one.
        /// </summary>
        private PlatformData GetPlatformBelow(Vector2 positionArchipelagoRf)
        {
            PlatformData target = null;
            for (int i = 0; i < _platformData.Length; i++)
            {
                PlatformData platform = _platformData[i];
                if (MathExt.IsWithin(positionArchipelagoRf.x, new RangeFloat(platform.LocalPosition, platform.LocalPosition + platform.Size.x))
                && positionArchipelagoRf.y >= platform.Height - 0.05f)
                {
                    target = platform;
                }
            }

            return target;
        }

        public float GetMaxHeightBetweenPositions(float posLeftTerrainRf, float posRightTerrainRf, bool snapOnFlat)
        {
            return GetMaxHeightBetweenPositions(_islandData,
                                                _platformData,
                                                TerrainToArchipelagoPosition(posLeftTerrainRf),
                                                TerrainToArchipelagoPosition(posRightTerrainRf),
                                                snapOnFlat);
        }

        public static float GetMaxHeightBetweenPositions(IslandData[] islandArray, PlatformData[] platformArray, float posLeftArchipelagoRf,
                                                         float posRightArchipelagoRf, bool snapOnFlat)
        {
            // Starting at 0 means the result is never negative, and 0 is returned when nothing
            // overlaps.
            float maxHeight = 0;

            RangeFloat velocity = new RangeFloat(posLeftArchipelagoRf, posRightArchipelagoRf);
            for (int i = 0; i < islandArray.Length; i++)
            {
                IslandData island = islandArray[i];
                if (island == null)
                {
                    continue;
                }
                float start = island.LocalPosition;
                float end = island.LocalPosition + island.Size.x;
                if (MathExt.SegmentsIntersect1D(velocity, new RangeFloat(start, end)))
                {
                    // An overlapping island is given the whole interval, not just the part it
                    // overlaps.
                    float height = island.GetMaxHeightBetweenPositions(posLeftArchipelagoRf, posRightArchipelagoRf, snapOnFlat);
                    if (height > maxHeight)
                    {
                        maxHeight = height;
                    }
                }
            }

            for (int i = 0; i < platformArray.Length; i++)
            {
                PlatformData platform = platformArray[i];
                if (platform == null)
                {
                    continue;
                }

                float start = platform.LocalPosition;
                float end = platform.LocalPosition + platform.Size.x;
                if (MathExt.SegmentsIntersect1D(velocity, new RangeFloat(start, end)))
                {
                    // Platforms contribute only their top height.
                    float height = platform.Height;
                    if (height > maxHeight)
                    {
                        maxHeight = height;
                    }
                }
            }

            return maxHeight; 
        }

        public float GetIslandEdgeCeilHeight(int islandIndex, int edgeIndex)
        {
            // Both indices are checked, and an IndexOutOfRangeException is thrown before any
            // lookup.
            if (islandIndex < 0 || islandIndex >= _islandData.Length)
            {
                throw new IndexOutOfRangeException("islandIndex out of range!");
            }

            IslandData island = _islandData[islandIndex];
            if (edgeIndex < 0 || edgeIndex >= island.EdgeData.Length)
            {
                throw new IndexOutOfRangeException("edgeIndex out of range!");
            }

            EdgeData edge = island.EdgeData[edgeIndex];
            // This is the value before subtraction when no platform overlaps the edge.
            float ceilHeight = 1000;

            float posX = island.IslandToArchipelagoPosition(edge.LocalPosition.x);
            RangeFloat edgeRange = new RangeFloat(posX, posX + edge.RealSize.x);
            for (int i = 0; i < _platformData.Length; i++)
            {
                if (MathExt.SegmentsIntersect1D(new RangeFloat(_platformData[i].LocalPosition, _platformData[i].LocalPosition + _platformData[i].Size.x),
                                                edgeRange))
                {
                    // A platform's underside is its top minus its thickness, and the lowest
                    // underside over the edge is kept. For example, top 8 and thickness 2 give 6;
                    // with the edge at y 1 the result is 5, or 999 if nothing overlaps.
                    float height = _platformData[i].Height - _platformData[i].Size.y;
                    if (height < ceilHeight)
                    {
                        ceilHeight = height;
                    }
                }
            }

            return ceilHeight - edge.LocalPosition.y;
        }

        public float GetPlatformCeilHeight(int platformIndex)
        {
            if (platformIndex < 0 || platformIndex >= _platformData.Length)
            {
                throw new IndexOutOfRangeException("platformIndex out of range!");
            }

            PlatformData platform = _platformData[platformIndex];
            float ceilHeight = 1000;

            RangeFloat platformRange = new RangeFloat(platform.LocalPosition, platform.LocalPosition + platform.Size.x);
            // Only platforms later in the array are checked, so array order decides which
            // platforms can roof this one.
            for (int i = platformIndex + 1; i < _platformData.Length; i++)
            {
                if (MathExt.SegmentsIntersect1D(new RangeFloat(_platformData[i].LocalPosition, _platformData[i].LocalPosition + _platformData[i].Size.x),
                                                platformRange))
                {
                    float height = _platformData[i].Height - _platformData[i].Size.y;
                    if (height < ceilHeight)
                    {
                        ceilHeight = height;
                    }
                }
            }

            // For example, a platform at height 2 under a later one with top 7 and thickness 1
            // gives 6 − 2 = 4.
            return ceilHeight - platform.Height;
        }
    }
}
