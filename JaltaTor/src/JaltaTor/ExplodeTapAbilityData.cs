/*
 * Tap ability data for an explosion, adding a splash radius factor to the inherited damage factor.
 */
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Tap ability data for Explode projectile.
    /// </summary>
    [CreateAssetMenu(fileName = "ExplodeTapAbilityData", menuName = "Data/Weapon/TapAbilityData/Explode", order = 1)]
    public class ExplodeTapAbilityData : TapAbilityData
    {
        private const float MIN_SPLASH_RADIUS_FACTOR = 1;

        [Header("Explode")]
        [SerializeField]
        private float _splashRadiusFactor = MIN_SPLASH_RADIUS_FACTOR;

        public float SplashRadiusFactor => _splashRadiusFactor;

        /// <summary>
        /// After the base damage-factor clamp, raises any factor below 1 to 1, so a value of 0.5
        /// entered in the Inspector becomes 1.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            
            if (_splashRadiusFactor < MIN_SPLASH_RADIUS_FACTOR)
            {
                _splashRadiusFactor = MIN_SPLASH_RADIUS_FACTOR;
            }
        }
    }
}
