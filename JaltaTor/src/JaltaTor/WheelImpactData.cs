/*
 * Asset holding the distance for a wheel impact.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "WheelImpactData", menuName = "Data/Weapon/ImpactData/Wheel", order = 1)]
    public class WheelImpactData : ImpactData
    {
        private const float MIN_DISTANCE = 0;

        [SerializeField]    
        private float _distance;
        
        public float Distance => _distance;

        /// <summary>
        /// Raises a negative distance to 0 when it is edited in the Inspector; 0 itself is allowed.
        /// </summary>
        private void OnValidate()
        {
            if (_distance < MIN_DISTANCE)
            {
                _distance = MIN_DISTANCE;
            }
        }
    }
}
