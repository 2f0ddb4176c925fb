using System;
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    /// <summary>
    /// Contains all ground data of a terrain (also known as land or world). In this game, coordinates always start at 0, 0. The
    /// x information is always taken in world space.
    /// </summary>
    [Serializable]
    public class TerrainData
    {
        /// <summary>
        /// Dimension data of the terrain.
        /// </summary>
        [SerializeField, HideInInspector] private Dimensions _dimensions;

        /// <summary>
        /// Archipelago data of players and enemies.
        /// </summary>
        [SerializeField, HideInInspector] private ArchipelagoData[] _archipelagoData;

        /// <summary>
        /// Local position (x) of the terrain. Y is always 0.
        /// </summary>
        [SerializeField, HideInInspector] private float _localPosition;

        /// <summary>
        /// Complete size of the terrain (contiguos and non-contiguous).
        /// Y is the maximum height of the terrain in its cost.
        /// </summary>
        [SerializeField, HideInInspector] private Vector2 _size;

        /// <summary>
        /// Minimum sea position limit for the terrain.
        /// </summary>
        [SerializeField, HideInInspector] private float _seaLimitMin;

        /// <summary>
        /// Maximum sea position limit for the terrain.
        /// </summary>
        [SerializeField, HideInInspector] private float _seaLimitMax;

        /// <summary>
        /// Central positions of mid fishes.
        /// </summary>
        [SerializeField, HideInInspector] private Vector3[] _fishPositions;

        /// <summary>
        /// Creates a terrain data with the assigned values. Ignores error checking to save memory.
        /// </summary>
        public TerrainData(Dimensions dimensions, ArchipelagoData[] archipelagoData, float localPosition, Vector2 size, float seaLimitMin, float seaLimitMax, Vector3[] fishPositions)
        {
            // Values are stored as given, with no null or range checks, so every accessor below
            // relies on the caller passing consistent data.
            _dimensions       = dimensions;
            _archipelagoData  = archipelagoData;
            _localPosition    = localPosition;
            _size             = size;
            _seaLimitMin      = seaLimitMin;
            _seaLimitMax      = seaLimitMax;
            _fishPositions    = fishPositions;
        }

        /// <summary>
        /// Dimension data of the terrain.
        /// </summary>
        public Dimensions Dimensions { get => _dimensions; }

        /// <summary>
        /// Archipelago data of players.
        /// </summary>
        public ArchipelagoData ArchipelagoPlayers
        {
            get
            {
                // Players are always slot 0; an empty array yields null instead of throwing.
                if (_archipelagoData.Length < 1)
                {
                    return null;
                }
                return _archipelagoData[0];
            }
        }

        /// <summary>
        /// Archipelago data of enemies.
        /// </summary>
        public ArchipelagoData ArchipelagoEnemies
        {
            get
            {
                // Enemies are always slot 1, so with fewer than two entries this returns null.
                if (_archipelagoData.Length < 2)
                {
                    return null;
                }
                return _archipelagoData[1];
            }
        }

        /// <summary>
        /// Local position (x) of the terrain. Y is always 0.
        /// </summary>
        public float LocalPosition { get => _localPosition; }

        /// <summary>
        /// Complete size of the terrain (contiguos and non-contiguous). Y is the maximum height of the terrain in its cost.
        /// </summary>
        public Vector2 Size { get => _size; }

        /// <summary>
        /// Minimum sea position limit for the terrain.
        /// </summary>
        public float SeaLimitMin { get => _seaLimitMin; }

        /// <summary>
        /// Maximum sea position limit for the terrain.
        /// </summary>
        public float SeaLimitMax { get => _seaLimitMax; }

        /// <summary>
        /// Central positions of mid fishes.
        /// </summary>
        public Vector3[] FishPositions { get => _fishPositions; }

        /// <summary>
        /// Translates the position to the terrain's.
        /// </summary>
        private float WorldToTerrainPosition(float positionWorldRf)
        {
            // The terrain's local offset is subtracted from 'positionWorldRf'.
            // Example: if offset was -20 (terrain (x20) to left of world 0 (x0)), 10 - (-20) = 30 (terrain's position (x30))
            return positionWorldRf - _localPosition;
        }

        /// <summary>
        /// Translates the position to the world's.
        /// </summary>
        private float TerrainToWorldPosition(float positionTerrainRf)
        {
            // Inverse of WorldToTerrainPosition. Example: offset -20, terrain x30 gives 30 + (-20)
            // = 10 in world space.
            return positionTerrainRf + _localPosition;
        }

        /// <summary>
        /// Returns the archipelago containing the terrain's position.
        /// </summary>
        private ArchipelagoData GetArchipelago(float positionTerrainRf)
        {
            // Anything left of the first archipelago's width belongs to the players; everything
            // else, including the sea and positions beyond the enemies, falls to slot 1. This
            // assumes the players' archipelago starts at terrain x 0 and that at least two entries
            // exist, otherwise the index throws.
            if (positionTerrainRf < _archipelagoData[0].Size.x)
            {
                return _archipelagoData[0];
            }
            return _archipelagoData[1];
        }

        /// <summary>
        /// Returns the height of the ground at the x position of the specified vector.
        /// X is always in world space space and Y is always in ground space.
        /// </summary>
        public float GetHeightAtPosition(Vector2 positionWorldRf)
        {
            // Only x is converted; y is passed through because it is already in ground space.
            float xTerrain       = WorldToTerrainPosition(positionWorldRf.x);
            ArchipelagoData land = GetArchipelago(xTerrain);
            return land.GetHeightAtPosition(new Vector2(xTerrain, positionWorldRf.y));
        }

        /// <summary>
        /// Returns the point of a flat platform at position x than can host a ground object.
        /// X is always in world space space and Y is always in ground space.
        /// </summary>
        public Vector2 GetEdgePointAtPosition(Vector2 positionWorldRf, float direction)
        {
            float xTerrain     = WorldToTerrainPosition(positionWorldRf.x);
            ArchipelagoData land = GetArchipelago(xTerrain);
            Vector2 point       = land.GetEdgePointAtPosition(new Vector2(xTerrain, positionWorldRf.y), direction);
            // The archipelago answers in terrain space, so x is converted back to world space
            // while y is left as ground height.
            return new Vector2(TerrainToWorldPosition(point.x), point.y);
        }

        /// <summary>
        /// Returns the maximum height of the ground between two positions, including those two positions.
        /// </summary>
        public float GetMaxHeightBetweenPositions(RangeFloat positionWorldRf, bool snapOnFlat)
        {
            // Translate positions to ground's translation
            float minTerrain = WorldToTerrainPosition(positionWorldRf.Min);
            float maxTerrain = WorldToTerrainPosition(positionWorldRf.Max);
            float height = 0;

            // Get archipelago for each position
            ArchipelagoData landMin = GetArchipelago(minTerrain);
            ArchipelagoData landMax = GetArchipelago(maxTerrain);

            // Check if positions are on 2 different archipelagos
            if (!ReferenceEquals(landMin, landMax))
            {
                // Both calls receive the full min/max range; each archipelago is expected to clip
                // it to its own extent.
                height = Mathf.Max(landMin.GetMaxHeightBetweenPositions(minTerrain, maxTerrain, snapOnFlat), landMax.GetMaxHeightBetweenPositions(minTerrain, maxTerrain, snapOnFlat));
            }
            else
            {
                height = landMin.GetMaxHeightBetweenPositions(minTerrain, maxTerrain, snapOnFlat);
            }

            return height;
        }

        /// <summary>
        /// Only a single point at the ground height under the position is returned; direction,
        /// slope, trail and reverse options do not change the result.
        /// </summary>
        public Vector2[] GetPath(Vector2 position, float direction, bool considerSlope = true, bool offTrail = false, bool reversePath = false)
        {
            // Straight path
            return new Vector2[] { new Vector2(position.x, GetHeightAtPosition(position)) };
        }

        /// <summary>
        /// Returns the closest distance between the specified position and the terrain's sea limits.
        /// </summary>
        public float GetClosestLimitDistance(Vector3 position)
        {
            // Check which limit is closest to specified position
            if (MathExt.Distance(_seaLimitMax, position.x) < MathExt.Distance(_seaLimitMin, position.x))
            {
                // Signed result: positive when the limit lies to the right of the position.
                // Example: limit 50, x 30 gives 20. On a tie the minimum limit is used.
                return _seaLimitMax - position.x;
            }
            return _seaLimitMin - position.x;
        }

        /// <summary>
        /// Returns the distance between the maximum sea limit and the specified position.
        /// </summary>
        public float GetSeaLimitMaxDistance(Vector3 position)
        {
            // Signed, and position.x is taken as world space with no terrain offset applied,
            // unlike the height queries.
            return _seaLimitMax - position.x;
        }

        /// <summary>
        /// Return the bounds of the archipelago of the players.
        /// </summary>
        public Bounds GetArchipelagoPlayersBounds()
        {
            // ArchipelagoPlayers can be null, which GetArchipelagoBounds dereferences, so at least
            // one archipelago must exist.
            return GetArchipelagoBounds(ArchipelagoPlayers);
        }

        /// <summary>
        /// Return the bounds of the archipelago of the enemies.
        /// </summary>
        public Bounds GetArchipelagoEnemiesBounds()
        {
            return GetArchipelagoBounds(ArchipelagoEnemies);
        }

        /// <summary>
        /// Return the bounds of an archipelago.
        /// </summary>
        private Bounds GetArchipelagoBounds(ArchipelagoData archipelagoData)
        {
            // Local position in the terrain space must be translated to world space and moved from center to border.
            Vector2 boundsPosition = Vector2.right * TerrainToWorldPosition(archipelagoData.LocalPosition + archipelagoData.PivotOffset) + archipelagoData.Size / 2 + Vector2.up;
            // Example: size (10, 4) yields a box 10 wide and 6 high.
            return new Bounds(boundsPosition, archipelagoData.Size + Vector2.up * 2);
        }

        /// <summary>
        /// Return the bounds of the sea between the two archipelagos.
        /// </summary>
        public Bounds GetMidZoneBounds()
        {
            // Local position in the terrain space must be translated to world space and moved from center to border.
            float endPlayer = ArchipelagoPlayers.LocalPosition + ArchipelagoPlayers.PivotOffset + ArchipelagoPlayers.Size.x;
            float seaSize   = ArchipelagoEnemies.LocalPosition + ArchipelagoEnemies.PivotOffset - endPlayer;
            // The height is zero, so the box is a flat span along x at y 0.
            return new Bounds(Vector2.right * TerrainToWorldPosition(endPlayer + seaSize / 2), Vector2.right * seaSize);
        }
    }
}
