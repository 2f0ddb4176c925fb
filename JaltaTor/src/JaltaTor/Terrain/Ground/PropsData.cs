/*
 * Serializable, inspector-editable description of a kind of prop: the prefab to spawn, a
 * spawn-rate range, a root size and a sorting value. Unlike the ground records, its fields are
 * visible in the inspector, and code reads them only through getters.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Ground
{
    [System.Serializable]
    public struct PropsData
    {
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private RangeFloat _spawnRate;
        [SerializeField]
        private float _rootSize;
        [SerializeField]
        private int _sorting;

        public PropsData(GameObject prefab, RangeFloat spawnRate, float rootSize, int sorting)
        {
            _prefab = prefab;
            _spawnRate = spawnRate;
            _rootSize = rootSize;
            _sorting = sorting;
        }

        public GameObject Prefab => _prefab;
        public RangeFloat SpawnRate => _spawnRate;
        public float RootSize => _rootSize;
        public int Sorting => _sorting;
    }
}
