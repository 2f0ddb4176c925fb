/*
 * Loads Unity asset bundles from the streaming assets folder, caches each opened bundle together
 * with the assets loaded from it, and unloads bundles using the dependency graph from the build
 * manifest. Initialisation must run first, because loading and unloading by name both read
 * dependencies from _manifest. Loads are idempotent: an open bundle or an already loaded asset is
 * reused. Each cached bundle records whether it was requested by name or only pulled in as a
 * dependency, and unloading relies on that flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Data
{
    public class AssetBundleManager : MonoBehaviour
    {
        // MonoBehaviours
        private NetworkWrapper _networkWrapper;

        // Members
        private AssetBundleManifest _manifest;
        /// <summary>
        /// Keyed by bundle name; each value holds the open AssetBundle, its loaded assets by name
        /// and the DirectLoad flag. LoadedBundle is a struct, so a change means storing a new value
        /// under the same key.
        /// </summary>
        private Dictionary<string, LoadedBundle> _loadedBundles = new Dictionary<string, LoadedBundle>();

        // Properties
        public Dictionary<string, LoadedBundle> LoadedBundles => _loadedBundles;

        #region Init
        public void Initialisation()
        {
            InitialisationInternal();
        }

        private void InitialisationInternal()
        {
            if(_networkWrapper == null)
                _networkWrapper = FindObjectOfType<NetworkWrapper>();

            // Runs once, until _manifest is set. The manifest bundle is opened directly rather
            // than through LoadAssetBundleInternal, which needs the manifest it is about to
            // provide. UnloadAssetBundle skips the name "assetbundle", so this bundle stays open.
            if(_manifest == null)
            {
                LoadFromStreamingAsset("AssetBundle", true);
                LoadAsset("AssetBundle", "AssetBundleManifest");

                _manifest = GetAsset<AssetBundleManifest>("AssetBundle", "AssetBundleManifest");
            }
        }
        #endregion

        #region Load

        public void LoadAssetBundle(string assetBundleName)
        {
            Check.IsTrue(!string.IsNullOrEmpty(assetBundleName), "AssetBundle name cannot be empty!");

            LoadAssetBundleInternal(assetBundleName);
        }
        public void LoadAsset(string assetBundleName, string assetName)
        {
            Check.IsTrue(!string.IsNullOrEmpty(assetBundleName), "AssetBundle name cannot be empty!");
            Check.IsTrue(!string.IsNullOrEmpty(assetName), "Asset name cannot be empty!");
            Check.IsTrue(IsAssetBundleLoaded(assetBundleName), $"Cannot load the asset \"{assetName}\" because the asset bundle \"{assetBundleName}\" is unloaded!");

            LoadAssetInternal(assetBundleName, assetName);
        }
        #endregion

        #region Get
        /// <summary>
        /// Only reads the cache and never loads, so the bundle and asset must already have gone
        /// through LoadAssetBundle and LoadAsset.
        /// </summary>
        public T GetAsset<T>(string assetBundleName, string assetName) where T : Object
        {
            Check.IsTrue(!string.IsNullOrEmpty(assetBundleName), "AssetBundle name cannot be empty!");
            Check.IsTrue(!string.IsNullOrEmpty(assetName), "Asset name cannot be empty!");
            Check.IsTrue(IsAssetBundleLoaded(assetBundleName), $"Cannot get the asset \"{assetName}\" because the asset bundle \"{assetBundleName}\" is unloaded!");
            Check.IsTrue(IsAssetLoaded(assetBundleName, assetName), $"You must load the asset \"{assetName}\" in the asset bundle \"{assetBundleName}\" before get it!");

            // The as cast gives null when the cached object is not a T.
            T asset = _loadedBundles[assetBundleName].Objects[assetName] as T;
            Check.IsTrue(asset != null, $"There is no asset of type {typeof(T)} with name \"{assetName}\" in \"{assetBundleName}\"");

            return asset;
        }

        public string[] GetAllScenePaths(string assetBundleName)
        {
            Check.IsTrue(!string.IsNullOrEmpty(assetBundleName), "AssetBundle name cannot be empty!");
            Check.IsTrue(IsAssetBundleLoaded(assetBundleName), $"Cannot get all scene paths of the asset bundle \"{assetBundleName}\" because it is unloaded!");

            return _loadedBundles[assetBundleName].Bundle.GetAllScenePaths();
        }
        #endregion

        #region Checks
        private bool IsAssetBundleLoaded(string assetBundleName)
        {
            return _loadedBundles.ContainsKey(assetBundleName);
        }

        /// <summary>
        /// The bundle must be a key of _loadedBundles, or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private bool IsAssetLoaded(string assetBundleName, string assetName)
        {
            return _loadedBundles[assetBundleName].Objects.ContainsKey(assetName);
        }
        #endregion

        #region Loads_Internal
        /// <summary>
        /// The requested bundle is opened as a direct load. Every bundle the manifest lists as a
        /// dependency, whether direct or indirect, is opened as a non-direct load.
        /// </summary>
        private void LoadAssetBundleInternal(string assetBundleName)
        {
            Check.IsTrue(_manifest != null, "Manifest cannot be null!");

            string[] dependencies = _manifest.GetAllDependencies(assetBundleName);
            LoadFromStreamingAsset(assetBundleName, true);

            for(int i = 0; i < dependencies.Length; i++)
            {
                LoadFromStreamingAsset(dependencies[i], false);
            }
        }

        private void LoadFromStreamingAsset(string assetBundleName, bool directLoad)
        {
            // An open bundle is never reopened. A direct request only promotes the flag to true,
            // and a dependency request never clears it.
            if(IsAssetBundleLoaded(assetBundleName))
            {
                if(directLoad && !_loadedBundles[assetBundleName].DirectLoad)
                    _loadedBundles[assetBundleName] = _loadedBundles[assetBundleName].SetDirectLoad(true);

                return;
            }

            // Looks for the file at <streamingAssetsPath>/AssetBundle/<name>.
            AssetBundle newBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/AssetBundle/" + assetBundleName);

            Check.IsTrue(newBundle != null, $"Can\'t get the asset bundle \"{assetBundleName}\" from streamingAssets!");

            _loadedBundles.Add(assetBundleName, new LoadedBundle(newBundle, directLoad));
        }

        /// <summary>
        /// Assets are cached under the requested name, which is the key GetAsset later uses. A
        /// repeated request returns early.
        /// </summary>
        private void LoadAssetInternal(string assetBundleName, string assetName)
        {
            if(IsAssetLoaded(assetBundleName, assetName)) return;

            Object newAsset = _loadedBundles[assetBundleName].Bundle.LoadAsset(assetName);
            Check.IsTrue(newAsset != null, $"There is no asset with name \"{assetName}\" in \"{assetBundleName}\"");

            _loadedBundles[assetBundleName].Objects.Add(assetName, newAsset);
        }
        #endregion

        #region Unload
        /// <summary>
        /// Releases the named bundles plus any dependencies that nothing else needs, in two passes.
        /// Pass one takes each name that is open, is not the manifest bundle and is marked
        /// DirectLoad; it clears that flag and queues the bundle with its non-direct dependencies.
        /// Pass two unloads a queued bundle only if no open bundle outside the queue depends on it.
        /// Example: if region_a and region_b both depend on shared, unloading region_a releases
        /// region_a and keeps shared. Returns true only if the first name given was released; an
        /// empty array returns false.
        /// </summary>
        public bool UnloadAssetBundle(params string[] assetBundleNamesToUnload)
        {
            bool levelCleared = false;

            Check.IsTrue(_manifest != null, "Manifest cannot be null!");

            List<string> bundlesToUnload = new List<string>();

            foreach(string name in assetBundleNamesToUnload)
            {
                if(name.ToLower() == "assetbundle" || !IsAssetBundleLoaded(name)) continue;

                if(!_loadedBundles[name].DirectLoad)
                    continue;
                
                _loadedBundles[name] = _loadedBundles[name].SetDirectLoad(false);

                if(!bundlesToUnload.Contains(name))
                    bundlesToUnload.Add(name);

                string[] dependencies = _manifest.GetAllDependencies(name);

                for(int i = 0; i < dependencies.Length; i++)
                {
                    if(bundlesToUnload.Contains(dependencies[i]))
                        continue;

                    if(_loadedBundles[dependencies[i]].DirectLoad)
                        continue;

                    bundlesToUnload.Add(dependencies[i]);
                }
            }

            foreach(string nameToUnload in bundlesToUnload)
            {
                bool cannotUnload = false;

                // Only bundles outside the queue can hold a candidate, so queued bundles that
                // depend on each other are released together.
                foreach(string bundleName in _loadedBundles.Keys)
                {
                    if(cannotUnload)
                        break;

                    if(bundlesToUnload.Contains(bundleName))
                        continue;

                    string[] dependencies = _manifest.GetAllDependencies(bundleName);
                    foreach(string dependencyName in dependencies)
                    {
                        if(dependencyName == nameToUnload)
                        {
                            cannotUnload = true;
                            break;
                        }
                    }
                }

                if(cannotUnload)
                    continue;

                // Unload(true) also unloads the objects loaded from the bundle, so assets obtained
                // through GetAsset stop being usable.
                _loadedBundles[nameToUnload].Bundle.Unload(true);
                _loadedBundles.Remove(nameToUnload);

                if(!levelCleared && nameToUnload == assetBundleNamesToUnload[0])
                    levelCleared = true;
            }

            return levelCleared;
        }
        #endregion
    }

    /// <summary>
    /// SetDirectLoad returns a copy that shares the same Objects dictionary, so assets cached
    /// through one copy are seen through any other.
    /// </summary>
    public struct LoadedBundle
    {
        // ###################################################
        // CTR
        // ###################################################

        public LoadedBundle(AssetBundle bundle, bool directLoad)
        {
            Bundle = bundle;
            Objects = new Dictionary<string, Object>();
            DirectLoad = directLoad;
        }

        private LoadedBundle(AssetBundle bundle, Dictionary<string, Object> objects, bool directLoad)
        {
            Bundle = bundle;
            Objects = objects;
            DirectLoad = directLoad;
        }

        // ###################################################
        // Properties
        // ###################################################

        public AssetBundle Bundle { get; }
        public Dictionary<string, Object> Objects { get; }
        public bool DirectLoad { get; }

        // ###################################################
        // Methods
        // ###################################################

        public LoadedBundle SetDirectLoad(bool directLoad)
        {
            return new LoadedBundle(Bundle, Objects, directLoad);
        }
    }
}
