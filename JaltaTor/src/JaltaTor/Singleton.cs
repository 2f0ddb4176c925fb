using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Base of the game's managers: one live instance of T at a time, reached through Instance.
    /// Instance takes the registered one, else one found in the scene, else makes a GameObject
    /// named after T carrying it, so managers no scene holds are made on first use. A persistent
    /// singleton (constructed with true) is kept across scene loads. A destroyed instance compares
    /// equal to null, so the next Instance finds or makes a new one.
    /// Subclasses do their set-up in SingletonAwake; the base Awake registers the instance first,
    /// and a second instance destroys itself without running it.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        private readonly bool _persistent;

        protected Singleton() : this(false)
        {
        }

        protected Singleton(bool persistent)
        {
            _persistent = persistent;
        }

        /// <summary>
        /// True while a live instance is registered; never makes one.
        /// </summary>
        public static bool IsInstantiated => _instance != null;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        // Awake (inside AddComponent) registers it.
                        new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }

            _instance = this as T;
            if (_persistent)
            {
                DontDestroyOnLoad(gameObject);
            }
            SingletonAwake();
        }

        protected virtual void SingletonAwake()
        {
        }
    }
}
