/*
 * Drives the menu scene, the reward boxes, the level steps and the progression rules over the boot
 * data, building in code what the data files cannot hold. Start resets the engine, points the save
 * at a new temporary folder, loads the boot data into MemoryData, then overwrites the character,
 * reward box and progression tuning and hands three regions to the bundle table. Menu, Panels and
 * MenuScene then build the scene objects, the UI database and an AnimatorGraph flow, with Prefab,
 * Fill and Make filling each empty serialized field. Tests call Start first, then build what they
 * need and drive panels and Progression, checking PlayerData; NoErrors fails on any error logged
 * since the test's constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using JaltaTor.Data;
using JaltaTor.FSM;
using JaltaTor.Terrain.Ground;
using UnityEngine;
using Xunit;

namespace JaltaTor.Tests
{
	// The menu, the boxes, the level steps and the progression rules, over the boot data of
	// JaltaTor/StreamingAssets; what those files cannot hold (object references) is made as the editor would.
	public class MenuJobsTests : IDisposable
	{
		static string ThisFile([CallerFilePath] string path = null) => path;

		/// <summary>
		/// Four characters, one for each way the tests get one: tom is unlocked at start, ada costs
		/// 300 coins, zed 5 jungle_currency tokens, and ice comes with the desert region.
		/// </summary>
		const string Characters = @"{""_characters"":[{""_id"":""tom"",""costType"":-1},{""_id"":""ada"",""costType"":0,""quantity"":300},
			{""_id"":""zed"",""costType"":1,""quantity"":5,""currencieId"":""jungle_currency""},{""_id"":""ice"",""costType"":3,""region_id"":""desert""}]}";
		/// <summary>
		/// Free and soak boxes 6 hours apart, 8 raccoons per soak box, at most 2 stored battle
		/// boxes; each min/max pair is one apart and the tests expect the min, so every payout is
		/// fixed.
		/// </summary>
		const string Rewards = @"{""_timeBeatweenInstantRewardBox"":6,""_timeBeatweenSoakBox"":6,""_numberOfRaccoonToSoak"":8,""_maxDelayedRewardBox"":2,""rewardBoxRarities"":[
			{""rarityId"":0,""coinGainedMin"":40,""coinGainedMax"":41},{""rarityId"":1,""currensiGained"":1,""keyGainedMin"":7,""keyGainedMax"":8,""timeToOpen"":60},
			{""rarityId"":3,""currensiGained"":3,""coinGainedMin"":5,""coinGainedMax"":6,""keyGainedMin"":2,""keyGainedMax"":3}]}";
		/// <summary>
		/// Arena's archipelago tuning: the only value with weight is 2 islands, and platform counts
		/// and lengths are an even pick of two values.
		/// </summary>
		const string Island = @"{""_islandNumber"":{""_values"":[2],""_weights"":[1]},""_islandWidth"":{""_start"":3,""_length"":4},""_islandHeight"":{""_start"":0,""_length"":2},
			""_islandDistance"":{""_min"":1,""_max"":3},""_platformNumber"":{""_values"":[0,1],""_weights"":[1,1]},""_platformLength"":{""_values"":[1,2],""_weights"":[1,1]}}";
		// The panels whose id is not their class name.
		static readonly Dictionary<string, string> Ids = new Dictionary<string, string> { ["UIOpenRewarBox"] = "UIOpenRewardBox",
			["UIRegionLocked"] = "UIRegionInfo", ["UICharacterCarousel"] = "UICarousel", ["UIMainMenu"] = "UICharacterSelected" };

		/// <summary>
		/// xUnit makes a new instance for each test, so each test has its own list and its own log
		/// subscription.
		/// </summary>
		readonly List<string> errors = new List<string>();
		public MenuJobsTests() => Application.logMessageReceived += Logged;
		public void Dispose() => Application.logMessageReceived -= Logged;
		// The data has no sound clips: their getters say so.
		void Logged(string message, string stack, LogType type) { if ((type == LogType.Error || type == LogType.Exception) && message != "no sfx") errors.Add(message + stack); }
		/// <summary>
		/// The failure message shows at most the first two errors.
		/// </summary>
		void NoErrors() => Assert.True(errors.Count == 0, string.Join("\n", errors.GetRange(0, Math.Min(2, errors.Count))));

		static MemoryData Memory => Singleton<DataManager>.Instance.MemoryData;
		static PlayerData Player => Singleton<DataManager>.Instance.PlayerData;
		static ProgressionSystem Progression => Singleton<ProgressionSystem>.Instance;
		/// <summary>
		/// The level step in the current region, paired with the local step the tests compare.
		/// </summary>
		static (int, int) Step => (Player.GetLevelStepInCurrentRegion(), Player.GetLocalLevelStepInCurrentRegion());

		// Hands an asset to the bundle table as if its bundle had been read.
		static void Put(string bundle, string name, UnityEngine.Object asset)
		{
			// The table lives on the AssetBundleManager of MemoryData's object; a missing bundle
			// gets an entry with no bundle behind it, then the asset is put under its name.
			var bundles = Memory.GetComponent<AssetBundleManager>().LoadedBundles;
			if (!bundles.ContainsKey(bundle)) bundles.Add(bundle, new LoadedBundle(null, true));
			bundles[bundle].Objects[name] = asset;
		}

		static void Field(object target, string name, object value)
		{
			// GetField with DeclaredOnly sees one class's own fields, so the walk up the base
			// types reaches private fields of base classes; each class declaring a field of that
			// name gets it set.
			for (var t = target.GetType(); t != null; t = t.BaseType)
				t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
		}

		static T Asset<T>(string json) where T : ScriptableObject
		{
			// FromJsonOverwrite keeps the defaults of fields the JSON leaves out.
			var asset = ScriptableObject.CreateInstance<T>();
			JsonUtility.FromJsonOverwrite(json, asset);
			return asset;
		}

		// A fresh save, the boot data loaded as the boot route loads it, then the test's tuning and regions.
		static void Start(params LevelConfiguration[] levels)
		{
			Engine.Reset();
			// A new folder on each call, so no save from another test is found.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-menu-" + Guid.NewGuid().ToString("N"));
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "JaltaTor", "StreamingAssets");
			Memory.Initialisation(null);
			// One progression entry with a coin cost multiplier of 1.5, which the price test
			// traces.
			Memory.GetProgressionDatabase().progressionDatas = new List<ProgressionData> { Asset<ProgressionData>(@"{""overallCoinCostMultiplier"":1.5,""adsLimitations"":[]}") };
			JsonUtility.FromJsonOverwrite(Characters, Memory.GetCharacterDatabase());
			JsonUtility.FromJsonOverwrite(Rewards, Memory.GetRewardBoxDatabase());
			// Each rarity gets a chest prefab carrying an Animator.
			foreach (var rarity in Memory.GetRewardBoxDatabase().rewardBoxRarities) rarity.chestPrefab = Prefab(typeof(Animator));
			// Jungle has two cages at 10 and 20 keys and one house with upgrades at 100 and 150
			// coins: four builds in all, which the rebuild tests count.
			var jungle = Asset<DataRegion>(@"{""_id"":""jungle"",""cages"":[{""keyCost"":10},{""keyCost"":20}],""housesList"":[{""houseUpgades"":[{""coinCost"":100},{""coinCost"":150}]}],
				""specialCurrencies"":[""jungle_currency""]}");
			// Levels are added in the order given, so the first argument is level step 0.
			foreach (var level in levels) jungle.levels.Add(new ConfiguredLevels { levelConfiguration = level });
			// Each region goes under region_ followed by its id, with the asset named DataRegion.
			Put("region_jungle", "DataRegion", jungle);
			Put("region_desert", "DataRegion", Asset<DataRegion>(@"{""_id"":""desert"",""cages"":[{""keyCost"":10}],""housesList"":[]}"));
			Put("region_arctic", "DataRegion", Asset<DataRegion>(@"{""_id"":""arctic"",""cages"":[],""housesList"":[]}"));
		}

		/// <summary>
		/// Holder for every asset-style prefab, kept across tests in a static field.
		/// </summary>
		static GameObject assets;

		// An object as the editor saves it: each empty object field of the game's classes refers to a blank
		// child, or to a new asset. A prefab sleeps under an inactive holder; a scene object starts inactive.
		static GameObject Prefab(Type type, bool asset = true)
		{
			// Unity's == is true for a destroyed object too, so the holder is made again if it no
			// longer exists.
			if (assets == null) (assets = new GameObject("Assets")).SetActive(false);
			var go = new GameObject(type.Name);
			// A scene object stays inactive until the caller has finished wiring it and activates
			// it.
			if (asset) go.transform.SetParent(assets.transform, false); else go.SetActive(false);
			if (typeof(UIPanel).IsAssignableFrom(type)) go.AddComponent<CanvasGroup>();
			// Depth 2: the component's fields get child components, and those get theirs, one
			// level further.
			Fill(go.AddComponent(type), go.transform, 2);
			return go;
		}

		static void Fill(object target, Transform root, int depth)
		{
			// Stops at the first class from the Unity engine assembly, so only the game's own
			// fields are touched; a field is filled when it is public or marked SerializeField,
			// not NonSerialized, and still null.
			for (var t = target.GetType(); t.Assembly != typeof(Component).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && f.GetValue(target) == null)
					{
						// An array T[] gets a one-item array, a List<T> a new list, any other
						// field the value itself.
						bool list = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
						Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : list ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
						object value = Make(type, root, depth);
						var items = (IList)(f.FieldType.IsArray ? Array.CreateInstance(type, 1) : list ? Activator.CreateInstance(f.FieldType) : null);
						// When Make gives null, a list is still set, empty, while an array or
						// single field stays null.
						if (list) { if (value != null) items.Add(value); } else if (items != null) items[0] = value;
						if (value != null || list) f.SetValue(target, items ?? value);
					}
		}

		static object Make(Type type, Transform root, int depth)
		{
			// ScriptableObject fields get a new instance at any depth, even with no root.
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return ScriptableObject.CreateInstance(type);
			// Anything else that is not a concrete component, or any component once depth is 0, is
			// left null; GameObject fields pass at any depth.
			if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || depth == 0)) return null;
			var child = new GameObject(type.Name);
			child.AddComponent<RectTransform>().SetParent(root, false);
			if (type == typeof(GameObject)) // a button, with its art below it
			{
				// A ButtonBehavior with an Art child under it, and a MeshRenderer on the same
				// object.
				new GameObject("Art").transform.SetParent(child.AddComponent<ButtonBehavior>().transform, false);
				return child.AddComponent<MeshRenderer>().gameObject;
			}
			if (type == typeof(Transform)) return child.transform;
			if (typeof(UIPanel).IsAssignableFrom(type)) child.AddComponent<CanvasGroup>();
			var component = child.AddComponent(type);
			// Only MonoBehaviours are filled further, one level shallower; from Prefab's depth 2
			// that stops two child levels down.
			if (component is MonoBehaviour) Fill(component, child.transform, depth - 1);
			return component;
		}

		// The menu scene's camera, canvas, event system, sound and UI managers, with these panels in the UI database.
		static void Menu(params Type[] panels)
		{
			// Tagged MainCamera, with the Cinemachine brain on it.
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().gameObject.AddComponent<Cinemachine.CinemachineBrain>();
			var canvas = new GameObject("Canvas");
			canvas.AddComponent<UnityEngine.UI.CanvasScaler>();
			new GameObject("SafeArea").AddComponent<RectTransform>().SetParent(canvas.transform, false);
			canvas.AddComponent<ScreenInformation>();
			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			// Depth 0 with no root: the sound database's component fields stay null, its
			// ScriptableObject and GameObject fields are made.
			Fill(Memory.GetSoundDatabase(), null, 0);
			// Built inactive, then activated, then Init is called.
			Prefab(typeof(SoundManager), false).SetActive(true);
			Singleton<SoundManager>.Instance.Init();
			var database = Asset<UIMenuDatabase>(@"{""panels"":[]}");
			// The id is the class name unless Ids maps it, parsed ignoring case: UIGoButtonPanel
			// becomes EMenuPanelID.UIGOButtonPanel.
			foreach (var type in panels) database.panels.Add(new DirtyDicoMenuPanel { id = Enum.Parse<EMenuPanelID>(Ids.TryGetValue(type.Name, out var id) ? id : type.Name, true), panel = Prefab(type) });
			// The carousel panel gets a UIDragHandler child.
			foreach (var entry in database.panels) if (entry.id == EMenuPanelID.UICarousel) new GameObject("Drag").AddComponent<UIDragHandler>().transform.SetParent(entry.panel.transform, false);
			// The database goes under bundle ui_menu with the asset name UIMenuDatabase.
			Put("ui_menu", "UIMenuDatabase", database);
			var ui = Prefab(typeof(UIMenuManager), false);
			// The wheel is activated and put under the UI manager before the manager itself is
			// activated.
			var wheel = Prefab(typeof(UIRunningWheel), false);
			wheel.SetActive(true);
			wheel.transform.SetParent(ui.transform, false);
			ui.SetActive(true);
		}

		// Panels on their own, as the menu's managers hold them.
		static void Panels(params Type[] panels)
		{
			Menu(panels);
			// With no flow, the manager is given the UI database directly.
			Singleton<UIMenuManager>.Instance.Init(Memory.GetUiMenuDatabase());
		}

		/// <summary>
		/// A menu state listing the panels it shows.
		/// </summary>
		static T State<T>(params EMenuPanelID[] panels) where T : MenuStateMachinePanel
		{
			var state = ScriptableObject.CreateInstance<T>();
			state.panelsToShow = new List<EMenuPanelID>(panels);
			return state;
		}

		// Continue with no id, Previous with -1, else Alternate with that id.
		static void Link(AnimatorGraph graph, string from, string to, int id = 0) => graph.AddTransition(from, to, id == 0 ? new[] { AnimatorCondition.Trigger("Continue") }
			: id < 0 ? new[] { AnimatorCondition.Trigger("Previous") } : new[] { AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", id) });

		// The whole menu scene: the region presets and character models, the menu camera, and the flow from the
		// setup route to the region selection, its lock screen and the character carousel.
		static Animator MenuScene(params Type[] panels)
		{
			// Each region bundle gets a preset named after the region, built as a BuildingCarousel
			// prefab.
			foreach (var region in new[] { "jungle", "desert", "arctic" }) Put("region_" + region, region + "_RegionPreset", Prefab(typeof(BuildingCarousel)));
			// One DataPlayer per character, its private menu model a CharacterMenu prefab with an
			// Animator, under bundle character_ followed by the character's id.
			for (int i = 0; i < Memory.GetCharacterDatabase().GetCharactersCount; i++)
			{
				var character = ScriptableObject.CreateInstance<DataPlayer>();
				var model = Prefab(typeof(CharacterMenu));
				model.AddComponent<Animator>();
				Field(character, "menuCharacterPrefab", model);
				Put("character_" + Memory.GetCharacterDatabase().GetCharacterAtIndex(i).Id, "DataCharacter", character);
			}
			Put("shop", "ShopItemDatabase", ScriptableObject.CreateInstance<JaltaTor.Shop.ShopItemDatabase>());
			// The region switch, go button and main menu panels are always there; the test's
			// panels are added after them.
			var all = new List<Type> { typeof(UIRegionSwitch), typeof(UIGoButtonPanel), typeof(UIMainMenu) };
			all.AddRange(panels);
			Menu(all.ToArray());
			var cameras = Prefab(typeof(CameraMenuManager), false);
			// The camera manager's one camera, with the id Custom.
			cameras.GetComponent<CameraMenuManager>().ListCamera.Add(new CameraMenuManager.DirtyDicoCam { CameraId = ECameraMenuId.Custom, Camera = cameras.AddComponent<Cinemachine.CinemachineVirtualCamera>() });
			cameras.SetActive(true);

			var graph = new AnimatorGraph();
			var setup = ScriptableObject.CreateInstance<FSMMenuSetup>();
			setup._flow = new FlowParameters();
			// The setup route's flow holds one default gate, GAME_SETUP_DEFAULT, leading to
			// SelectLevel.
			setup._flow.AllGates.Add(new Gate { Id = StateMachineState.GAME_SETUP_DEFAULT, GateString = "SelectLevel", IsDefault = true });
			graph.AddState("Setup", setup);
			graph.AddState("SelectLevel", State<FSMMenuSelectLevel>(EMenuPanelID.UIRegionSwitch, EMenuPanelID.UIGOButtonPanel, EMenuPanelID.UICharacterSelected));
			graph.AddState("RegionLock", State<FSMRegionLock>(EMenuPanelID.UIRegionSwitch, EMenuPanelID.UIRegionInfo));
			graph.AddState("SelectPlayer", State<FSMMenuSelectPlayer>(EMenuPanelID.UICarousel, EMenuPanelID.UIEconomy));
			Link(graph, "Setup", "SelectLevel");
			// From SelectLevel, Alternate 1 goes to the carousel, 11 to the lock screen and 6 to
			// the boxes; each returns on Previous.
			Link(graph, "SelectLevel", "SelectPlayer", 1);
			Link(graph, "SelectLevel", "RegionLock", 11);
			Link(graph, "RegionLock", "SelectLevel", -1);
			Link(graph, "SelectPlayer", "SelectLevel", -1);
			graph.AddState("Boxes", State<FSMOpenCage>(EMenuPanelID.UIRewardBox));
			Link(graph, "SelectLevel", "Boxes", 6);
			Link(graph, "Boxes", "SelectLevel", -1);
			var flow = new GameObject("Flow").AddComponent<Animator>();
			flow.Graph = graph;
			// A second of frames lets the setup route run and the flow reach SelectLevel.
			Engine.RunSeconds(1);
			return flow;
		}

		static bool In(Animator flow, string state) => flow.GetCurrentAnimatorStateInfo(0).IsName(state);

		static T Panel<T>(EMenuPanelID id) where T : UIPanel => (T)Singleton<UIMenuManager>.Instance.GetPanel(id);

		/// <summary>
		/// A random level that completes on a win only.
		/// </summary>
		internal static RandomizedLevelConfiguration Level(string json)
		{
			var level = Asset<RandomizedLevelConfiguration>(json);
			level.battleCompletion = BattleCompletionEvent.BATTLE_WIN;
			return level;
		}

		internal static TerrainProceduralParameters Arena(int seed)
		{
			// The seed is fixed, so the same seed gives the same arena; opponents stand 8 to 14
			// apart.
			var arena = Asset<TerrainProceduralParameters>(@"{""_useSeed"":true,""_seedValue"":" + seed + @",""_opponentDistance"":{""_min"":8,""_max"":14}}");
			// Both sides get the same archipelago tuning, set on their private fields.
			foreach (var side in new[] { "_archipelagoPlayers", "_archipelagoEnemies" }) Field(arena, side, Asset<ArchipelagoProceduralParameters>(Island));
			return arena;
		}

		// The battle scene's ground, as FSMBattleReset finds it.
		static TerrainGround Ground()
		{
			var ground = Prefab(typeof(TerrainGround), false);
			// The CameraConfiner child is there before the ground is activated.
			new GameObject("CameraConfiner").AddComponent<PolygonCollider2D>().transform.SetParent(ground.transform, false);
			ground.SetActive(true);
			return ground.GetComponent<TerrainGround>();
		}

		// A battle as FSMBattleReset prepares it; then FSMWin fires the win handlers.
		static void Battle(bool won = true)
		{
			// Resets the battle, reads the level rules, then fires the win handlers only for a
			// win.
			Progression.ResetInStandardBattle();
			Progression.RetrieveLevelRules();
			if (won) Progression.OnBattleWin?.Invoke();
		}

		[Fact]
		public void MenuSetupShowsThePanelsAndGrantsTheDefaults()
		{
			Start();
			// The free box was due an hour ago, so the menu's setup finds one ready.
			Player.NextInstantRewardBoxDate = DateTime.Now.AddHours(-1);
			var flow = MenuScene();
			Assert.True(In(flow, "SelectLevel"));
			Assert.True(Panel<UIPanel>(EMenuPanelID.UIGOButtonPanel).CanvasGroup.interactable && Panel<UIPanel>(EMenuPanelID.UIRegionSwitch).gameObject.activeSelf);
			Assert.False(Panel<UIPanel>(EMenuPanelID.UIRunningWheel).CanvasGroup.interactable);
			Assert.Equal((true, false, 1), (Player.IsCharacterUnlocked("tom"), Player.IsCharacterUnlocked("ada"), Player.GetRemainingInstantRewardBox()));
			Assert.NotNull(Singleton<CurrentCharacterMenu>.Instance.CurrentCharacterModel);
			Assert.Equal("jungle", Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.name);
			// The boot data's menu tutorials are one step each, done when the menu is set up.
			Assert.True(Player.IsMenuTutoDone() && Player.IsMenuUITutoDone());
			NoErrors();
		}

		// A finger sliding from right to left, toward the next region.
		static void SwipeLeft()
		{
			// From x 600 to x 100: a leftward slide.
			Input.QueueTouches(new Touch { position = new Vector2(600, 300), phase = TouchPhase.Began });
			Input.QueueTouches(new Touch { position = new Vector2(100, 300), phase = TouchPhase.Ended });
			Engine.Run(3);
		}

		[Fact]
		public void SwipeToAnUnlockedRegionSelectsIt()
		{
			Start();
			Player.UnlockRegion("desert");
			var flow = MenuScene();
			SwipeLeft();
			// Desert is the carousel's second region, index 1.
			Assert.Equal(("desert", 1), (Player.GetRegionSelected(), Singleton<BuildingCarouselManager>.Instance._currentRegionIndex));
			Assert.True(In(flow, "SelectLevel"));
			Engine.RunSeconds(1); // the camera slides to the region's preset
			// The camera follows the preset of index 1, one regionOffset along x, checked to three
			// decimals.
			Assert.Equal(BuildingCarouselManager.regionOffset, Singleton<CameraMenuManager>.Instance.customTranformFollow.position.x, 3);
			NoErrors();
		}

		[Fact]
		public void LockedRegionIsBoughtWithKeysAndBringsItsCharacter()
		{
			Start();
			var flow = MenuScene(typeof(UIRegionLocked));
			SwipeLeft();
			Assert.True(In(flow, "RegionLock"));
			Assert.Equal("jungle", Player.GetRegionSelected());
			// 250 keys, of which the desert costs 200, leaving the 50 checked below.
			Progression.ModifyKeysNumber(250);
			Panel<UIRegionLocked>(EMenuPanelID.UIRegionInfo).OnButtonPressed();
			Engine.Run(2);
			Assert.True(In(flow, "SelectLevel"));
			Assert.True(Player.IsRegionIsUnlocked("desert") && Player.IsCharacterIsNew("ice"));
			Assert.Equal(("desert", 50), (Player.GetRegionSelected(), Player.GetKeys()));
			NoErrors();
		}

		[Fact]
		public void CharacterIsBoughtWithCoinsThenSelected()
		{
			Start();
			var flow = MenuScene(typeof(UICharacterCarousel), typeof(UIEconomy));
			// ada costs 300 of the 350 coins, leaving 50.
			Progression.ModifyCoinsNumber(350);
			Panel<UIMainMenu>(EMenuPanelID.UICharacterSelected).OnCharacterSelectionButton();
			Engine.Run(2);
			Assert.True(In(flow, "SelectPlayer"));
			var carousel = Panel<UICharacterCarousel>(EMenuPanelID.UICarousel);
			// Moves from tom to ada, the second character.
			carousel.GoRight();
			carousel.BuyCharacterWithCoins();
			Assert.Equal((true, 50), (Player.IsCharacterUnlocked("ada"), Player.GetCoins()));
			carousel.SelectCharacterButton();
			Engine.RunSeconds(1);
			Assert.True(In(flow, "SelectLevel"));
			Assert.Equal("ada", Player.GetSelectedCharacted());
			NoErrors();
		}

		[Fact]
		public void GoButtonLoadsTheBattleScene()
		{
			Start();
			MenuScene();
			Panel<UIGoButtonPanel>(EMenuPanelID.UIGOButtonPanel).OnGoButton();
			Engine.Run(2);
			// The battle's state maps to its scene in the boot data; the menu went with the single load.
			Assert.Equal(("Battle", StateMachineState.BATTLE_STARTUP), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Singleton<GameManager>.Instance.state));
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIMenuManager>());
			NoErrors();
		}

		[Fact]
		public void LevelStepAdvancesAfterItsBattleCount()
		{
			Start(Level(@"{""levelCompletion"":2,""_numberOfBattle"":1}"), Level(@"{""levelCompletion"":2,""_numberOfBattle"":1}"));
			// The first level counts one battle, yet after two the step is still 0 with 2 local
			// battles.
			Battle();
			Battle();
			Assert.Equal((0, 2), Step);
			// Above its count the level steps on, and the next level counts this battle as its first.
			Battle();
			Assert.Equal((1, 1), Step);
			Assert.Equal(3, Player.GetBattlesWinInCurrentRegion());
		}

		// The box screen, from the menu's box button.
		static UIRewardBox Boxes(Animator flow)
		{
			// The box button built as a prefab, pressed once.
			Prefab(typeof(UIRewardBoxBtn)).GetComponent<UIRewardBoxBtn>().OnOpenBoxes();
			Engine.Run(2);
			Assert.True(In(flow, "Boxes"));
			return Panel<UIRewardBox>(EMenuPanelID.UIRewardBox);
		}

		[Fact]
		public void FreeBoxOpensForItsCoinsAndTheNextOneCountsDown()
		{
			Start();
			Player.NextInstantRewardBoxDate = DateTime.Now.AddHours(-1);
			var flow = MenuScene(typeof(UIRewardBox), typeof(UIOpenRewarBox));
			// Due an hour ago every 6 h: the next one in 5 h.
			Assert.InRange((Player.NextInstantRewardBoxDate - DateTime.Now).TotalHours, 4.99, 5);
			var panel = Boxes(flow);
			panel.OnInstantRewardBoxButtonClicked();
			// The free box paid its 40 coins and none is left.
			Assert.Equal((0, 40), (Player.GetRemainingInstantRewardBox(), Player.GetCoins()));
			var open = Panel<UIOpenRewarBox>(EMenuPanelID.UIOpenRewardBox);
			Assert.True(open.gameObject.activeSelf);
			// The back button waits for the box to open; meanwhile the next free box counts down.
			panel.Close();
			Engine.Run(2);
			// Moves the next free box 90.5 minutes away, so the timer reads 1:30 and some seconds.
			Player.NextInstantRewardBoxDate = DateTime.Now.AddMinutes(90.5);
			Engine.Run(2);
			Assert.StartsWith("Free box in 1:30:", panel.instantRewardBoxTimer.text);
			Assert.True(In(flow, "Boxes"));
			// Time for the box to open; then its panel is hidden and Close can leave.
			Engine.RunSeconds(8);
			Assert.False(open.gameObject.activeSelf);
			panel.Close();
			Engine.Run(2);
			Assert.True(In(flow, "SelectLevel"));
			NoErrors();
		}

		[Fact]
		public void BattleBoxIsTimedThenOpensForItsKeys()
		{
			Start();
			// FSMWin stores the boxes the battle gave; only two fit.
			foreach (var rarity in new[] { ERarityId.Rare, ERarityId.Basic, ERarityId.Rare }) Progression.AddDelayedRewardBox(rarity);
			Assert.Equal(2, Player.GetDelayedRewardBoxNumber());
			var flow = MenuScene(typeof(UIRewardBox), typeof(UIOpenRewarBox));
			var panel = Boxes(flow);
			panel.OnDelayedRewardBoxButtonClicked();
			Assert.Equal(0, Player.DelayedRewrdBoxOpeningIndex);
			// The first stored box's 60 minutes, started by the click.
			Assert.InRange(Progression.GetDelayedRewardBoxRemingTime().TotalMinutes, 59.9, 60);
			Player.GetDelayedRewardBox(0).oppenTimeDate = DateTime.Now.AddMinutes(30.5);
			Engine.Run(2);
			Assert.StartsWith("Opens in 0:30:", panel.delayedRewardBoxButtonTimer.text);
			// While it runs a click wants a video, which the editor has none of.
			panel.OnDelayedRewardBoxButtonClicked();
			// Still two boxes: nothing was opened.
			Assert.Equal(2, Player.GetDelayedRewardBoxNumber());
			// The opening time is past, so the next frames show the open group.
			Player.GetDelayedRewardBox(0).oppenTimeDate = DateTime.Now.AddSeconds(-1);
			Engine.Run(2);
			Assert.True(panel.delayedRewardBoxButtonOpenGroup.activeSelf);
			panel.OnDelayedRewardBoxButtonClicked();
			// The box paid 7 keys, one box is left, and no timer runs.
			Assert.Equal((7, 1, -1), (Player.GetKeys(), Player.GetDelayedRewardBoxNumber(), Player.DelayedRewrdBoxOpeningIndex));
			Assert.True(Panel<UIOpenRewarBox>(EMenuPanelID.UIOpenRewardBox).gameObject.activeSelf);
			Engine.RunSeconds(8);
			panel.Close();
			Engine.Run(2);
			Assert.True(In(flow, "SelectLevel"));
			NoErrors();
		}

		[Fact]
		public void SoakBoxOpensAtItsCountAndWaitsSixHours()
		{
			Start();
			Panels(typeof(UISoakBox), typeof(UIOpenRewarBox));
			// ShowPanel gives back the panel it shows.
			var panel = (UISoakBox)Singleton<UIMenuManager>.Instance.ShowPanel(EMenuPanelID.UISoakBox);
			Assert.True(panel.soakBoxCounterGroup.activeSelf);
			// FSMWin counts the raccoons of each won battle, up to the mission's 8.
			Progression.IncreaseSoakboxCount(5);
			Progression.IncreaseSoakboxCount(5);
			Assert.Equal(8, Player.SoakBoxCounter);
			panel.Show();
			Assert.True(panel.openGroup.activeSelf);
			panel.OnOpenButtonClicked();
			// The soak box paid 5 coins and 2 keys, and its counter starts again from 0.
			Assert.Equal((5, 2, 0), (Player.GetCoins(), Player.GetKeys(), Player.SoakBoxCounter));
			Assert.InRange((Player.NextSoakBoxDate - DateTime.Now).TotalHours, 5.99, 6);
			Assert.True(panel.newSoakBoxGroupOffline.activeSelf);
			Engine.RunSeconds(8);
			NoErrors();
		}

		[Fact]
		public void PricesFollowTheTuningButTheFirstJungleStepsAndShortPurchasesFail()
		{
			Start();
			// The first house upgrade takes 100 of the 300 coins, leaving 200.
			Progression.ModifyCoinsNumber(300);
			// Jungle's first house level skips the 1.5 coin multiplier, the next one pays it: 150 * 1.5.
			Assert.True(Progression.UpgradeHouse(0));
			Assert.Equal(225, Progression.GetNextHouseUpgradeCoinCost(0));
			// 200 coins cover neither the 225 upgrade nor ada's 300.
			Assert.False(Progression.UpgradeHouse(0) || Progression.BuyCharacterWithCoins("ada"));
			Assert.Equal((200, 1), (Player.GetCoins(), Progression.GetCompletedHouseUpgrade(0)));
			Progression.ModifyKeysNumber(25);
			// The first cage takes 10 of the 25 keys; the 15 left don't cover the second.
			Assert.True(Progression.UnlockCage());
			Assert.False(Progression.UnlockCage());
			Assert.Equal(15, Player.GetKeys());
			Progression.ModifySpecialCurrency("jungle_currency", 5);
			Assert.True(Progression.BuyCharacterWithSpecialCurrency("zed"));
			// Paid in tokens, and not marked new as a character a region brings is.
			Assert.Equal((0, false), (Player.GetCurrency("jungle_currency"), Player.IsCharacterIsNew("zed")));
		}

		[Fact]
		public void RebuiltRegionUnlocksTheNextOneWhenTheMenuComesBack()
		{
			Start();
			// 400 coins pay both upgrades, 100 + 225, and 230 keys both cages, 10 + 20, leaving
			// 200.
			Progression.ModifyCoinsNumber(400);
			Progression.ModifyKeysNumber(230);
			Progression.UpgradeHouse(0);
			Progression.UnlockCage();
			Assert.False(Progression.IsRegionReconstructionCompleted());
			Progression.UpgradeHouse(0);
			Progression.UnlockCage();
			Assert.True(Progression.IsRegionReconstructionCompleted());
			// An id no region has: nothing is unlocked, and index 9 is out of the three regions.
			Progression.UnlockRegion("moon");
			Assert.False(Progression.IsRegionUnlocked(1) || Progression.IsRegionUnlocked(9));
			var flow = MenuScene();
			Assert.True(In(flow, "SelectLevel"));
			Assert.True(Player.IsCharacterIsNew("ice"));
			// Free, unlike a bought region: the 200 keys are still there.
			Assert.Equal(("desert", 1, 200), (Player.GetRegionSelected(), Singleton<BuildingCarouselManager>.Instance._currentRegionIndex, Player.GetKeys()));
			NoErrors();
		}

		[Fact]
		public void FreeBoxTimerStartsOnFirstLookAndRestartsFromNowAtTheLimit()
		{
			Start();
			// The first look starts the timer: no box yet, the next in 6 hours.
			Progression.UpdateInstantRewardBox();
			Assert.Equal(0, Player.GetRemainingInstantRewardBox());
			Assert.InRange((Player.NextInstantRewardBoxDate - DateTime.Now).TotalHours, 5.99, 6);
			// Four days away: nine boxes at most, and time spent at the limit is not kept.
			Player.NextInstantRewardBoxDate = DateTime.Now.AddHours(-100);
			// The next box is 6 hours from now, not from the old date.
			Assert.InRange(Progression.GetNextFreeRewardBoxTime().TotalHours, 5.99, 6);
			Progression.AddInstantRewardBox(ERarityId.Basic);
			Assert.Equal(9, Player.GetRemainingInstantRewardBox());
			// Opening one leaves 8 and pays its 40 coins.
			Assert.True(Progression.OpenInstantRewardBox());
			Assert.Equal((8, 40), (Player.GetRemainingInstantRewardBox(), Player.GetCoins()));
		}

		[Fact]
		public void OneDelayedBoxRunsAtATimeAndKeepsItsTimerWhenAnotherLeaves()
		{
			Start();
			Progression.AddDelayedRewardBox(ERarityId.Basic);
			Progression.AddDelayedRewardBox(ERarityId.Rare);
			Progression.StartDelayedRewardBoxTimer(1);
			// A timer already runs on box 1, so this call leaves it there.
			Progression.StartDelayedRewardBoxTimer(0);
			Assert.Equal(1, Player.DelayedRewrdBoxOpeningIndex);
			// The box before it goes: the running timer follows its box to index 0.
			Progression.RemoveDelayedRewardBox(0);
			Assert.Equal(0, Player.DelayedRewrdBoxOpeningIndex);
			Assert.InRange(Progression.GetDelayedRewardBoxRemingTime().TotalMinutes, 59.9, 60);
			// The timer still runs, so nothing opens.
			Progression.OpenDelayedRewardBox();
			Assert.Equal(1, Player.GetDelayedRewardBoxNumber());
			// Cuts the running box's remaining time so that the next open succeeds.
			Progression.RemoveDelayedRewardBoxReminingTime(1.5f);
			Progression.OpenDelayedRewardBox();
			Assert.Equal((0, 7, -1), (Player.GetDelayedRewardBoxNumber(), Player.GetKeys(), Player.DelayedRewrdBoxOpeningIndex));
		}

		[Fact]
		public void ScoreLevelStepsOnAtItsShareOfTheRebuildAndAPredefinedOneOnAnyEnd()
		{
			var predefined = ScriptableObject.CreateInstance<PredefinedLevelConfiguration>();
			// The predefined level completes on a win or a loss.
			predefined.battleCompletion = BattleCompletionEvent.BATTLE_WIN | BattleCompletionEvent.BATTLE_LOSE;
			Start(predefined, Level(@"{""levelCompletion"":1,""_threshold"":0.5}"), Level(@"{""levelCompletion"":1,""_threshold"":0.5}"));
			Battle(false);
			Progression.OnBattleLose?.Invoke();
			// The loss completed the predefined level: on to step 1, with no battle counted there.
			Assert.Equal((1, 0), Step);
			Battle();
			Assert.Equal((1, 1), Step);
			// Two of the region's four builds are half of it: on to the last level, which then only counts battles.
			Progression.ModifyCoinsNumber(400);
			// 100 + 225 coins: two of the four builds.
			Progression.UpgradeHouse(0);
			Progression.UpgradeHouse(0);
			Battle();
			Assert.Equal((2, 1), Step);
			Battle();
			Assert.Equal((2, 2), Step);
		}

		/// <summary>
		/// The terrain size and the first player and two enemy spots, as one string to compare
		/// arenas by.
		/// </summary>
		static string Spots(TerrainGround ground) => ground.TerrainData.Size + ";" + ground.TerrainSpots.GetPlayerSpot(0) + ";" + ground.TerrainSpots.GetEnemySpot(0) + ";" + ground.TerrainSpots.GetEnemySpot(1);

		[Fact]
		public void SameSeedGivesTheSameArenaAndLeavesTheGameRandomAsItWas()
		{
			Start();
			var ground = Ground();
			// Draws the value that seed 42 gives first, then sets seed 42 again.
			UnityEngine.Random.InitState(42);
			float next = UnityEngine.Random.value;
			UnityEngine.Random.InitState(42);
			ground.CreateTerrainProcedural(Arena(5), 1, 2, 0, new List<GameObject>());
			// After building with its own seed, the game's random stream gives the same next value
			// as before.
			Assert.Equal(next, UnityEngine.Random.value);
			string first = Spots(ground);
			ground.CreateTerrainProcedural(Arena(6), 1, 2, 0, new List<GameObject>());
			// Another seed gives another arena.
			Assert.NotEqual(first, Spots(ground));
			ground.CreateTerrainProcedural(Arena(5), 1, 2, 0, new List<GameObject>());
			Assert.Equal(first, Spots(ground));
		}
	}
}
