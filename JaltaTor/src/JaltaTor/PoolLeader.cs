using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// One named pool: count instances of each prefab, made up front under the PoolManager and
    /// turned off. An object is free while it is inactive; its PoolChild turns it off and puts it
    /// back under the PoolManager when it returns. A pool that runs dry makes one more.
    /// </summary>
    public class PoolLeader
    {
        public string Name { get; private set; }

        private List<GameObject> _prefabs;
        private List<List<GameObject>> _items = new List<List<GameObject>>();
        private Pool _pool;

        public PoolLeader(string name, List<GameObject> prefabs, int count)
        {
            Name = name;
            _prefabs = prefabs;
            // A timer of -1: objects stay out until their user returns them.
            _pool = new Pool(Singleton<PoolManager>.Instance.transform, -1);
            for (int i = 0; i < prefabs.Count; i++)
            {
                _items.Add(new List<GameObject>());
                for (int j = 0; j < count; j++)
                {
                    CreateItem(i);
                }
            }
        }

        /// <summary>
        /// A free object of the given prefab, or of a random one when prefabIndex is negative.
        /// </summary>
        public GameObject GetItem(bool active, int prefabIndex = -1)
        {
            if (prefabIndex < 0)
            {
                prefabIndex = Random.Range(0, _prefabs.Count);
            }
            GameObject item = _items[prefabIndex].Find(i => !i.activeSelf);
            if (item == null)
            {
                item = CreateItem(prefabIndex);
            }
            item.SetActive(active);
            return item;
        }

        private GameObject CreateItem(int prefabIndex)
        {
            GameObject item = Object.Instantiate(_prefabs[prefabIndex], _pool.PoolParent);
            // Turned off before it gets its PoolChild, so the child's return timer starts on the
            // first hand-out.
            item.SetActive(false);
            item.AddComponent<PoolChild>().Pool = _pool;
            _items[prefabIndex].Add(item);
            return item;
        }
    }
}
