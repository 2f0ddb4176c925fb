/*
 * Asset of sticky-impact settings: an activation delay, fire power, a spread angle range, and the
 * count, damage, radius and speed multiplier of projectiles, plus a scale factor and an inflate
 * time. All values are read through read-only properties, and OnValidate is the only code that
 * changes them.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "StickyImpactData", menuName = "Data/Weapon/ImpactData/Sticky", order = 1)]
    public class StickyImpactData : ImpactData
    {
        private const float MIN_TIME_TO_ACTIVATE = 0;
        private const float MIN_FIRE_POWER = 1;
        private const int MIN_PROJECTILE_NUMBER = 2;
        private const float MIN_PROJECTILE_DAMAGE = 1;
        private const float MIN_PROJECTILE_RADIUS = 0;
        private const float MIN_PROJECTILE_SPEED_MULTIPLIER = 0.1f;
        private const float MAX_PROJECTILE_SPEED_MULTIPLIER = 10f;

        /// <summary>
        /// These are defaults only, because OnValidate places no limits on the scale factor or
        /// inflate time.
        /// </summary>
        private const float DEFAULT_SCALE = 1f;
        private const float DEFAULT_INFLATE_TIME = 0f;
        
        [SerializeField]    
        private float _timeToActivate;

        [SerializeField]    
        private float _firePower = MIN_FIRE_POWER;

        [SerializeField] 
        private float _spreadAngleMin;

        [SerializeField]
        private float _spreadAngleMax;

        /// <summary>
        /// Starts at the minimum of 2 that OnValidate enforces, so a fresh asset needs no
        /// correction. The damage and speed multiplier defaults follow the same pattern.
        /// </summary>
        [SerializeField] 
        private int _projectileNumber = MIN_PROJECTILE_NUMBER;
        
        [SerializeField]
        private float _projectileDamage = MIN_PROJECTILE_DAMAGE;

        [SerializeField] 
        private float _projectileRadius;

        [SerializeField] 
        private float _projectileSpeedMultiplier = MIN_PROJECTILE_SPEED_MULTIPLIER;

        [SerializeField] 
        private float _scaleFactor = DEFAULT_SCALE;

        [SerializeField]
        private float _inflateTime = DEFAULT_INFLATE_TIME;

        public float TimeToActivate => _timeToActivate;

        public float FirePower => _firePower;

        public float SpreadAngleMin => _spreadAngleMin;
        
        public float SpreadAngleMax => _spreadAngleMax;

        public int ProjectileNumber => _projectileNumber;
        
        public float ProjectileDamage => _projectileDamage;
        
        public float ProjectileRadius => _projectileRadius;

        public float ProjectileSpeedMultiplier => _projectileSpeedMultiplier;

        /// <summary>
        /// Exposes _scaleFactor under a different name.
        /// </summary>
        public float ProjectileScaler => _scaleFactor;

        public float InflateTime => _inflateTime;

        /// <summary>
        /// Clamps Inspector edits: delay and radius at least 0, fire power and damage at least 1,
        /// at least 2 projectiles, and speed multiplier between 0.1 and 10. The spread angles are
        /// not checked, so the minimum may exceed the maximum.
        /// </summary>
        private void OnValidate()
        {
            if (_timeToActivate < MIN_TIME_TO_ACTIVATE)
            {
                _timeToActivate = MIN_TIME_TO_ACTIVATE;
            }
            
            if (_firePower < MIN_FIRE_POWER)
            {
                _firePower = MIN_FIRE_POWER;
            }

            if (_projectileNumber < MIN_PROJECTILE_NUMBER)
            {
                _projectileNumber = MIN_PROJECTILE_NUMBER;
            }
            
            if (_projectileDamage < MIN_PROJECTILE_DAMAGE)
            {
                _projectileDamage = MIN_PROJECTILE_DAMAGE;
            }
            
            if (_projectileRadius < MIN_PROJECTILE_RADIUS)
            {
                _projectileRadius = MIN_PROJECTILE_RADIUS;
            }

            if (_projectileSpeedMultiplier < MIN_PROJECTILE_SPEED_MULTIPLIER)
            {
                _projectileSpeedMultiplier = MIN_PROJECTILE_SPEED_MULTIPLIER;
            }

            // Applies the upper clamp after the lower one, so 12 becomes 10 and 0 becomes 0.1.
            if (_projectileSpeedMultiplier > MAX_PROJECTILE_SPEED_MULTIPLIER)
            {
                _projectileSpeedMultiplier = MAX_PROJECTILE_SPEED_MULTIPLIER;
            }
        }
    }
}
