/*
 * Asset holding a list of explosion prefabs. The list starts empty, and the property returns the
 * stored list itself, so callers that modify it change the asset's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Contain explosion Vfx settings.
    /// </summary>
    [CreateAssetMenu(fileName = "ExplosionVfx", menuName = "Data/Weapon/ExplosionVfx", order = 0)]
    public class ExplosionVfx : ScriptableObject
    {
        [SerializeField]
        private List<GameObject> _explosion = new List<GameObject>();

        public List<GameObject> Explosion => _explosion;
    }
}
