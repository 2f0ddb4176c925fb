/*
 * Keeps the list of live physics objects, which doubles as the registration check that
 * PhysicObjectBehaviour consults before acting. It also decides whether everything in the scene
 * has come to rest. Entries are matched only by the GameObject instance ID.
 */
using System.Collections.Generic;
using JaltaTor.Terrain.Coins;
using UnityEngine;

namespace JaltaTor.Physics
{
    public class PhysicObjectItem
    {
        /// <summary>
        /// Name of the root GameObject, stored when the object registers.
        /// </summary>
        public string InstanceID { get; set; }
        public int GoID { get; set; }
        public Rigidbody2D Rb { get; set; }
    }

    public class PhysicObjectsManager : Singleton<PhysicObjectsManager>
    {
        private List<PhysicObjectItem> _physicObjects = new List<PhysicObjectItem>();

        /// <summary>
        /// No duplicate check is made: registering twice adds two entries, and Unregister removes
        /// only the first match, so IsRegistered stays true until both are removed.
        /// </summary>
        public void Register(PhysicObjectBehaviour physicObject)
        {
            var go = physicObject.gameObject;
            int goid = go.GetInstanceID();
            string instanceID = go.transform.root.gameObject.name;
            var item = new PhysicObjectItem()
            {
                InstanceID = instanceID,
                GoID = goid,
                Rb = go.GetComponent<Rigidbody2D>()
            };
            _physicObjects.Add(item);
        }
        public void Unregister(PhysicObjectBehaviour physicObject)
        {
            var go = physicObject.gameObject;
            int poGOID = go.GetInstanceID();
            var col = _physicObjects.Find(p => p.GoID == poGOID);
            if (col != null)
            {
                _physicObjects.Remove(col);
            }
        }

        public bool IsRegistered(PhysicObjectBehaviour physicObject)
        {
            var go = physicObject.gameObject;
            int poGOID = go.GetInstanceID();
            var snap = _physicObjects.Find(p => p.GoID == poGOID);
            return snap != null;
        }

        /// <summary>
        /// Scans projectiles, registered objects, active simulated enemies and active players. A
        /// body counts as moving only when it is awake and faster than 0.05. Any coin token that is
        /// null or Moving also gives false. Every list is scanned in full, with no early return.
        /// </summary>
        public bool AreAllPhysicalObjectsASleep()
        {

            bool snap = true;
            foreach (var projectile in Singleton<ProjectileManager>.Instance.refProjectiles)
            {
                if (!projectile.Rigidbody.IsSleeping())
                {
                    if (projectile.Rigidbody.velocity.magnitude > 0.05f)
                    {
                        snap = false;


                    }
                }
            }
            foreach (var po in _physicObjects)
            {
                if (po.Rb != null)
                {
                    if (!po.Rb.IsSleeping())
                    {
                        if (po.Rb.velocity.magnitude > 0.05f)
                        {
                            snap = false;


                        }
                    }
                }
            }
            foreach (var enemyInstance in Singleton<EnemyManager>.Instance.GetAll())
            {
                if (enemyInstance.IsActive)
                {
                    if (enemyInstance.physicBehaviour.RigidBody.simulated)
                    {
                        if (!enemyInstance.physicBehaviour.RigidBody.IsSleeping())
                        {
                            if (enemyInstance.physicBehaviour.RigidBody.velocity.magnitude > 0.05f)
                            {
                                snap = false;


                            }
                        }
                    }
                }
            }
            foreach (var player in Singleton<PlayerManager>.Instance.GetAll())
            {
                if (player.IsActive)
                {
                    if (player.physicBehaviour.RigidBody.simulated)
                    {
                        if (!player.physicBehaviour.RigidBody.IsSleeping())
                        {
                            if (player.physicBehaviour.RigidBody.velocity.magnitude > 0.05f)
                            {
                                snap = false;


                            }
                        }
                    }
                }
            }
            foreach (var token in FlyingCoinsGenerator.Instance._token)
            {
                if (token == null || token.Moving)
                {
                    snap = false;
                }

            }
            return (snap);
        }
    }
}
