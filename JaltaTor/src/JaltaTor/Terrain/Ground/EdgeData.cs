/*
 * Immutable serializable description of one edge of an island surface. IslandData reads RealSize.x
 * as the edge's horizontal extent, RealSize.y as a slope's rise, LocalPosition.x as its left end
 * and LocalPosition.y as its upper height.
 */
using UnityEngine;
using System;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public struct EdgeData
    {
        [SerializeField, HideInInspector]
        private SlopeType _slopeType;
        [SerializeField, HideInInspector]
        private int _length;
        [SerializeField, HideInInspector]
        private Vector2Int _position;
        [SerializeField, HideInInspector]
        private Vector2 _realSize;
        [SerializeField, HideInInspector]
        private Vector2 _localPosition;

        public EdgeData(SlopeType slopeType, int length, Vector2Int position, Vector2 realSize, Vector2 localPosition)
        {
            _slopeType = slopeType;
            _length = length;
            _position = position;
            _realSize = realSize;
            _localPosition = localPosition;
        }

        public SlopeType SlopeType => _slopeType;
        public int Length => _length;
        public Vector2Int Position => _position;
        public Vector2 RealSize => _realSize;
        public Vector2 LocalPosition => _localPosition;
        /// <summary>
        /// Only SlopeUp and SlopeDown count as slopes. IslandData treats every other SlopeType,
        /// Flat included, as level ground at LocalPosition.y.
        /// </summary>
        public bool IsSlope => _slopeType == SlopeType.SlopeUp || _slopeType == SlopeType.SlopeDown;
    }
}
