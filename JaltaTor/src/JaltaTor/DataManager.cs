/*
 * Singleton whose SingletonAwake adds asset bundle, save, MemoryData and PlayerData components to
 * its own GameObject, keeping the last two for other code to reach through DataManager.Instance.
 * Those two properties stay null until that awake step has run.
 */
using JaltaTor.Data;

namespace JaltaTor
{
    public class DataManager : Singleton<DataManager>
    {
        private PlayerData _playerData;
        private MemoryData _memoryData;
        
        public PlayerData PlayerData => _playerData;
        public MemoryData MemoryData => _memoryData;

        protected DataManager() : base(true)
        {
        }

        protected override void SingletonAwake()
        {
            //Create All controllers
            gameObject.AddComponent<AssetBundleManager>();
        
            gameObject.AddComponent<SaveController>();

            _memoryData = gameObject.AddComponent<MemoryData>();
        
            _playerData = gameObject.AddComponent<PlayerData>();
        }
    }
}
