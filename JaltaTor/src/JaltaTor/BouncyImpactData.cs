/*
 * Holds the bounce count for a bouncy impact as a menu-created asset and exposes it read-only.
 */
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "BouncyImpactData", menuName = "Data/Weapon/ImpactData/Bouncy", order = 1)]
    public class BouncyImpactData : ImpactData
    {
        private const int MIN_BOUNCE_NUMBER = 1;

        [SerializeField]    
        private int _bounceNumber = 1;
        
        public int BounceNumber => _bounceNumber;

        /// <summary>
        /// Keeps an Inspector-edited count at 1 or more.
        /// </summary>
        private void OnValidate()
        {
            if (_bounceNumber < MIN_BOUNCE_NUMBER)
            {
                _bounceNumber = MIN_BOUNCE_NUMBER;
            }
        }
    }
}
