/*
 * Stores tuning for a tap ability that splits a projectile into pieces: piece count and splash
 * radius, cluster type, spread angle range, shot power, lifetime and whether the camera follows.
 * It extends the shared damage-factor base and adds its own Inspector clamps.
 */
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Tap ability data for Cluster projectile.
    /// </summary>
    [CreateAssetMenu(fileName = "ClusterTapAbilityData", menuName = "Data/Weapon/TapAbilityData/Cluster", order = 1)]
    public class ClusterTapAbilityData : TapAbilityData
    {
        private const int MIN_PIECES_NUMBER = 2;
        private const float MIN_PIECE_SPLASH_RADIUS = 0;
       
        [Header("Cluster")]
        
        [SerializeField]
        private int _piecesNumber = MIN_PIECES_NUMBER;

        [SerializeField]
        private float _pieceSplashRadius;

        [SerializeField]
        private EClusterType _clusterType;

        [SerializeField]
        private float _spreadAngleMin;

        [SerializeField]
        private float _spreadAngleMax;

        [SerializeField]
        private float _shotPower;

        [SerializeField]
        private bool _cameraFollow = true;

        [SerializeField]
        private float _maxLifeTime;

        public int PiecesNumber => _piecesNumber;

        public float PieceSplashRadius => _pieceSplashRadius;

        public EClusterType ClusterType => _clusterType;

        public float SpreadAngleMin => _spreadAngleMin;

        public float SpreadAngleMax => _spreadAngleMax;

        public float ShotPower => _shotPower;
        
        public float MaxLifeTime => _maxLifeTime;

        public bool CameraFollow => _cameraFollow;

        /// <summary>
        /// Runs the base clamp on the damage factor first, then enforces at least 2 pieces and a
        /// non-negative splash radius. The spread angles, shot power and lifetime are left as
        /// entered, so a minimum above the maximum is not corrected.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            
            if (_piecesNumber < MIN_PIECES_NUMBER)
            {
                _piecesNumber = MIN_PIECES_NUMBER;
            }

            if (_pieceSplashRadius < MIN_PIECE_SPLASH_RADIUS)
            {
                _pieceSplashRadius = MIN_PIECE_SPLASH_RADIUS;
            }
        }
    }
}
