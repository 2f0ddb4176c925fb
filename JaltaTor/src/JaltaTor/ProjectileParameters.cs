/*
 * Asset with the core shot settings of a weapon's projectiles: shot power, speed multiplier,
 * count, rate, angle shift, damage and splash radius. Field defaults equal the lower limits, so a
 * new asset already satisfies the Inspector clamps in OnValidate.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "ProjectileParameters", menuName = "Data/Weapon/ProjectileParameters", order = 0)]
    public class ProjectileParameters : ScriptableObject
    {
        private const float MIN_SHOT_POWER = 20;
        private const float MIN_PROJECTILE_SPEED_MULTIPLIER = 0.1f;
        private const float MAX_PROJECTILE_SPEED_MULTIPLIER = 1;
        private const int MIN_PROJECTILE_NUMBER = 1;
        private const float DEFAULT_SHOOT_ANGLE_SHIFT = 1;
        private const float MIN_PROJECTILE_RATE = 0;
        private const float MIN_DAMAGE = 0;
        private const float MIN_SPLASH_RADIUS = 0;

        [SerializeField]
        private float _shotPower = MIN_SHOT_POWER;

        [SerializeField] 
        private float _projectileSpeedMultiplier = MIN_PROJECTILE_SPEED_MULTIPLIER;

        [SerializeField] 
        private int _projectileNumber = MIN_PROJECTILE_NUMBER;

        [SerializeField] 
        private float _projectileRate;
        
        /// <summary>
        /// Unlike the other fields, this value may be negative or any size, because OnValidate
        /// leaves it unchanged.
        /// </summary>
        [SerializeField] 
        private float _shootAngleShift = DEFAULT_SHOOT_ANGLE_SHIFT;
        
        [SerializeField] 
        private float _damage;

        [SerializeField] 
        private float _splashRadius;
        
        public float ShotPower => _shotPower;
        
        public float ProjectileSpeedMultiplier => _projectileSpeedMultiplier;

        public int ProjectileNumber => _projectileNumber;

        public float ProjectileRate => _projectileRate;

        public float ShootAngleShift => _shootAngleShift;

        public float Damage => _damage;
        
        public float SplashRadius => _splashRadius;

        /// <summary>
        /// Clamps each edited value into its allowed range, checked field by field: shot power at
        /// least 20, speed multiplier between 0.1 and 1, at least one projectile, and rate, damage
        /// and splash radius at least 0.
        /// </summary>
        private void OnValidate()
        {
            if (_shotPower < MIN_SHOT_POWER)
            {
                _shotPower = MIN_SHOT_POWER;
            }

            if (_projectileSpeedMultiplier < MIN_PROJECTILE_SPEED_MULTIPLIER)
            {
                _projectileSpeedMultiplier = MIN_PROJECTILE_SPEED_MULTIPLIER;
            }

            // Runs after the lower bound, so a value of 1.5 ends at 1 and 0.05 ends at 0.1.
            if (_projectileSpeedMultiplier > MAX_PROJECTILE_SPEED_MULTIPLIER)
            {
                _projectileSpeedMultiplier = MAX_PROJECTILE_SPEED_MULTIPLIER;
            }

            if (_projectileNumber < MIN_PROJECTILE_NUMBER)
            {
                _projectileNumber = MIN_PROJECTILE_NUMBER;
            }
            
            if (_projectileRate < MIN_PROJECTILE_RATE)
            {
                _projectileRate = MIN_PROJECTILE_RATE;
            }

            if (_damage < MIN_DAMAGE)
            {
                _damage = MIN_DAMAGE;
            }

            if (_splashRadius < MIN_SPLASH_RADIUS)
            {
                _splashRadius = MIN_SPLASH_RADIUS;
            }
        }
    }
}
