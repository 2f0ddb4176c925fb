/*
 * Abstract base for tap ability assets, holding a damage factor that cannot drop below 1.
 */
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Base tap ability data class.
    /// </summary> 
    public abstract class TapAbilityData : ScriptableObject
    {
        private const float MIN_DAMAGE_FACTOR = 1;

        [SerializeField]
        private float _damageFactor = MIN_DAMAGE_FACTOR;

        public float DamageFactor => _damageFactor;

        /// <summary>
        /// Virtual so that each subclass adds its own clamps after calling this one.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (_damageFactor < MIN_DAMAGE_FACTOR)
            {
                _damageFactor = MIN_DAMAGE_FACTOR;
            }
        }
    }
}
