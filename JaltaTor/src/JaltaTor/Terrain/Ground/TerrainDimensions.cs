using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    /// <summary>
    /// Dimensions of the ground surfaces of terrains.
    /// </summary>
    [CreateAssetMenu(fileName = "TerrainDimensions", menuName = "Data/Terrain/Ground/Dimensions", order = 0)]
    public class TerrainDimensions : ScriptableObject
    {
        [SerializeField] private float _flatLength = 1;
        [SerializeField] private float _slopeLength = 1;
        [SerializeField] private float _slopeAngle = 45;
        [SerializeField] private float _platformThickness = 0.5f;

        /// <summary>
        /// Flat surface length. Min 0.1f.
        /// </summary>
        public float FlatLength => _flatLength;

        /// <summary>
        /// Upgrade or downgrade surface length. Min 0.1f.
        /// </summary>
        public float SlopeLength => _slopeLength;

        /// <summary>
        /// Angle of the upgrade or downgrade surface. From 10 to 90 degrees (clamped).
        /// </summary>
        public float SlopeAngle => _slopeAngle;

        /// <summary>
        /// Thickness of the two bottom surfaces. Min 0.1f.
        /// </summary>
        public float PlatformThickness => _platformThickness;

        /// <summary>
        /// Check limits.
        /// </summary>
        private void OnValidate()
        {
            // OnValidate runs only when values change in the editor, so these minimums are not
            // enforced for values set any other way.
            if (_flatLength < 0.1f)
            {
                _flatLength = 0.1f;
            }
            if (_slopeLength < 0.1f)
            {
                _slopeLength = 0.1f;
            }
            // Keeps the slope angle between 10 and 90 degrees. The low bound prevents near-flat
            // slopes, and the high bound stops at vertical.
            if (_slopeAngle < 10)
            {
                _slopeAngle = 10;
            }
            if (_slopeAngle > 90)
            {
                _slopeAngle = 90;
            }
            if (_platformThickness < 0.1f)
            {
                _platformThickness = 0.1f;
            }
        }
    }
}
