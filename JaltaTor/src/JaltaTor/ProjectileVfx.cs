/*
 * Asset holding four prefab lists for a projectile's effects: trail, tap, air and ground.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace JaltaTor
{
    /// <summary>
    /// Contain projectile Vfx settings.
    /// </summary>
    [CreateAssetMenu(fileName = "ProjectileVfx", menuName = "Data/Weapon/ProjectileVfx", order = 0)]
    public class ProjectileVfx : ScriptableObject
    {
        /// <summary>
        /// FormerlySerializedAs lets assets saved under the older field names still load into the
        /// renamed fields. The air list accepts two earlier names.
        /// </summary>
        [FormerlySerializedAs("_trailList")] [SerializeField]
        private List<GameObject> _trail = new List<GameObject>();

        [FormerlySerializedAs("_specificTapList")] [SerializeField]
        private List<GameObject> _tap = new List<GameObject>();

        [FormerlySerializedAs("_explosionInAir")] [FormerlySerializedAs("_explosion")] [SerializeField]
        private List<GameObject> _air = new List<GameObject>();

        [SerializeField]
        private List<GameObject> _ground = new List<GameObject>();

        /// <summary>
        /// Each property returns the stored list itself, not a copy.
        /// </summary>
        public List<GameObject> Trail => _trail;
        public List<GameObject> Tap => _tap;
        public List<GameObject> Air => _air;
        public List<GameObject> Ground => _ground;
    }
}
