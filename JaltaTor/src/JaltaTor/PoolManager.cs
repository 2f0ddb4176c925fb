using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Holds the named pools. Pooled objects live under this object, so battle setup can reach
    /// their renderers through it.
    /// </summary>
    public class PoolManager : Singleton<PoolManager>
    {
        private List<PoolLeader> _pools = new List<PoolLeader>();

        public void AddPool(PoolLeader pool)
        {
            _pools.Add(pool);
        }

        /// <summary>
        /// Several characters may add a pool under the same name; index picks among them in the
        /// order they were added. Null when there is no such pool.
        /// </summary>
        public PoolLeader GetPoolByName(string poolName, int index = 0)
        {
            List<PoolLeader> pools = _pools.FindAll(p => p.Name == poolName);
            return index < pools.Count ? pools[index] : null;
        }
    }
}
