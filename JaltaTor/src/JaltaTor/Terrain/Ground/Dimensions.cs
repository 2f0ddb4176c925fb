/*
 * Immutable serializable record of ground geometry: a flat width, a slope resolved into horizontal
 * and vertical extents from its length and angle, and a platform thickness.
 */
using System;
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    [Serializable]
    public struct Dimensions
    {
        [SerializeField, HideInInspector]
        private float _flatWidth;
        [SerializeField, HideInInspector]
        private float _slopeHeight;
        [SerializeField, HideInInspector]
        private float _slopeWidth;
        [SerializeField, HideInInspector]
        private float _slopeAngle;
        [SerializeField, HideInInspector]
        private float _platformThickness;
        
        /// <summary>
        /// slopeAngle is in degrees and is converted to radians before Sin and Cos. Example:
        /// slopeLength 2 at 30 degrees gives SlopeHeight 1 and SlopeWidth about 1.732. flatLength
        /// is stored unchanged as FlatWidth.
        /// </summary>
        public Dimensions(float flatLength, float slopeLength, float slopeAngle, float platformThickness)
        {
            _flatWidth = flatLength;
            _slopeHeight = UnityEngine.Mathf.Sin(slopeAngle * UnityEngine.Mathf.Deg2Rad) * slopeLength;
            _slopeWidth = UnityEngine.Mathf.Cos(slopeAngle * UnityEngine.Mathf.Deg2Rad) * slopeLength;
            _slopeAngle = slopeAngle;
            _platformThickness = platformThickness;
        }

        public float FlatWidth => _flatWidth;
        public float SlopeHeight => _slopeHeight;
        public float SlopeWidth => _slopeWidth;
        public float SlopeAngle => _slopeAngle;
        public float PlatformThickness => _platformThickness;
    }
}
