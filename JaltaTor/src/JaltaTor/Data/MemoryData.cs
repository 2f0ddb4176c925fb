/*
 * Loads the asset bundles each phase of the game needs (startup, menu, battle, enemies, fonts,
 * regions) through the AssetBundleManager on the same GameObject, and offers typed getters for the
 * assets in them. Each loader is a coroutine that opens fixed bundle names and caches fixed asset
 * names. Each getter reads one such pair back, so it works only after a loader covering that pair
 * has run. Bundle names for the current region, character and controller are built from
 * SaveController's SaveData on each use. Character and region requests are reference-counted in
 * two dictionaries.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using JaltaTor.Shop;
using JaltaTor.Terrain.Coins;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JaltaTor.Data
{
    public class MemoryData : MonoBehaviour
    {
        private AssetBundleManager _assetBundleManager;
        private SaveController _saveController;

        private Dictionary<string, int> characterWanted = new Dictionary<string, int>();
        private Dictionary<string, int> regionWanted = new Dictionary<string, int>();

        /// <summary>
        /// Both components are read from this GameObject, so they must be attached to it, and Awake
        /// must run before any loader is used.
        /// </summary>
        private void Awake()
        {
            _assetBundleManager = gameObject.GetComponent<AssetBundleManager>();
            _saveController = gameObject.GetComponent<SaveController>();
        }

        public void Initialisation(Action onReady, Action<float> onProgress = null)
        {
            StartCoroutine(InitialisationInternal(onReady, onProgress));
        }
        /// <summary>
        /// Runs in seven stages, each reporting progress as step/7, from 1/7 ≈ 0.14 up to 7/7 =
        /// 1.0. It yields a frame only after a progress report. When onProgress is null nothing
        /// yields, so the whole sequence, onReady included, finishes inside the StartCoroutine call
        /// in Initialisation.
        /// </summary>
        IEnumerator InitialisationInternal(Action onReady, Action<float> onProgress)
        {
            int stepNumber = 7;

            // Must come first because it opens the manifest that every LoadAssetBundle call below
            // reads dependencies from.
            _assetBundleManager.Initialisation();

            if(onProgress != null)
            {
                onProgress(1 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("main_bundle");
            _assetBundleManager.LoadAsset("main_bundle", "GameSceneDatabase");
            _assetBundleManager.LoadAsset("main_bundle", "GameStateDatabase");
            _assetBundleManager.LoadAsset("main_bundle", "Font Linker");
            _assetBundleManager.LoadAsset("main_bundle", "ProgressionDatabase");

            if(onProgress != null)
            {
                onProgress(2 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("rewardbox");
            _assetBundleManager.LoadAsset("rewardbox", "RewardBoxDatabase");

            if(onProgress != null)
            {
                onProgress(3 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("sound");
            _assetBundleManager.LoadAsset("sound", "SoundDatabase");

            if(onProgress != null)
            {
                onProgress(4 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("regions");
            _assetBundleManager.LoadAsset("regions", "RegionDatabase");

            // CharacterDatabase loaded here is what LoadMenuDataInternal iterates, so menu loading
            // depends on this stage.
            _assetBundleManager.LoadAssetBundle("characters");
            _assetBundleManager.LoadAsset("characters", "CharacterDatabase");

            _assetBundleManager.LoadAssetBundle("tutorial");
            _assetBundleManager.LoadAsset("tutorial", "Tutorial");
            _assetBundleManager.LoadAsset("tutorial", "UITuto");
            _assetBundleManager.LoadAsset("tutorial", "UIHelpGesture");
            _assetBundleManager.LoadAsset("tutorial", "TriggerTap");
            _assetBundleManager.LoadAsset("tutorial", "TriggerToken");

            _assetBundleManager.LoadAssetBundle("camera");
            _assetBundleManager.LoadAsset("camera", "CameraParameters");
            _assetBundleManager.LoadAsset("camera", "CameraMenuParameters");

            if(onProgress != null)
            {
                onProgress(5 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("currencies");
            _assetBundleManager.LoadAsset("currencies", "SpecialCurrenciesDatabase");

            if(onProgress != null)
            {
                onProgress(6 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("game_intro_scene");

            if(onProgress != null)
            {
                onProgress(7 / (float)stepNumber);
                yield return null;
            }

            onReady?.Invoke();
        }

        public ProgressionDatabase GetProgressionDatabase()
        {
            return _assetBundleManager.GetAsset<ProgressionDatabase>("main_bundle", "ProgressionDatabase");
        }

        public void LoadBattleData(Action onReady, Action<float> onProgress = null)
        {
            StartCoroutine(LoadBattleDataInternal(onReady, onProgress));
        }
        /// <summary>
        /// Yields one frame between groups whether or not onProgress is given, and never calls
        /// onProgress. The region, region scene, character and controller bundle names are read
        /// from SaveData at the moment each line runs.
        /// </summary>
        IEnumerator LoadBattleDataInternal(Action onReady, Action<float> onProgress)
        {
            _assetBundleManager.LoadAssetBundle("battle_generic");
            _assetBundleManager.LoadAsset("battle_generic", "FlyingCoinsParameters");
            _assetBundleManager.LoadAsset("battle_generic", "FishPrefab");

            yield return null;

            // This resolves to region_<RegionSelected>. The matching scene bundle
            // region_<RegionSelected>_scenes is opened below with no assets, and
            // GetRegionScenePath later searches it.
            _assetBundleManager.LoadAssetBundle(CurrentRegionBundleName);
            _assetBundleManager.LoadAsset(CurrentRegionBundleName, "DataRegion");

            _assetBundleManager.LoadAssetBundle(CurrentRegionSceneBundleName);

            yield return null;

            _assetBundleManager.LoadAssetBundle(CurrentCharacterBundleName);
            _assetBundleManager.LoadAsset(CurrentCharacterBundleName, "DataCharacter");

            yield return null;

            _assetBundleManager.LoadAssetBundle("vfx");
            _assetBundleManager.LoadAsset("vfx", "Sea_Vfx");

            yield return null;

            // The bundle name is lowercased, but the asset names use ControllerType's string form
            // unchanged. For example, a value printing as Touch gives bundle controller_touch with
            // the assets "Touch Controller", "Touch CM Blends" and "Touch Aiming Parameters".
            _assetBundleManager.LoadAssetBundle(CurrentControllerBundleName);
            _assetBundleManager.LoadAsset(CurrentControllerBundleName, $"{_saveController.SaveData.ControllerType} Controller");
            _assetBundleManager.LoadAsset(CurrentControllerBundleName, $"{_saveController.SaveData.ControllerType} CM Blends");
            _assetBundleManager.LoadAsset(CurrentControllerBundleName, $"{_saveController.SaveData.ControllerType} Aiming Parameters");

            _assetBundleManager.LoadAssetBundle("powerups");
            _assetBundleManager.LoadAsset("powerups", "PowerUpDatabase");

            yield return null;

            _assetBundleManager.LoadAssetBundle("ui_battle");
            _assetBundleManager.LoadAsset("ui_battle", "UIGameDatabase");
            _assetBundleManager.LoadAsset("ui_battle", "Canvas_Ws");

            yield return null;

            onReady?.Invoke();
        }
        public void LoadEnemyData(string[] enemiesSelected, Action onReady, Action<float> onProgress = null)
        {
            StartCoroutine(LoadEnemyDataInternal(enemiesSelected, onReady, onProgress));
        }
        /// <summary>
        /// Opens enemy_&lt;id&gt; and its DataEnemy asset for each id in a single frame, then calls
        /// onReady; onProgress is unused. Repeated ids are harmless because both loads return early
        /// once done.
        /// </summary>
        IEnumerator LoadEnemyDataInternal(string[] ids, Action onReady, Action<float> onProgress)
        {
            foreach(var id in ids)
            {
                _assetBundleManager.LoadAssetBundle("enemy_" + id);
                _assetBundleManager.LoadAsset("enemy_" + id, "DataEnemy");
            }

            onReady?.Invoke();
            yield break;
        }
        public void LoadMenuData(Action onReady, Action<float> onProgress = null)
        {
            StartCoroutine(LoadMenuDataInternal(onReady, onProgress));
        }
        /// <summary>
        /// Runs in four stages reported as step/4 and yields only when onProgress is given, the
        /// same as InitialisationInternal.
        /// </summary>
        IEnumerator LoadMenuDataInternal(Action onReady, Action<float> onProgress)
        {
            int stepNumber = 4;

            // Requires Initialisation to have cached CharacterDatabase from "characters". Every
            // character listed gets its character_<id> bundle and DataCharacter, so GetCharacter
            // works for any listed id afterwards.
            CharacterDatabase charactersDatabase = GetCharacterDatabase();
            for(int i = 0; i < charactersDatabase.GetCharactersCount; ++i)
            {
                string id = charactersDatabase.GetCharacterAtIndex(i).Id;

                _assetBundleManager.LoadAssetBundle("character_" + id);
                _assetBundleManager.LoadAsset("character_" + id, "DataCharacter");
            }

            if(onProgress != null)
            {
                onProgress(1 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle(CurrentRegionBundleName);
            _assetBundleManager.LoadAsset(CurrentRegionBundleName, "DataRegion");
            // The preset asset is named <RegionSelected>_RegionPreset, the same pair
            // GetBuildingPrefab reads when given the selected region id.
            _assetBundleManager.LoadAsset(CurrentRegionBundleName, $"{_saveController.SaveData.RegionSelected}_RegionPreset");

            if(onProgress != null)
            {
                onProgress(2 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("ui_menu");
            _assetBundleManager.LoadAsset("ui_menu", "UIMenuDatabase");

            if(onProgress != null)
            {
                onProgress(3 / (float)stepNumber);
                yield return null;
            }

            _assetBundleManager.LoadAssetBundle("shop");
            _assetBundleManager.LoadAsset("shop", "ShopItemDatabase");

            if(onProgress != null)
            {
                onProgress(4 / (float)stepNumber);
                yield return null;
            }

            onReady?.Invoke();
        }

        public void LoadFont(Action onReady, string[] fontNames, string assetBundleName = "main_bundle", Action<float> onProgress = null)
        {
            StartCoroutine(LoadFontInternal(onReady, fontNames, assetBundleName, onProgress));
        }
        /// <summary>
        /// Each entry in fontNames becomes an asset key in the bundle, and GetFont must later be
        /// called with the same name and bundle.
        /// </summary>
        IEnumerator LoadFontInternal(Action onReady, string[] fontNames, string assetBundleName, Action<float> onProgress)
        {
            _assetBundleManager.LoadAssetBundle(assetBundleName);
            foreach(var fn in fontNames)
            {
                _assetBundleManager.LoadAsset(assetBundleName, fn);
            }

            onReady?.Invoke();
            yield break;
        }

        public TMPro.TMP_FontAsset GetFont(string fontName, string assetBundleName = "main_bundle")
        {
            return _assetBundleManager.GetAsset<TMPro.TMP_FontAsset>(assetBundleName, fontName);
        }


        /// <summary>
        /// Adds one reference for the character, then appends CheckForUnloadCharacters to the
        /// callback. Combining delegates builds a new delegate, so the caller's own onReady is left
        /// untouched and runs before the check. Because the count was just raised to at least one,
        /// the check removes nothing on this path.
        /// </summary>
        public void GimmeCharacter(string id, Action<string> onReady, Action<float> onProgress = null)
        {
            if(!characterWanted.ContainsKey(id))
                characterWanted.Add(id, 0);

            characterWanted[id]++;

            if(onReady != null)
                onReady += CheckForUnloadCharacters;
            else
                onReady = CheckForUnloadCharacters;

            StartCoroutine(LoadCharacterInternal(id, onReady, onProgress));
        }
        /// <summary>
        /// Drops one reference and removes the entry once the count reaches zero or below; ids
        /// never requested are ignored. No bundle is unloaded for characters.
        /// </summary>
        public void ThrowCharacter(string id)
        {
            if(characterWanted.ContainsKey(id))
            {
                characterWanted[id]--;
                CheckForUnloadCharacters(id);
            }
        }
        /// <summary>
        /// Indexes characterWanted directly, so id must already be a key; both callers only reach
        /// it when the key exists.
        /// </summary>
        private void CheckForUnloadCharacters(string id)
        {
            if(characterWanted[id] <= 0)
            {
                characterWanted.Remove(id);
            }
        }
        /// <summary>
        /// Loads nothing and just calls onReady in the frame the coroutine starts.
        /// </summary>
        IEnumerator LoadCharacterInternal(string id, Action<string> onReady, Action<float> onProgress)
        {
            onReady?.Invoke(id);
            yield break;
        }

        /// <summary>
        /// Uses the same reference counting as GimmeCharacter, but here the chained check can
        /// unload the region bundle.
        /// </summary>
        public void GimmeRegion(string id, Action<string> onReady, Action<float> onProgress = null)
        {
            if(!regionWanted.ContainsKey(id))
                regionWanted.Add(id, 0);

            regionWanted[id]++;

            if(onReady != null)
                onReady += CheckForUnloadRegion;
            else
                onReady = CheckForUnloadRegion;

            StartCoroutine(LoadRegionInternal(id, onReady, onProgress));
        }
        /// <summary>
        /// Opens region_&lt;id&gt; with its DataRegion and &lt;id&gt;_RegionPreset assets, then
        /// calls onReady with the id before finishing.
        /// </summary>
        IEnumerator LoadRegionInternal(string id, Action<string> onReady, Action<float> onProgress)
        {
            _assetBundleManager.LoadAssetBundle("region_" + id);
            _assetBundleManager.LoadAsset("region_" + id, "DataRegion");
            _assetBundleManager.LoadAsset("region_" + id, id + "_RegionPreset");

            onReady?.Invoke(id);
            yield break;
        }
        /// <summary>
        /// At zero references or fewer, asks AssetBundleManager to unload region_&lt;id&gt;. The
        /// count entry is dropped only if that call reports region_&lt;id&gt; itself was released,
        /// so a region kept open as another bundle's dependency, or not marked as a direct load,
        /// keeps its entry.
        /// </summary>
        private void CheckForUnloadRegion(string id)
        {
            if(regionWanted[id] <= 0)
            {
                if(_assetBundleManager.UnloadAssetBundle("region_" + id))
                {
                    regionWanted.Remove(id);
                }
            }
        }
        /// <summary>
        /// Needs GimmeRegion for this id, or LoadMenuData when id is the selected region.
        /// </summary>
        public GameObject GetBuildingPrefab(string id)
        {
            return _assetBundleManager.GetAsset<GameObject>("region_" + id, id + "_RegionPreset");
        }


        public GameSceneDatabase GetGameSceneDatabase()
        {
            return _assetBundleManager.GetAsset<GameSceneDatabase>("main_bundle", "GameSceneDatabase");
        }
        public GameStateDatabase GetGameStateDatabase()
        {
            return _assetBundleManager.GetAsset<GameStateDatabase>("main_bundle", "GameStateDatabase");
        }
        public FontLinker GetFontLinkerData()
        {
            return _assetBundleManager.GetAsset<FontLinker>("main_bundle", "Font Linker");
        }

        public RewardBoxRarityDatabase GetRewardBoxDatabase()
        {
            return _assetBundleManager.GetAsset<RewardBoxRarityDatabase>("rewardbox", "RewardBoxDatabase");
        }

        public SoundDatabase GetSoundDatabase()
        {
            return _assetBundleManager.GetAsset<SoundDatabase>("sound", "SoundDatabase");
        }

        /// <summary>
        /// Both camera assets come from Initialisation's fifth stage.
        /// </summary>
        public BattleCamParameters GetCameraData()
        {
            return _assetBundleManager.GetAsset<BattleCamParameters>("camera", "CameraParameters");
        }

        public MenuCamParameters GetMenuCameraData()
        {
            return _assetBundleManager.GetAsset<MenuCamParameters>("camera", "CameraMenuParameters");
        }

        public UIMenuDatabase GetUiMenuDatabase()
        {
            // ui_menu is loaded only by LoadMenuData.
            return _assetBundleManager.GetAsset<UIMenuDatabase>("ui_menu", "UIMenuDatabase");
        }

        /// <summary>
        /// ui_battle is loaded only by LoadBattleData.
        /// </summary>
        public UIGameDatabase GetUiBattleDatabase()
        {
            return _assetBundleManager.GetAsset<UIGameDatabase>("ui_battle", "UIGameDatabase");
        }

        public GameObject GetUIBattleWsCanvas()
        {
            return _assetBundleManager.GetAsset<GameObject>("ui_battle", "Canvas_Ws");
        }

        /// <summary>
        /// FishPrefab and FlyingCoinsParameters are both cached by LoadBattleData's first group.
        /// </summary>
        public GameObject GetFish()
        {
            return _assetBundleManager.GetAsset<GameObject>("battle_generic", "FishPrefab");
        }

        public TutoData GetTutorialData()
        {
            return _assetBundleManager.GetAsset<TutoData>("tutorial", "Tutorial");
        }

        public GameObject GetUITuto()
        {
            return _assetBundleManager.GetAsset<GameObject>("tutorial", "UITuto");
        }

        public GameObject GetUIHandGesture()
        {
            return _assetBundleManager.GetAsset<GameObject>("tutorial", "UIHelpGesture");
        }

        public GameObject GetTriggerTap()
        {
            return _assetBundleManager.GetAsset<GameObject>("tutorial", "TriggerTap");
        }

        public GameObject GetTriggerToken()
        {
            return _assetBundleManager.GetAsset<GameObject>("tutorial", "TriggerToken");
        }

        /// <summary>
        /// Lowercased string form of SaveData.ControllerType. The three controller getters below
        /// use the unlowered form for asset names, matching LoadBattleDataInternal.
        /// </summary>
        string CurrentControllerBundleName => $"controller_{_saveController.SaveData.ControllerType.ToString().ToLower()}";

        public SOController GetSOController()
        {
            return _assetBundleManager.GetAsset<SOController>(CurrentControllerBundleName, $"{_saveController.SaveData.ControllerType} Controller");
        }

        public Cinemachine.CinemachineBlenderSettings GetCMBlends()
        {
            return _assetBundleManager.GetAsset<Cinemachine.CinemachineBlenderSettings>(CurrentControllerBundleName, $"{_saveController.SaveData.ControllerType} CM Blends");
        }

        public AimingParameters GetAimingParameters()
        {
            return _assetBundleManager.GetAsset<AimingParameters>(CurrentControllerBundleName, $"{_saveController.SaveData.ControllerType} Aiming Parameters");
        }

        /// <summary>
        /// Loaded only by LoadBattleData.
        /// </summary>
        public PowerUpDatabase GetPowerUpDatabase()
        {
            return _assetBundleManager.GetAsset<PowerUpDatabase>("powerups", "PowerUpDatabase");
        }

        public SpecialCurrenciesDatabase GetSpecialCurrencyDatabase()
        {
            return _assetBundleManager.GetAsset<SpecialCurrenciesDatabase>("currencies", "SpecialCurrenciesDatabase");
        }

        /// <summary>
        /// Loaded by LoadMenuData's last stage.
        /// </summary>
        public ShopItemDatabase GetShopItemDatabase()
        {
            return _assetBundleManager.GetAsset<ShopItemDatabase>("shop", "ShopItemDatabase");
        }

        public CharacterDatabase GetCharacterDatabase()
        {
            return _assetBundleManager.GetAsset<CharacterDatabase>("characters", "CharacterDatabase");
        }

        public RegionDatabase GetRegionDatabase()
        {
            return _assetBundleManager.GetAsset<RegionDatabase>("regions", "RegionDatabase");
        }

        public FlyingCoinsParameters GetFlyingCoinsParameters()
        {
            return _assetBundleManager.GetAsset<FlyingCoinsParameters>("battle_generic", "FlyingCoinsParameters");
        }

        public ExplosionVfx GetSeaVfx()
        {
            return _assetBundleManager.GetAsset<ExplosionVfx>("vfx", "Sea_Vfx");
        }

        /// <summary>
        /// Recomputed on every read, so it follows the current SaveData selection rather than the
        /// one in effect when the bundle was loaded.
        /// </summary>
        string CurrentCharacterBundleName => $"character_{_saveController.SaveData.CharacterSelected}";
        public DataPlayer GetCurrentCharacter()
        {
            return _assetBundleManager.GetAsset<DataPlayer>(CurrentCharacterBundleName, "DataCharacter");
        }
        /// <summary>
        /// Needs LoadMenuData, which covers every listed character, or LoadBattleData when id is
        /// the selected character.
        /// </summary>
        public DataPlayer GetCharacter(string id)
        {
            return _assetBundleManager.GetAsset<DataPlayer>("character_" + id, "DataCharacter");
        }

        /// <summary>
        /// Recomputed on every read, like CurrentCharacterBundleName, so a changed RegionSelected
        /// points the getters at a bundle that may not be open.
        /// </summary>
        string CurrentRegionBundleName => $"region_{_saveController.SaveData.RegionSelected}";
        public DataRegion GetCurrentRegion()
        {
            return _assetBundleManager.GetAsset<DataRegion>(CurrentRegionBundleName, "DataRegion");
        }
        /// <summary>
        /// Needs GimmeRegion for this id, or a menu or battle load when id is the selected region.
        /// </summary>
        public DataRegion GetRegion(string id)
        {
            return _assetBundleManager.GetAsset<DataRegion>("region_" + id, "DataRegion");
        }

        string CurrentRegionSceneBundleName => $"region_{_saveController.SaveData.RegionSelected}_scenes";
        /// <summary>
        /// Returns the first path in the current region's scene bundle that contains sceneName as a
        /// substring, in the order GetAllScenePaths lists them. A short name such as "Level" would
        /// also match a path containing "Level2". If nothing matches, Check.Crash is called and an
        /// empty string is returned.
        /// </summary>
        public string GetRegionScenePath(string sceneName)
        {
            foreach(string path in _assetBundleManager.GetAllScenePaths(CurrentRegionSceneBundleName))
            {
                if(path.Contains(sceneName))
                    return path;
            }

            Check.Crash($"The scene path is empty");
            return string.Empty;
        }

        /// <summary>
        /// Needs LoadEnemyData to have run with this id.
        /// </summary>
        public DataEnemy GetEnemy(string id)
        {
            return _assetBundleManager.GetAsset<DataEnemy>("enemy_" + id, "DataEnemy");
        }
    }

}
