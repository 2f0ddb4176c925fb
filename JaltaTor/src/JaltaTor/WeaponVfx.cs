/*
 * Asset referencing two gun effect prefabs, one for charging and one for the shot. Nothing here
 * checks that either is assigned, and the properties return the references as stored.
 */
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Contain gun Vfx settings.
    /// </summary>
    [CreateAssetMenu(fileName = "WeaponVfx", menuName = "Data/Weapon/WeaponVfx", order = 0)]
    public class WeaponVfx : ScriptableObject
    {
        [SerializeField]
        private GameObject _chargingVfx;

        [SerializeField]
        private GameObject _shootVfx;

        public GameObject ChargingVfx => _chargingVfx;

        public GameObject ShootVfx => _shootVfx;
    }
}
