/*
 * Tap ability data for an impulse: its force, its direction choice and whether the camera follows,
 * on top of the inherited damage factor.
 */
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Tap ability data for Impulse projectile.
    /// </summary>
    [CreateAssetMenu(fileName = "ImpulseTapAbilityData", menuName = "Data/Weapon/TapAbilityData/Impulse", order = 1)]
    public class ImpulseTapAbilityData : TapAbilityData
    {
        /// <summary>
        /// Current is the value a new asset starts with, since it is the first member.
        /// </summary>
        public enum EImpulseDirection
        {
            Current,
            FallDown
        }

        private const float MIN_IMPULSE_FORCE = 1;

        [Header("Impulse")]
        [SerializeField]
        private float _impulseForce = MIN_IMPULSE_FORCE;

        [SerializeField]
        private EImpulseDirection _impulseDirection;

        [SerializeField]
        private bool _cameraFollow = true;

        public float ImpulseForce => _impulseForce;

        public EImpulseDirection ImpulseDirection => _impulseDirection;

        public bool CameraFollow => _cameraFollow;

        /// <summary>
        /// Applies the base damage-factor clamp first, then raises a force under 1 to 1.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            if (_impulseForce < MIN_IMPULSE_FORCE)
            {
                _impulseForce = MIN_IMPULSE_FORCE;
            }
        }
    }
}
