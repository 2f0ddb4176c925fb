/*
 * Immutable serializable record of one generated platform: its integer length, a single float
 * local position, its size and its height.
 */
using UnityEngine;
using System;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public class PlatformData
    {
        [SerializeField, HideInInspector]
        private int _length;
        [SerializeField, HideInInspector]
        private float _localPosition;
        [SerializeField, HideInInspector]
        private Vector2 _size;
        [SerializeField, HideInInspector]
        private float _height;

        /// <summary>
        /// This is a class, unlike EdgeData, so a PlatformData passed around is shared by reference
        /// rather than copied.
        /// </summary>
        public PlatformData(int length, float localPosition, Vector2 size, float height)
        {
            _length = length;
            _localPosition = localPosition;
            _size = size;
            _height = height;
        }

        public int Length => _length;
        public float LocalPosition => _localPosition;
        public Vector2 Size => _size;
        public float Height => _height;
    }
}
