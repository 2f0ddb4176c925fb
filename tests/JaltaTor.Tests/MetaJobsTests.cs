/*
 * Checks the meta game outside battle from end to end. Each test starts a fresh run with its own
 * temporary save folder and the game's StreamingAssets. It builds the scene objects it needs
 * through Wired, which fills unset serialized references with child objects, and hands data assets
 * to the bundle manager through Put so the game's loaders find them. Menu flows run on an
 * AnimatorGraph whose states are the game's FSM assets. Engine.Run, RunSeconds and Step advance
 * frames, and Reload restarts the managers so a test can check what was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using JaltaTor.Data;
using JaltaTor.FSM;
using JaltaTor.Shop;
using Renrebex.Sdk;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace JaltaTor.Tests
{
	// Shop, builder, tutorial, settings, back/quit, debug menu, localization and A/B configuration, over the data files plus the assets each test builds.
	public class MetaJobsTests
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// The default argument becomes this source file's own path, so StreamingAssets is found
		/// relative to the test source rather than the working directory.
		/// </summary>
		static string ThisFile([CallerFilePath] string path = null) => path;

		static PlayerData Player => Singleton<DataManager>.Instance.PlayerData;
		static ProgressionSystem Progression => Singleton<ProgressionSystem>.Instance;

		/// <summary>
		/// Shared by every test and cleared by NewRun, so a test's Assert.Empty sees only the
		/// exceptions logged since it started.
		/// </summary>
		static readonly List<string> Exceptions = new List<string>();

		static MetaJobsTests()
		{
			// The handler is added once, when the class is first used, and keeps only exception
			// messages; warnings and errors are ignored.
			Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) Exceptions.Add(message); };
		}

		static void NewRun()
		{
			Engine.Reset();
			Exceptions.Clear();
			// A new GUID folder per run means no test ever loads another test's save, while Reload
			// within one test reads this same folder back.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-meta-" + Guid.NewGuid().ToString("N"));
			// From tests/JaltaTor.Tests, two levels up reaches the folder holding both tests and
			// JaltaTor.
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "JaltaTor", "StreamingAssets");
		}

		// What the boot sets up before the menu: save folder, data, the sound manager with its sources.
		static void Boot()
		{
			NewRun();
			var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
			// Every public field typed AudioSource gets its own source on the same object, so Init
			// runs with all of them filled.
			foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
				field.SetValue(sound, sound.gameObject.AddComponent<AudioSource>());
			Singleton<DataManager>.Instance.MemoryData.Initialisation(null);
			sound.Init();
		}

		// The start's first scene, booted to the menu: the boot route has added the debug menu entries.
		static DebugMenu BootFromTheStart()
		{
			NewRun();
			// The frames after OpenFirstScene let the boot route reach the menu. FindObjectOfType
			// gives null if no DebugMenu was made.
			Start.Scenes.OpenFirstScene();
			Engine.RunSeconds(2f);
			return UnityEngine.Object.FindObjectOfType<DebugMenu>();
		}

		// Hands an asset to the bundle manager as if its bundle file held it.
		static void Put(string bundle, string name, UnityEngine.Object asset)
		{
			var bundles = Singleton<DataManager>.Instance.GetComponent<AssetBundleManager>().LoadedBundles;
			// The first asset for a bundle creates its entry, and later calls add to it; Jungle
			// and MenuWorld both put assets into region_jungle.
			if (!bundles.ContainsKey(bundle)) bundles[bundle] = new LoadedBundle(null, true);
			bundles[bundle].Objects[name] = asset;
		}

		static T Asset<T>(string json) where T : ScriptableObject
		{
			T asset = ScriptableObject.CreateInstance<T>();
			// Fields missing from the JSON keep the values CreateInstance gave them, so "{}"
			// entries in the tutorial lists become default steps.
			JsonUtility.FromJsonOverwrite(json, asset);
			return asset;
		}

		// The next run: the managers are made anew from the save file.
		static PlayerData Reload()
		{
			// One frame runs before the reset, so the current frame's updates still happen on the
			// old managers.
			Engine.Step();
			Engine.Reset();
			return Player;
		}

		// The jungle with one house of two upgrades (100, 200 coins) and two cages (5, 10 keys).
		static void Jungle()
		{
			Put("region_jungle", "DataRegion", Asset<DataRegion>(@"{ ""_id"": ""jungle"", ""_nameLocalisationKey"": ""REGION_JUNGLE"", ""specialCurrencies"": [ ""jungle_currency"" ],
				""cages"": [ { ""keyCost"": 5 }, { ""keyCost"": 10 } ], ""housesList"": [ { ""houseUpgades"": [ { ""coinCost"": 100 }, { ""coinCost"": 200 } ] } ] }"));
		}

		static T State<T>(params EMenuPanelID[] panels) where T : MenuStateMachinePanel
		{
			T state = ScriptableObject.CreateInstance<T>();
			// With no panels given, the list is empty, as for FSMHouseUpgrading and FSMCageOpening
			// in the builder test.
			state.panelsToShow = panels.ToList();
			return state;
		}

		// A builder row's upgrade icon: an image with a shadow and a check mark image.
		static GameObject Icon()
		{
			var icon = new GameObject("Upgrade");
			GameObject image = Child("Image", icon.transform);
			image.AddComponent<Image>();
			image.AddComponent<Shadow>();
			Child("Check", image.transform).AddComponent<Image>();
			return icon;
		}

		/// <summary>
		/// The callback runs while the builder is still inactive. Both rows, created by Wire,
		/// already have their buttons and icon prefab when it first activates.
		/// </summary>
		static UIBuilder NewBuilder() => Wired<UIBuilder>(before: b =>
		{
			// The same setup is applied to the cage row and the house row prefab. Only the house
			// row also gets an ad unlock button.
			foreach (BuilderButton row in new BuilderButton[] { b.cageProgression, b.houseProgretionPrefab })
			{
				row.unlockButton.gameObject.AddComponent<ButtonBehavior>();
				row.houseUpgradePrefab = Icon();
			}
			b.houseProgretionPrefab.adUnlockButton.gameObject.AddComponent<ButtonBehavior>();
		});

		// The menu scene as FSMMenuSetup starts it: the regions' presets on the carousel (the jungle's with
		// its house and two cages), the menu cameras and the current character.
		static void MenuWorld()
		{
			Jungle();
			var preset = Wired<BuildingCarousel>("Preset", before: p =>
			{
				p.gameObject.AddComponent<Animator>();
				// Called three times, so broken, fixing and fixe each get a separate spots object
				// under the preset.
				Func<HouseConstructionSpots> spots = () => Wired<HouseConstructionSpots>(parent: p.transform);
				p.houseList.Add(new BuildingCarousel.FixableAsset { broken = spots(), fixing = spots(), fixe = spots() });
				// Two cages, one for each cage that Jungle puts in the region's data.
				p.cageList.Add(Wired<BuilderCage>(parent: p.transform));
				p.cageList.Add(Wired<BuilderCage>(parent: p.transform));
			});
			foreach (string id in new[] { "jungle", "desert", "arctic" })
			{
				// The jungle's DataRegion comes from Jungle(). The desert and arctic get one that
				// holds only an id, and all three regions share the one preset object.
				if (id != "jungle") Put("region_" + id, "DataRegion", Asset<DataRegion>("{ \"_id\": \"" + id + "\" }"));
				Put("region_" + id, id + "_RegionPreset", preset.gameObject);
			}
			var model = Wired<CharacterMenu>("Tom", before: m =>
			{
				m.gameObject.AddComponent<Animator>();
				// _projectilePrefab is a private serialized GameObject that Wire filled with a
				// child object. A View child is added under it before the model activates.
				new GameObject("View").transform.SetParent(((GameObject)typeof(CharacterMenu).GetField("_projectilePrefab", Private).GetValue(m)).transform);
			});
			Put("character_tom", "DataCharacter", Asset<DataPlayer>("{ \"characterId\": \"tom\" }"));
			// The field is private, so reflection sets the current character's menu prefab to the
			// wired model.
			typeof(DataCharacter).GetField("menuCharacterPrefab", Private).SetValue(Singleton<DataManager>.Instance.MemoryData.GetCurrentCharacter(), model.gameObject);
			var cameras = Wired<CameraMenuManager>("Cameras", before: c =>
			{
				c.ListCamera.Add(new CameraMenuManager.DirtyDicoCam { CameraId = ECameraMenuId.Custom, Camera = Wired<Cinemachine.CinemachineVirtualCamera>(parent: c.transform) });
				Wired<Cinemachine.CinemachineStateDrivenCamera>(parent: c.transform);
			});
			// The cameras start first, then the carousel loads and refreshes the current region's
			// upgrades, and the menu character comes last.
			cameras.Init();
			Singleton<BuildingCarouselManager>.Instance.Init();
			Singleton<BuildingCarouselManager>.Instance.RefreshCurrentRegionUpgrades();
			Singleton<CurrentCharacterMenu>.Instance.Init();
		}

		// A scene or prefab object as authored: every unset GameObject/component reference it (or a game
		// component it holds) serializes gets a child object, and unset lists come empty.
		static T Wired<T>(string name = null, Transform parent = null, Action<T> before = null) where T : Component
		{
			GameObject go = Child(name ?? typeof(T).Name, parent);
			// Components added to an inactive object do not run Awake or OnEnable. They first run
			// at the SetActive(true) below, after Wire and the callback have filled their fields.
			go.SetActive(false);
			// A type the object already has, such as RectTransform from Child, is reused rather
			// than added a second time.
			T component = go.GetComponent<T>() ?? go.AddComponent<T>();
			// Depth 3 lets component references be filled three levels down.
			Wire(component, 3);
			before?.Invoke(component);
			go.SetActive(true);
			return component;
		}

		static GameObject Child(string name, Transform parent)
		{
			var go = new GameObject(name);
			// Adding RectTransform replaces the plain Transform. A null parent leaves the object
			// at the scene root, and false keeps its local position.
			go.AddComponent<RectTransform>().SetParent(parent, false);
			return go;
		}

		static void Wire(Component component, int depth)
		{
			// The walk stops at MonoBehaviour, so Unity's own base fields are skipped. For
			// components that do not derive from it, the walk runs until BaseType is null.
			for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Fields that are neither public nor [SerializeField] are skipped, as are
					// fields already holding a value. A destroyed Unity object compares equal to
					// null and gets replaced. Value types always box to non-null, so ints, bools
					// and structs are never touched.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(component) is object value && !(value is UnityEngine.Object o && o == null)) continue;
					Type type = f.FieldType;
					// Activator passes 0 as the constructor argument: a List<> gets capacity 0 and
					// an array gets length 0, so both come out empty.
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || type.IsArray)
						f.SetValue(component, Activator.CreateInstance(type, 0));
					else if (type == typeof(GameObject))
						f.SetValue(component, Child(f.Name, component.transform));
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && depth > 0)
					{
						GameObject go = Child(f.Name, component.transform);
						Component child = go.GetComponent(type) ?? go.AddComponent(type);
						// Only components from the game's own assembly get their fields wired.
						// Library components such as Image or Camera are added as they are.
						if (type.Assembly == typeof(UIPanel).Assembly) Wire(child, depth - 1);
						f.SetValue(component, child);
					}
				}
		}

		// The menu's panel manager with the given panels registered, as FSMMenuSetup makes it.
		static UIMenuManager Menu(params (EMenuPanelID id, UIPanel panel)[] panels)
		{
			// SafeArea is created in the callback, so it exists before the canvas's components
			// first run.
			var canvas = Wired<CanvasScaler>("Canvas", before: c => Child("SafeArea", c.transform));
			canvas.gameObject.AddComponent<ScreenInformation>();
			canvas.gameObject.AddComponent<GraphicRaycaster>();
			var camera = Wired<Camera>("Camera");
			camera.tag = "MainCamera";
			camera.orthographic = true;
			camera.gameObject.AddComponent<Cinemachine.CinemachineBrain>();
			var database = ScriptableObject.CreateInstance<UIMenuDatabase>();
			// Each panel's GameObject is listed under its id as the database entry.
			database.panels = panels.Select(p => new DirtyDicoMenuPanel { id = p.id, panel = p.panel.gameObject }).ToList();
			UIMenuManager menu = Singleton<UIMenuManager>.Instance;
			// Both layouts must be set before Init, which places the panels.
			menu.defaultLayout = Child("Default", canvas.transform).transform;
			menu.popupLayout = Child("Popups", canvas.transform).transform;
			menu.Init(database);
			// The objects passed in are destroyed after Init, so from here on tests reach panels
			// only through GetPanel and ShowPanel.
			foreach (var p in panels) UnityEngine.Object.DestroyImmediate(p.panel.gameObject);
			menu.ResetPanels();
			return menu;
		}

		// A back button as the panels have them: Escape presses it when nothing covers it.
		static Button EscapeButton(Transform parent, UnityEngine.Events.UnityAction click)
		{
			GameObject go = Child("Back", parent);
			var button = go.AddComponent<Button>();
			button.targetGraphic = go.AddComponent<Image>();
			go.AddComponent<ButtonEscapeHandler>();
			button.onClick.AddListener(click);
			return button;
		}

		static void Escape()
		{
			// The press and the release fall in separate frames, so key-down and key-up are seen
			// in different updates.
			Input.PressKey(KeyCode.Escape);
			Engine.Step();
			Input.ReleaseKey(KeyCode.Escape);
			Engine.Step();
		}

		static ShopData Item(string id, ItemType type, CurrencyType buyWith, int price, int qty)
		{
			var item = ScriptableObject.CreateInstance<ShopData>();
			(item.ShopItemId, item.ItemType, item.BuyWith, item.ValueInCoinKeysOrToken, item.ShopItemQty) = (id, type, buyWith, price, qty);
			return item;
		}

		static void ShopItems(params ShopData[] items)
		{
			var database = ScriptableObject.CreateInstance<ShopItemDatabase>();
			database.StoreItems = items;
			Put("shop", "ShopItemDatabase", database);
		}

		static UIShop NewShop()
		{
			var shop = Wired<UIShop>();
			shop.UIShopHalfSizePanelPrefab = Wired<ShopHalfSizePanel>("Cell").gameObject;
			return shop;
		}

		[Fact]
		public void ShopOpensFromItsButtonExchangesKeysForCoinsAndClosesBackToTheMenu()
		{
			Boot();
			ShopItems(Item("coins_for_keys", ItemType.Coin, CurrencyType.Key, 10, 500));
			UIMenuManager menu = Menu((EMenuPanelID.UIShop, NewShop()), (EMenuPanelID.UIConfirmPurchase, Wired<UIConfirmPurchase>()),
				(EMenuPanelID.UIPopupCoinAndKey, Wired<UIPopupCoinAndKey>()), (EMenuPanelID.UIEconomy, Wired<UIEconomy>()), (EMenuPanelID.UIRegionSwitch, Wired<UIRegionSwitch>()));
			MenuWorld();
			// Twelve keys, so the 10-key item leaves 2.
			Progression.ModifyKeysNumber(12);
			var graph = new AnimatorGraph();
			graph.AddState("Menu", State<FSMMenuSelectLevel>());
			graph.AddState("Shop", State<FSMShop>(EMenuPanelID.UIShop, EMenuPanelID.UIEconomy));
			// The shop button must fire Alternate with AlternateId 4, and Close must fire Previous
			// with PreviousId 2, for these transitions to be taken.
			graph.AddTransition("Menu", "Shop", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 4));
			graph.AddTransition("Shop", "Menu", AnimatorCondition.Trigger("Previous"), AnimatorCondition.IntEquals("PreviousId", 2));
			var flow = Wired<Animator>("Flow");
			flow.Graph = graph;
			Engine.Run(2);

			Wired<UIShopBtn>().OnShopButton();
			Engine.Run(2);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Shop"));
			var shop = (UIShop)menu.GetPanel(EMenuPanelID.UIShop);
			Assert.True(shop.gameObject.activeSelf);
			// The cell is the one built from UIShopHalfSizePanelPrefab under UpperLevel. The
			// confirm panel appears after the shop's fade.
			shop.UpperLevel.GetComponentInChildren<ShopHalfSizePanel>().OnPurchaseRequest();
			Engine.RunSeconds(shop.FadeTime + 0.1f);
			var confirm = (UIConfirmPurchase)menu.GetPanel(EMenuPanelID.UIConfirmPurchase);
			Assert.True(confirm.gameObject.activeSelf);
			confirm.ConfirmPurchase();
			// Paying 10 of the 12 keys gives 500 coins and leaves 2 keys.
			Assert.Equal(500, Player.GetCoins());
			Assert.Equal(2, Player.GetKeys());
			// The confirm panel closes by itself within three seconds.
			Engine.RunSeconds(3f);
			Assert.False(confirm.gameObject.activeSelf);
			shop.Close();
			Engine.RunSeconds(1f);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Menu"));
			Assert.False(shop.gameObject.activeSelf);
			Assert.Empty(Exceptions);
		}

		[Fact]
		public void TutorialStepsAdvanceOnTheirEventsAndAreSaved()
		{
			Boot();
			Jungle();
			Put("tutorial", "Tutorial", Asset<TutoData>(@"{ ""BattleSteps"": [ { ""CompletionEvent"": 1 } ], ""BattleUISteps"": [ { ""CompletionEvent"": 1 } ],
				""MenuSteps"": [ { ""CompletionEvent"": 144 }, { ""CompletionEvent"": 128 } ], ""MenuUISteps"": [ { ""CompletionEvent"": 16 } ] }"));
			Singleton<TutoManager>.Instance.Init();
			Singleton<TutoManager>.Instance.ResetTuto();
			Progression.ModifyCoinsNumber(1000);
			Progression.ModifyKeysNumber(100);

			// Step 0 waits for a build or a cage (16 | 128); step 1 for a cage only.
			Assert.True(Progression.UpgradeHouse(0));
			// The first upgrade (100 coins) completes menu step 0 and the UI step waiting for 16,
			// so the step index moves to 1.
			Assert.Equal(1, Player.GetCurrentMenuTutoStep());
			Assert.True(Player.IsMenuUITutoDone());
			// The second upgrade (200 coins) is not a cage, so step 1 stays open.
			Assert.True(Progression.UpgradeHouse(0));
			Assert.Equal(1, Player.GetCurrentMenuTutoStep());
			Assert.False(Player.IsMenuTutoDone());
			// The cage completes step 1. The index stays at 1, the last step, as the reload then
			// shows.
			Assert.True(Progression.UnlockCage());
			Assert.True(Player.IsMenuTutoDone());

			PlayerData next = Reload();
			Assert.Equal(1, next.GetCurrentMenuTutoStep());
			Assert.True(next.IsMenuTutoDone());
			Assert.True(next.IsMenuUITutoDone());
		}

		[Fact]
		public void TutorialSavedPastItsLastStepCountsAsDone()
		{
			Boot();
			Put("tutorial", "Tutorial", Asset<TutoData>(@"{ ""BattleSteps"": [ {}, {} ], ""BattleUISteps"": [ {} ], ""MenuSteps"": [ {} ], ""MenuUISteps"": [ {} ] }"));
			Player.SetCurrentBattleTutoStep(5);
			Singleton<TutoManager>.Instance.Init();
			// A saved battle step of 5 is past the two battle steps, so Init pulls it back to 1,
			// the last index, and counts the battle tutorial as done.
			Assert.Equal(1, Player.GetCurrentBattleTutoStep());
			Assert.True(Player.IsBattleTutoDone());
			Assert.False(Player.IsMenuTutoDone());
		}

		[Fact]
		public void SettingsButtonShowsTheSettingsAndAppliesTheirSoundFlags()
		{
			Boot();
			Player.SetSoundSfx(false);
			Singleton<SoundManager>.Instance.Init();
			// With SFX saved as off, Init leaves the UI audio source disabled.
			Assert.False(Singleton<SoundManager>.Instance.UIDirectAudioSource.enabled);

			Menu((EMenuPanelID.UIRegionSwitch, Wired<UIRegionSwitch>()));
			MenuWorld();
			// The device's settings screen has music off and sounds on.
			UnityEngine.Object.FindObjectOfType<EditorApplicationPlugin>().MusicEnabled = false;
			var graph = new AnimatorGraph();
			graph.AddState("Menu", State<FSMMenuSelectLevel>());
			graph.AddState("Options", State<FSMMenuOptions>());
			// The settings button must fire Alternate with AlternateId 2 to reach Options.
			graph.AddTransition("Menu", "Options", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 2));
			graph.AddTransition("Options", "Menu", AnimatorCondition.Trigger("Previous"));
			var animator = Wired<Animator>("Flow");
			animator.Graph = graph;
			Engine.Run(2);
			Wired<UIGameSettingsBtn>().OnGameSettingsButton();
			// Three frames are enough for the options state to open and close again.
			Engine.Run(3);

			// The editor's settings close at once with the device's flags; the state goes back.
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Menu"));
			Assert.False(Singleton<SoundManager>.Instance.musicAudioSource.enabled);
			Assert.True(Singleton<SoundManager>.Instance.UIDirectAudioSource.enabled);
			Assert.Empty(Exceptions);
			PlayerData next = Reload();
			Assert.False(next.GetSoundMusic());
			Assert.True(next.GetSoundSfx());
		}

		[Fact]
		public void DebugMenuEntriesDoTheirAction()
		{
			DebugMenu debug = BootFromTheStart();
			debug._OnDebugButtonClicked("Give me gold");
			debug._OnDebugButtonClicked("Give me desert_currency");
			debug._OnDebugButtonClicked("No such entry");
			// The gold entry gives 10000 coins and the desert entry 10 desert_currency. The
			// unknown entry changes nothing, and jungle_currency stays at 0.
			Assert.Equal(10000, Player.GetCoins());
			Assert.Equal(10, Player.GetCurrency("desert_currency"));
			Assert.Equal(0, Player.GetCurrency("jungle_currency"));
			Assert.Equal(10000, Reload().GetCoins());
		}

		[Fact]
		public void DebugEntryThatRestartsBootsAgainToTheMenu()
		{
			DebugMenu debug = BootFromTheStart();
			var scenes = new List<string>();
			// Only scenes loaded after the entry is pressed are recorded. The handler is removed
			// before the asserts.
			Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> loaded = (scene, mode) => scenes.Add(scene.name);
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += loaded;
			debug._OnDebugButtonClicked("Complete tutorial");
			Engine.RunSeconds(2f);
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loaded;
			// The restart loads the startup scene again, passes through the jungle intro and ends
			// on the menu, with both tutorials marked done.
			Assert.Equal(new[] { "Startup", "JungleIntro", "Menu" }, scenes);
			Assert.Equal(StateMachineState.MENU_MAINMENU, Singleton<GameManager>.Instance.state);
			Assert.True(Player.IsMenuTutoDone() && Player.IsBattleTutoDone());
			Assert.Empty(Exceptions);
		}

		[Fact]
		public void DebugLanguageSwitchChangesTheGoButton()
		{
			DebugMenu debug = BootFromTheStart();
			var button = new GameObject("GoButton");
			// Both sprites are set while the object is inactive, so its scripts first run with
			// them in place.
			button.SetActive(false);
			var go = button.AddComponent<Image>();
			var localized = button.AddComponent<GoButtonImageLocalized>();
			localized.ChineseGo = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
			localized.DefaultGo = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
			button.SetActive(true);
			// English comes first, so the default sprite is shown on enable.
			Assert.Same(localized.DefaultGo, go.sprite);

			debug._OnDebugButtonClicked("Switch language");
			Assert.Equal("Chinese", Localization.Instance.CurrentLanguage);
			Assert.Same(localized.ChineseGo, go.sprite);
			debug._OnDebugButtonClicked("Switch language");
			// A second switch goes back to English.
			Assert.Equal("English", Localization.Instance.CurrentLanguage);
		}

		[Fact]
		public void BuilderUpgradesAHouseAndOpensACageThroughTheirStates()
		{
			Boot();
			UIMenuManager menu = Menu((EMenuPanelID.UIBuilder, NewBuilder()), (EMenuPanelID.UIPopupCoinAndKey, Wired<UIPopupCoinAndKey>()),
				(EMenuPanelID.UIEconomyNoShopBtn, Wired<UIEconomy>()));
			MenuWorld();
			// 250 coins pay the first upgrade (100) but not the second (200); 20 keys pay the
			// first cage (5).
			Progression.ModifyCoinsNumber(250);
			Progression.ModifyKeysNumber(20);
			// The tutorial is at a step that focuses the house rows, until a build.
			var focus = Asset<MenuUITutoStep>("{ \"FocusOnHouseProgression\": true }");
			(focus._animatorController, focus._flow) = (new RuntimeAnimatorController(), new MenuPanelParameters { AllGates = { new MenuPanel() } });
			var tuto = Asset<TutoData>(@"{ ""BattleSteps"": [ {} ], ""BattleUISteps"": [ {} ], ""MenuSteps"": [ {} ], ""MenuUISteps"": [ { ""CompletionEvent"": 16 } ] }");
			tuto.MenuUISteps[0].mtsUI = focus;
			Put("tutorial", "Tutorial", tuto);
			Singleton<TutoManager>.Instance.Init();
			Singleton<TutoManager>.Instance.ResetTuto();
			var graph = new AnimatorGraph();
			graph.AddState("Collection", State<FSMCollection>(EMenuPanelID.UIBuilder));
			graph.AddState("House", State<FSMHouseUpgrading>());
			graph.AddState("Cage", State<FSMCageOpening>());
			graph.AddState("Menu");
			graph.AddTransition("Collection", "House", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 1));
			graph.AddTransition("Collection", "Cage", AnimatorCondition.Trigger("Continue"));
			graph.AddTransition("House", "Collection", AnimatorCondition.Trigger("Continue"));
			graph.AddTransition("Cage", "Collection", AnimatorCondition.Trigger("Continue"));
			graph.AddTransition("Collection", "Menu", AnimatorCondition.Trigger("Previous"));
			var flow = Wired<Animator>("Flow");
			flow.Graph = graph;
			Engine.RunSeconds(1f);

			var builder = (UIBuilder)menu.GetPanel(EMenuPanelID.UIBuilder);
			// The jungle's one house row has its unlock button lifted above the tutorial's overlay.
			BuilderHouseButton row = builder.progressionContainer.GetComponentInChildren<BuilderHouseButton>();
			// A missing Canvas gives null, which Assert.True(bool?) also fails.
			Assert.True(row.unlockButton.GetComponent<Canvas>()?.overrideSorting);
			row.unlockButton.onClick.Invoke();
			// 250 − 100 = 150 coins, and the build completes the UI step waiting for 16.
			Assert.Equal(150, Player.GetCoins());
			Assert.True(Player.IsMenuUITutoDone());
			Engine.Run(2);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("House"));
			Engine.RunSeconds(5f);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Collection"));
			// One upgrade done puts the house at status 1.
			Assert.Equal(1, Singleton<BuildingCarouselManager>.Instance.currentRegionPreset.GetStatus(0));

			builder.OnCageUnlockPressed();
			// 20 − 5 = 15 keys for the first cage.
			Assert.Equal(15, Player.GetKeys());
			Engine.RunSeconds(6f);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Collection"));

			// A video watched to its end pays the house's last upgrade: its row shows the house done.
			var video = UnityEngine.Object.FindObjectOfType<EditorVideoPlugin>();
			video.RewardedVideoLoaded = true;
			// The row is looked up again so the check reads the row in the container now.
			row = builder.progressionContainer.GetComponentInChildren<BuilderHouseButton>();
			builder.OnAdHouseUpgradePressed(0);
			video._OnRewardedVideoClosed("video:true");
			Assert.True(row.checkMark.activeSelf);
			Engine.RunSeconds(5f);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Collection"));

			builder.Close();
			Engine.Run(2);
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Menu"));
			Assert.Empty(Exceptions);
			PlayerData next = Reload();
			// Two house upgrades and one cage were saved. Coins stay at 150 because the video paid
			// the 200-coin upgrade.
			Assert.Equal(2, next.GetHousesLevelInRegion("jungle", 0));
			Assert.Equal(1, next.GetNbCagesUnlockedInRegion("jungle"));
			Assert.Equal(150, next.GetCoins());
		}

		[Fact]
		public void EscapePressesTheBackButtonAndTheMenuStateGoesBack()
		{
			Boot();
			UIMenuManager menu = Menu((EMenuPanelID.UIEconomy, Wired<UIEconomy>()), (EMenuPanelID.UICarousel, Wired<UIPanel>()));
			MenuWorld();
			Wired<EventSystem>();
			Wired<UIEscapeHandler>();
			var graph = new AnimatorGraph();
			graph.AddState("SelectPlayer", State<FSMMenuSelectPlayer>(EMenuPanelID.UICarousel));
			graph.AddState("Menu");
			graph.AddTransition("SelectPlayer", "Menu", AnimatorCondition.Trigger("Previous"));
			var flow = Wired<Animator>("Flow");
			flow.Graph = graph;
			Engine.RunSeconds(1f);
			UIPanel carousel = menu.GetPanel(EMenuPanelID.UICarousel);
			// The carousel's back button closes it, and closing fires Previous.
			EscapeButton(carousel.transform, carousel.Close);

			Escape();
			Assert.True(flow.GetCurrentAnimatorStateInfo(0).IsName("Menu"));
			Assert.Empty(Exceptions);
		}

		[Fact]
		public void EscapeOpensTheQuitPromptThenClosesItAndItsButtonQuits()
		{
			Boot();
			UIMenuManager menu = Menu((EMenuPanelID.UIConfirmationExitGame, Wired<UIQuitGame>()));
			Wired<EventSystem>();
			Wired<UIEscapeHandler>();
			var quit = (UIQuitGame)menu.ShowPanel(EMenuPanelID.UIConfirmationExitGame);
			EscapeButton(quit.transform, quit.OpenPopUp);
			// closePanel is private, so it is read through reflection.
			var closePanel = (GameObject)typeof(UIQuitGame).GetField("closePanel", Private).GetValue(quit);
			// As the last sibling, the prompt's buttons lie over the back button that opens it.
			closePanel.transform.SetAsLastSibling();
			EscapeButton(closePanel.transform, quit.ClosePopUp);
			Button yes = EscapeButton(closePanel.transform, quit.QuitGame);
			// The yes button has no escape handler and is moved aside, so Escape never presses it
			// and it does not sit over the back buttons.
			UnityEngine.Object.DestroyImmediate(yes.GetComponent<ButtonEscapeHandler>());
			yes.transform.localPosition = new Vector3(300f, 0f, 0f);
			Engine.RunSeconds(1f);

			Escape();
			// The open prompt sets timeScale to 0.
			Assert.Equal(0f, Time.timeScale);
			// The prompt's own back button now covers the one that opened it.
			Escape();
			Assert.Equal(1f, Time.timeScale);
			// The third Escape opens the prompt again, so its buttons are active. The last Button
			// found in the hierarchy is then the yes button.
			Escape();
			quit.GetComponentsInChildren<Button>().Last().onClick.Invoke();
			Assert.Equal(1f, Time.timeScale);
			// Quitting sets timeScale back to 1 and asks the engine to quit.
			Assert.True(Engine.QuitRequested);
		}

		[Fact]
		public void AbConfigurationSwitchesTheProgressionDataAndIsSaved()
		{
			Boot();
			Jungle();
			var ab1 = ScriptableObject.CreateInstance<ProgressionData>();
			var ab2 = Asset<ProgressionData>(@"{ ""overallKeyCostMultiplier"": 1.5 }");
			ab1.name = "AB1";
			ab2.name = "AB2";
			var database = ScriptableObject.CreateInstance<ProgressionDatabase>();
			database.progressionDatas = new List<ProgressionData> { ab1, ab2 };
			Put("main_bundle", "ProgressionDatabase", database);
			// Jungle gives cage 1 a cost of 10 keys; the default data AB1 leaves it unchanged.
			Assert.Equal(10, Progression.GetCageKeyCost(1));

			// A configuration naming no data set changes nothing.
			var device = UnityEngine.Object.FindObjectOfType<EditorApplicationPlugin>();
			// ExternalConfiguration is still unset here.
			device._OnConfigurationStateChanged("true");
			Assert.Equal(10, Progression.GetCageKeyCost(1));
			// The device received a configuration naming AB2.
			device.ExternalConfiguration = @"{ ""gE"": { ""dT"": ""AB2"" } }";
			device._OnConfigurationStateChanged("true");
			// 10 × 1.5 = 15.
			Assert.Equal(15, Progression.GetCageKeyCost(1));
			Assert.Equal("AB2", Reload().GetABTestConfiguration());
		}

		[Fact]
		public void ShopPaysOnlyWithEnoughOfTheItemsCurrency()
		{
			Boot();
			ShopData tokens = Item("keys_for_tokens", ItemType.Key, CurrencyType.RegionToken, 2, 5);
			tokens.RegionTokenId = "jungle_currency";
			ShopItems(Item("coins_for_keys", ItemType.Coin, CurrencyType.Key, 10, 500), Item("keys_for_coins", ItemType.Key, CurrencyType.Coin, 100, 3), tokens);
			ShopManager shop = Singleton<ShopManager>.Instance;
			Progression.ModifyKeysNumber(3);
			Progression.ModifySpecialCurrency("jungle_currency", 3);

			// Three keys against a price of 10 leaves 7 missing.
			Assert.False(shop.PurchaseStoreItem("coins_for_keys", out int missing));
			Assert.Equal(7, missing);
			Assert.False(shop.PurchaseStoreItem("keys_for_coins", out missing));
			// No coins against a 100-coin price, and the test expects missing to be 0 here.
			Assert.Equal(0, missing);
			// 3 tokens pay 2, leaving 1, which is too few for the second try.
			Assert.True(shop.PurchaseStoreItem("keys_for_tokens", out missing));
			Assert.False(shop.PurchaseStoreItem("keys_for_tokens", out missing));
			Assert.False(shop.PurchaseStoreItem("no_such_item", out missing));
			Assert.Equal(1, Player.GetCurrency("jungle_currency"));
			// 3 + 5 keys from the token purchase.
			Assert.Equal(8, Player.GetKeys());
			Progression.ModifyCoinsNumber(100);
			Assert.True(shop.PurchaseStoreItem("keys_for_coins", out missing));
			Assert.Equal(0, Player.GetCoins());
			// 100 coins pay the 100-coin item, and 8 + 3 = 11 keys.
			Assert.Equal(11, Player.GetKeys());
		}

		[Fact]
		public void StoreReportsGiveInAppPricesAndItemsAndAreSaved()
		{
			Boot();
			ShopItems(Item("keys_iap", ItemType.Key, CurrencyType.iAP, 0, 50), Item("coins_for_keys", ItemType.Coin, CurrencyType.Key, 10, 500));
			Put("characters", "CharacterDatabase", Asset<CharacterDatabase>(@"{ ""_characters"": [ { ""_id"": ""tom"" }, { ""_id"": ""ginger"", ""costType"": 3, ""inAppKey"": ""ginger_iap"" } ] }"));
			ShopManager shop = Singleton<ShopManager>.Instance;
			var store = UnityEngine.Object.FindObjectOfType<EditorStorePlugin>();
			store._PurchasesReady(@"{ ""purchases"": [ { ""purchaseId"": ""keys_iap"", ""localisedPrice"": ""0,99 EUR"", ""items"": [ { ""name"": ""keys"", ""amount"": 60 } ] },
				{ ""purchaseId"": ""coins_for_keys"", ""localisedPrice"": ""1 EUR"", ""items"": [] } ] }");
			// The store's price and item amount (60) override the item's own quantity of 50.
			Assert.Equal("0,99 EUR", shop.GetShopDataOverride("keys_iap").IAPLOCALPRICE);
			Assert.Equal(60, shop.GetShopDataOverride("keys_iap").IAPQTY);
			// coins_for_keys is bought with keys, not iAP, so it gets no override.
			Assert.Null(shop.GetShopDataOverride("coins_for_keys"));

			// A failed purchase pays nothing.
			store._HandleFailedPurchase(@"{ ""purchaseId"": ""keys_iap"", ""items"": [ { ""name"": ""keys"", ""amount"": 60 } ] }");
			Assert.Equal(0, Player.GetKeys());
			store._HandleSuccessfulPurchase(@"{ ""purchaseId"": ""keys_iap"", ""items"": [ { ""name"": ""keys"", ""amount"": 60 } ] }");
			// ginger_iap matches the inAppKey of the ginger character, so its success unlocks the
			// character.
			store._HandleSuccessfulPurchase(@"{ ""purchaseId"": ""ginger_iap"", ""items"": [ { ""name"": ""unlock"", ""amount"": 1 } ] }");
			PlayerData next = Reload();
			Assert.Equal(60, next.GetKeys());
			Assert.True(next.IsCharacterUnlocked("ginger"));
		}

		[Fact]
		public void FreeOfferIsClaimedOnceThenCountsDown()
		{
			Boot();
			ShopData free = Item("free", ItemType.Other, CurrencyType.FreeOffer, 0, 0);
			// The claimable coins are set on the Offer item: 40 coins.
			free.Offer = Item("offer", ItemType.Coin, CurrencyType.FreeOffer, 0, 40);
			ShopItems(free);
			UIMenuManager menu = Menu((EMenuPanelID.UIShop, NewShop()), (EMenuPanelID.UIPopupCoinAndKey, Wired<UIPopupCoinAndKey>()), (EMenuPanelID.UIEconomy, Wired<UIEconomy>()));
			var shop = (UIShop)menu.ShowPanel(EMenuPanelID.UIShop);
			Assert.True(shop.UIShopFreeOfferPanel.gameObject.activeSelf);

			// With no hours to wait, an offer whose coins were cut short by closing the shop is there
			// again on the next open.
			shop.GetFreeOffer();
			menu.HidePanel(EMenuPanelID.UIShop);
			Engine.RunSeconds(1f);
			menu.ShowPanel(EMenuPanelID.UIShop);
			// From here each claim must wait 24 hours.
			free.HoursBeforeNextOffer = 24f;

			// A second tap while the coins fly buys nothing more.
			shop.GetFreeOffer();
			shop.GetFreeOffer();
			// 40 coins from the first claim plus 40 from this one; the second tap adds nothing.
			Assert.Equal(80, Player.GetCoins());
			Engine.RunSeconds(2f);
			Assert.False(shop.UIShopFreeOfferPanel.gameObject.activeSelf);
			Assert.True(shop.UIShopDailyOfferPanel.gameObject.activeSelf);
			// A wait of 24 hours shows on the clock as just under 24:00:00.
			Assert.StartsWith("23:59:", shop.UIShopDailyOfferPanel.Clock.TextClock.text);
			Assert.Empty(Exceptions);
		}
	}
}
