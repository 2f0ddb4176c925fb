using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cinemachine;
using JaltaTor.Data;
using JaltaTor.FSM;
using JaltaTor.Terrain.Coins;
using JaltaTor.Terrain.Ground;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using P = JaltaTor.EGamePanelID;
using Object = UnityEngine.Object;

namespace JaltaTor.Tests
{
	// The battle (aim, fire, impacts, rating, enemy turn, power-ups, pickups, win, defeat) through the game's
	// flow states. The battle scene, prefabs and data are not part of the code: each test builds them with the
	// game's components and fields set as they would be; the game generates the arena and spawns the fighters
	// from the data as FSMBattleReset does.
	public class BattleJobsTests
	{
		static string ThisFile([CallerFilePath] string path = null) => path;

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// A serialized field, as a prefab or data asset sets it.
		static T Set<T>(T target, string field, object value)
		{
			for (var t = target.GetType(); ; t = t.BaseType)
			{
				var f = t.GetField(field, Fields);
				if (f != null) { f.SetValue(target, value); return target; }
			}
		}

		static T Asset<T>(string json = "{}") where T : ScriptableObject
		{
			var so = ScriptableObject.CreateInstance<T>();
			JsonUtility.FromJsonOverwrite(json, so);
			return so;
		}

		static MemoryData Memory => Singleton<DataManager>.Instance.MemoryData;

		// An asset of a battle bundle (no data file holds them), handed to the loaded bundle.
		static void Put(string bundle, string name, Object asset)
		{
			var bundles = Singleton<DataManager>.Instance.GetComponent<AssetBundleManager>().LoadedBundles;
			if (!bundles.ContainsKey(bundle)) bundles[bundle] = new LoadedBundle(null, true);
			bundles[bundle].Objects[name] = asset;
		}

		// Prefabs sit under an inactive holder, so they never wake; the game makes the copies.
		static Transform prefabs;
		static GameObject Prefab(string name, Transform parent = null, string layer = "Default")
		{
			var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
			go.transform.SetParent(parent ?? prefabs, false);
			return go;
		}

		static RectTransform Rect(string name, Transform parent)
		{
			var rect = new GameObject(name).AddComponent<RectTransform>();
			rect.SetParent(parent, false);
			return rect;
		}

		static T Add<T>(Transform parent, string name = null) where T : Component => Rect(name ?? typeof(T).Name, parent).gameObject.AddComponent<T>();

		// A panel prefab whose object fields each hold an object of their own.
		static T Panel<T>(UIGameDatabase db, EGamePanelID id) where T : UIPanel
		{
			var go = Prefab(id.ToString());
			go.AddComponent<RectTransform>();
			var panel = go.AddComponent<T>();
			for (var t = typeof(T); t != typeof(UIPanel); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(RectTransform))
						f.SetValue(panel, f.FieldType == typeof(GameObject) ? Rect(f.Name, panel.transform).gameObject : Rect(f.Name, panel.transform));
					else if (typeof(Component).IsAssignableFrom(f.FieldType))
						f.SetValue(panel, Rect(f.Name, panel.transform).gameObject.AddComponent(f.FieldType));
				}
			db.panels.Add(new DirtyDicoGamePanel { id = id, panel = go });
			return panel;
		}

		static AnimatorGraph Graph(params (string from, string to, string trigger)[] transitions)
		{
			var graph = new AnimatorGraph();
			foreach (var (from, to, trigger) in transitions)
			{
				if (graph.Layers[0].Find(from) == null) graph.AddState(from);
				if (graph.Layers[0].Find(to) == null) graph.AddState(to);
				graph.AddTransition(from, to, AnimatorCondition.Trigger(trigger));
			}
			return graph;
		}

		// A fighter's prefab and data. Its model plays "Fired" in a state whose end shoots (ChangeFireState);
		// an enemy's brain aims, shoots and taps on Continue.
		static T Character<T>(string id) where T : DataPlayableCharacter
		{
			var root = Prefab(id);
			var instance = (PlayableInstance)root.AddComponent(typeof(T) == typeof(DataPlayer) ? typeof(Player) : typeof(Enemy));
			root.AddComponent<CharacterPhysiqueBehaviour>();
			var body = root.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f; // it stands on its island; with no contacts here, drag stands for the ground's friction
			body.drag = 8f;
			instance.Model = Prefab("Model", root.transform);
			var look = Graph(("Idle", "Fire", "Fired"));
			look.Layers[0].Find("Fire").Behaviours.Add(ScriptableObject.CreateInstance<ChangeFireState>());
			look.Layers[0].Find("Fire").Length = 0.2f;
			look.AddTransition("Fire", "Idle").ExitTime = 1f;
			(root.GetComponent<CharacterState>().mAnimator = instance.Model.AddComponent<Animator>()).Graph = look;
			foreach (var (part, y) in new[] { ("Head", 1f), ("Leg", 0.4f) })
			{
				var collider = Prefab(part, root.transform, instance is Player ? "Player" : "Enemy").AddComponent<CircleCollider2D>();
				collider.gameObject.tag = part;
				collider.transform.localPosition = new Vector3(0f, y, 0f);
			}
			instance.HeadLocator = instance.ControllerOrigin = instance.HeadCollider = root.transform.Find("Head");
			instance.BodyCollider = root.transform.Find("Leg");
			instance.ProjectileOrigin = Prefab("Origin", root.transform).transform;
			instance.tempProjectileOrigin = Prefab("TempOrigin", root.transform).transform;
			instance.tempProjectileOrigin.localPosition = Vector3.up;
			if (instance is Enemy enemy)
			{
				var brain = Graph(("Wait", "Aim", "Continue"), ("Aim", "Shoot", "Continue"), ("Shoot", "Tap", "Continue"), ("Tap", "Wait", "Continue"));
				var aim = ScriptableObject.CreateInstance<AIAim>();
				aim.timeToAime = 0.5f;
				brain.Layers[0].Find("Aim").Behaviours.Add(aim);
				brain.Layers[0].Find("Shoot").Behaviours.Add(ScriptableObject.CreateInstance<AIShoot>());
				brain.Layers[0].Find("Tap").Behaviours.Add(ScriptableObject.CreateInstance<AITap>());
				(enemy.Behavior = root.AddComponent<Animator>()).Graph = brain;
			}

			var data = Asset<T>("{\"maxHp\":100}");
			Set(Set(data, "characterId", id), "characterPrefab", root);
			Set(data, "_projectileParameters", Asset<ProjectileParameters>("{\"_shotPower\":20,\"_projectileSpeedMultiplier\":1,\"_damage\":40,\"_splashRadius\":1.5}"));
			Set(data, "_characterSequenceData", Asset<CharacterSequenceData>());
			Set(data, "characterMiniIcon", Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero, 1f));
			var ball = Prefab("Ball");
			ball.AddComponent<Rigidbody2D>();
			ball.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D();
			Set(ball.AddComponent<Projectile>(), "model", Prefab("Model", ball.transform));
			data.projectilePrefab = data.transformedProjectilePrefab = new List<GameObject> { ball };
			return data;
		}

		static void BuildPanels(UIGameDatabase db)
		{
			var rating = Panel<UIShootAccuracy>(db, P.UIShootAccuracy);
			rating.greenMessage = rating.purpleMessage = rating.orangeMessage = new List<ShootAccuracyText> { Add<ShootAccuracyText>(rating.transform) };
			Rect("Coin", Rect("Group", rating.CoinGain.transform));
			rating.coinsDrop = new List<RectTransform> { Rect("Drop0", rating.transform), Rect("Drop1", rating.transform) };
			Set(Panel<UIBattleCollectable>(db, P.UICoins), "_coinThingsToBlink", new List<Image>());
			Panel<UIPickUp>(db, P.UIPickUp);
			var collectable = Panel<UICollectable>(db, P.UICollectable);
			Rect("Icon", collectable.raccoonBox.transform);
			Set(collectable, "specialCurrencies", new[] { Add<Image>(collectable.transform).gameObject });
			Panel<UIBattleWin>(db, P.UIBattleWin);
			Panel<UIBattleLose>(db, P.UIBattleLose);
			Panel<UIThumbnailGoToEnemies>(db, P.UIThumbnail).SideGroup.AddComponent<UIDragHandler>();
			Panel<UIThumbnailGoToPlayers>(db, P.UIThumbnailPlayers).SideGroup.AddComponent<UIDragHandler>();
			var powerUps = Panel<UIPowerUppanel>(db, P.UIPowerupPanel);
			powerUps.powerUpButtons.buttonSprite = powerUps.powerUpButtons.gameObject.AddComponent<Image>();
			Panel<UIPowerup>(db, P.UIPowerupFireButton);
			var aiming = Panel<UISwingAimingLine>(db, P.UISwingAimingLine);
			var ghost = Rect("Ghost", aiming.transform);
			Add<Image>(ghost, "Dot");
			Add<Image>(ghost, "Dot");
			Rect("Mask", Add<Image>(aiming.transform, "Arrow").transform);
			Panel<UIPanel>(db, P.UISplashThem);
			var intro = Panel<UIIntro>(db, P.UIIntro);
			foreach (var bar in new[] { intro.playersBars, intro.v, intro.ennemiesBars })
				bar.SideGroup = Rect("Side", bar.transform).gameObject;
			var portrait = Prefab("Portrait");
			Set(Set(portrait.AddComponent<UIEnnemyIcon>(), "EnnemyBg", Add<Image>(portrait.transform, "Bg").gameObject), "CharacterAvatar", Add<Image>(portrait.transform, "Avatar").gameObject);
			Set(Set(intro, "EnnemiesGroup", intro.transform), "playersGroup", intro.transform);
			intro.ennemyPortraitPrefab = intro.playerPortraitPrefab = portrait;
		}

		// The battle scene with its terrain, and the assets of the battle bundles.
		static TerrainGround BattleScene()
		{
			Engine.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-battle-" + Guid.NewGuid().ToString("N"));
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "JaltaTor", "StreamingAssets");
			prefabs = new GameObject("Prefabs").transform;
			prefabs.gameObject.SetActive(false);

			var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
			foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
				field.SetValue(sound, sound.gameObject.AddComponent<AudioSource>());
			Memory.Initialisation(null);
			sound.Init();
			Put("region_jungle", "DataRegion", Asset<DataRegion>("{\"specialCurrencies\":[]}"));
			Put("battle_generic", "FlyingCoinsParameters", Asset<FlyingCoinsParameters>());
			Put("controller_swing", "Swing Controller", Asset<SwingSOController>());
			Put("controller_swing", "Swing CM Blends", Asset<CinemachineBlenderSettings>());
			Put("controller_swing", "Swing Aiming Parameters", Asset<SwingAimingParameters>());
			var lifebar = Prefab("Canvas_Ws");
			lifebar.AddComponent<Canvas>();
			Set(Set(Add<UIWSLifebar>(lifebar.transform), "characterLifeBar", Add<Slider>(lifebar.transform)), "characterLifeDelimiter", Prefab("Delimiter", lifebar.transform));
			Put("ui_battle", "Canvas_Ws", lifebar);
			Put("character_tom", "DataCharacter", Character<DataPlayer>("tom"));
			Put("enemy_coon", "DataEnemy", Character<DataEnemy>("coon"));
			var db = Asset<UIGameDatabase>();
			db.panels = new List<DirtyDicoGamePanel>();
			BuildPanels(db);
			Put("ui_battle", "UIGameDatabase", db);

			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>().orthographic = true;
			camera.AddComponent<CinemachineBrain>();
			(camera.AddComponent<FadeCamera>().Dark = new GameObject("Dark")).AddComponent<MeshRenderer>();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			Rect("SafeArea", new GameObject("Canvas").transform).parent.gameObject.AddComponent<ScreenInformation>();
			Add<UIRunningWheel>(new GameObject("UI").transform).transform.parent.gameObject.AddComponent<UIGameManager>();

			var rig = new GameObject("Cameras");
			rig.SetActive(false);
			var cameras = rig.AddComponent<CameraManager>();
			cameras.ListCamera = new List<CameraManager.DirtyDicoCam>();
			foreach (ECameraId id in Enum.GetValues(typeof(ECameraId)))
			{
				var cam = Add<CinemachineVirtualCamera>(rig.transform, id.ToString());
				cam.gameObject.AddComponent<CinemachineCameraOffset>();
				cameras.ListCamera.Add(new CameraManager.DirtyDicoCam { CameraId = id, Camera = cam });
			}
			rig.AddComponent<CinemachineConfiner>();
			rig.AddComponent<CinemachineStateDrivenCamera>();
			cameras.TomTeamTG = Add<CinemachineTargetGroup>(rig.transform);
			cameras.RaccoonTeamTG = Add<CinemachineTargetGroup>(rig.transform);
			cameras.ProjectileTG = Add<CinemachineTargetGroup>(rig.transform);
			cameras.customTranformFollow = Rect("Follow", rig.transform);
			cameras.customTranformFollow2 = Rect("Follow2", rig.transform);
			rig.SetActive(true);

			// The arena: one island on each side, 10 units of sea between them.
			var ground = new GameObject("Terrain");
			ground.SetActive(false);
			var terrain = ground.AddComponent<TerrainGround>();
			Set(Set(terrain, "_dimensions", Asset<TerrainDimensions>()), "_materials", Asset<TerrainMaterials>());
			Set(terrain, "_visualParameters", Asset<TerrainVisualParameters>("{\"_propsData\":[]}"));
			Add<PolygonCollider2D>(ground.transform, "CameraConfiner");
			ground.SetActive(true);
			return terrain;
		}

		// The battle scene, and what FSMBattleSetup/FSMBattleReset make of it: the arena, "tom" and the enemies.
		static (Player player, Enemy enemy) NewBattle(DataBrain brain = null, int enemies = 1)
		{
			var terrain = BattleScene();
			var cameras = Singleton<CameraManager>.Instance;
			const string island = "{\"_islandNumber\":{\"_values\":[1],\"_weights\":[1]},\"_islandWidth\":{\"_start\":4,\"_length\":1},"
				+ "\"_platformNumber\":{\"_values\":[0],\"_weights\":[1]},\"_platformLength\":{\"_values\":[1],\"_weights\":[1]}}";
			var arena = Asset<TerrainProceduralParameters>("{\"_useSeed\":true,\"_seedValue\":7,\"_opponentDistance\":{\"_min\":10,\"_max\":10}}");
			Set(Set(arena, "_archipelagoPlayers", Asset<ArchipelagoProceduralParameters>(island)), "_archipelagoEnemies", Asset<ArchipelagoProceduralParameters>(island));
			terrain.CreateTerrainProcedural(arena, 1, enemies, 0, new List<GameObject>());
			SceneManager.LoadScene("Jungle", LoadSceneMode.Additive);
			Engine.Step();

			Game.RegionScene = SceneManager.GetSceneByName("Jungle");
			UI.Init(Memory.GetUiBattleDatabase());
			Singleton<PlayerController>.Instance.Init();
			cameras.Init(Memory.GetCameraData());
			Game.BattleState = new BattleState();
			for (int i = 0; i < enemies; i++)
				Game.BattleState.SelectedRaccoons.Add(new ConfiguredEnemy { enemy_id = "coon", brain = brain });
			Singleton<EnemyManager>.Instance.SpawnRaccoons(enemies);
			Singleton<PlayerManager>.Instance.SpawnPlayers(1);
			Singleton<AimingManager>.Instance.Init();
			cameras.ResetPlayers();
			cameras.ResetCameraConfiner(terrain.CameraConfiner);
			UI.ResetPanels();
			Singleton<PlayerManager>.Instance.ResetPlayers();
			Singleton<EnemyManager>.Instance.ResetEnemies();
			Engine.Step();
			return (Singleton<PlayerManager>.Instance.GetOwner(), Singleton<EnemyManager>.Instance.GetCurrent());
		}

		// A flow animator (the battle controller's states), entered at its first state. Transitions are
		// "From>To" on Continue, "From>To:n" on Alternate n, "From>To:P" on Previous, "From>To:Name" on that trigger.
		static Animator Flow(string transitions, params (string name, StateMachineBehaviour state)[] states)
		{
			var graph = new AnimatorGraph();
			foreach (var (name, state) in states)
			{
				if (state is GameStateMachinePanel panel && panel.panelsToShow == null) panel.panelsToShow = new List<EGamePanelID>();
				graph.AddState(name, state ?? ScriptableObject.CreateInstance<FlowTestState>());
			}
			foreach (string t in transitions.Split(','))
			{
				string[] p = t.Trim().Split('>', ':');
				graph.AddTransition(p[0], p[1], p.Length == 2 ? new[] { AnimatorCondition.Trigger("Continue") }
					: p[2] == "P" ? new[] { AnimatorCondition.Trigger("Previous") }
					: !char.IsDigit(p[2][0]) ? new[] { AnimatorCondition.Trigger(p[2]) }
					: new[] { AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", int.Parse(p[2])) });
			}
			var animator = new GameObject("Battle").AddComponent<Animator>();
			animator.Graph = graph;
			return Game.CurrentAnimator = animator;
		}

		static (string, StateMachineBehaviour) S<T>(string name, params EGamePanelID[] panels) where T : GameStateMachinePanel
		{
			var state = ScriptableObject.CreateInstance<T>();
			state.panelsToShow = panels.ToList();
			return (name, state);
		}

		static bool In(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);

		// One frame of a finger on the screen, at a point in screen heights as InputManager reports it.
		static void Touch(TouchPhase phase, Vector2 point)
		{
			Input.QueueTouches(new UnityEngine.Touch { fingerId = 1, phase = phase, position = point * Screen.height });
			Engine.Step();
		}

		// A swipe over a thumbnail, as the event system hands it to the thumbnail's drag handler.
		static void Swipe(EGamePanelID id, float dx)
		{
			var handler = UI.GetPanel(id).GetComponentInChildren<UIDragHandler>();
			var data = new PointerEventData(EventSystem.current) { position = new Vector2(960f, 100f) };
			handler.OnPointerDown(data);
			for (int i = 0; i < 5; i++, Engine.Step())
			{
				data.position += new Vector2(dx / 5f, 0f);
				handler.OnDrag(data);
			}
			handler.OnPointerUp(data);
			Engine.Run(3);
		}

		static ProjectileManager Shots => Singleton<ProjectileManager>.Instance;
		static GameManager Game => Singleton<GameManager>.Instance;
		static UIGameManager UI => Singleton<UIGameManager>.Instance;

		static void HitHead(PlayableInstance target, float damage) => target.Hit(target.HeadCollider.GetComponent<Collider2D>(), damage, target.transform.position, 0f);

		[Fact]
		public void SetupAndResetBuildTheLevelsArenaInItsRegionScene()
		{
			var terrain = BattleScene();
			// The level: three enemies (the medium one of three terrains), one stack, a token that can buy "zed".
			var level = MenuJobsTests.Level("{\"_enemyFrequency\":{\"_start\":3,\"_length\":1},\"_stackFrequency\":{\"_start\":1,\"_length\":1}}");
			level.possibleTerrainParameters = new List<TerrainParameters> { MenuJobsTests.Arena(1), MenuJobsTests.Arena(2), MenuJobsTests.Arena(3) };
			Set(level, "_enemiesParameters", Asset<DataEnnemiesConfiguration>("{\"_enemies\":[{\"enemy_id\":\"coon\"}]}"));
			var pile = Prefab("Stack");
			pile.AddComponent<StackConfig>().StackBounds = new Bounds(Vector3.up, new Vector3(1, 2, 1));
			level.possibleStacks = new List<JaltaTor.Physics.StackParameters> { Set(Asset<JaltaTor.Physics.StackParameters>(), "_prefab", pile) };
			var scenes = Asset<SceneCycleParameters>();
			scenes.possibleScene = new List<SceneCycleTmp> { Asset<SceneCycleTmp>("{\"SceneId\":\"Jungle_01\"}") };
			scenes.possibleScene[0].Sfx = Asset<SubRegionSfx>();
			level.SceneTimeCycle = new List<SceneCycleParameter> { new SceneCycleParameter { numberOfBattle = 2, sceneCycleP = scenes } };
			var region = Memory.GetCurrentRegion();
			JsonUtility.FromJsonOverwrite("{\"specialCurrencies\":[\"jungle_currency\"],\"specialCurrencieDropChance\":1}", region);
			region.levels.Add(new ConfiguredLevels { levelConfiguration = level });
			JsonUtility.FromJsonOverwrite("{\"_characters\":[{\"_id\":\"tom\"},{\"_id\":\"zed\",\"costType\":1,\"quantity\":5,\"currencieId\":\"jungle_currency\"}]}", Memory.GetCharacterDatabase());
			var token = Pickup<FlyingToken>("Token");
			token.Token_VFX = token.goldEffect;
			Memory.GetSpecialCurrencyDatabase().specialCurrencies[0].token = token.gameObject;
			Set(Set(Memory.GetFlyingCoinsParameters(), "_prefab", Pickup<FlyingCoin>("Coin").gameObject), "_allowAimAndMiddleOnSameTrajectory", true);
			var fish = Asset<FishConfiguration>("{\"_fishFrequency\":{\"_start\":1,\"_length\":1}}");
			fish.Fishes.Add(Asset<FishData>());
			Set(level, "_fishParameters", new List<FishConfiguration> { fish });
			var fishPrefab = Prefab("Fish");
			fishPrefab.AddComponent<Rigidbody2D>().gameObject.AddComponent<FishBehavior>();
			Put("battle_generic", "FishPrefab", fishPrefab);
			Put("vfx", "Sea_Vfx", Asset<ExplosionVfx>());
			Put("powerups", "PowerUpDatabase", Asset<PowerUpDatabase>());

			// The state the menu's Go button jumped to; the battle scene's flow: the setup, then the reset
			// route, whose gate for that state is the intro (another state would take the portal).
			Game.NavigateInternal(StateMachineState.BATTLE_STARTUP);
			var reset = ScriptableObject.CreateInstance<FSMBattleReset>();
			reset._flow = new FlowParameters();
			reset._flow.AllGates.Add(new Gate { Id = StateMachineState.BATTLE_STARTUP, GateString = "Intro", IsDefault = true });
			var flow = Flow("Setup>Reset, Reset>Intro, Reset>Portal:1", ("Setup", ScriptableObject.CreateInstance<FSMBattleSetup>()), ("Reset", reset),
				("Intro", null), ("Portal", ScriptableObject.CreateInstance<StateMachinePortal>()));
			Engine.RunSeconds(2f);
			Assert.True(In(flow, "Intro"));
			var state = Game.BattleState;
			Assert.Same(level.possibleTerrainParameters[1], state.Terrain);
			Assert.Equal((3, 1, "Jungle_01"), (state.SelectedRaccoons.Count, state.Stacks.Count, state.SceneName));
			Assert.Equal(new[] { "jungle_currency" }, state.Tokens);
			Assert.True(Game.RegionScene.Value.isLoaded);
			// The arena has a spot for each; the fighters, the stack and the token stand on theirs.
			Assert.Equal((3, 1, 2), (terrain.TerrainSpots.GetEnemySpotsNumber, terrain.TerrainSpots.GetTokenSpotsNumber, terrain.GetLastParametersSeed()));
			Assert.Equal((1, 3), (Singleton<PlayerManager>.Instance.GetAll().Count, Singleton<EnemyManager>.Instance.GetAll().Count));
			Assert.Equal((Vector3)terrain.TerrainSpots.GetEnemySpot(2), Singleton<EnemyManager>.Instance.GetAll()[2].transform.position);
			Assert.Equal((Vector3)terrain.TerrainSpots.GetTokenSpot(0), Object.FindObjectOfType<FlyingToken>().transform.position);
			Assert.True(terrain.TerrainSpots.GetEnemySpot(0).x > Singleton<PlayerManager>.Instance.GetOwner().transform.position.x);
			// A fish leaping at its place in the sea, and coins along the shots at the enemies.
			Assert.Equal(terrain.TerrainData.FishPositions[0].x, Object.FindObjectOfType<FishBehavior>().transform.position.x);
			Assert.True(Object.FindObjectsOfType<FlyingCoin>().Length > 2);
		}

		[Fact]
		public void CoinsArePlacedWhenTheAimHelperAndMiddlePartMayNotShareATrajectory()
		{
			NewBattle();
			// The flag left off, as the data comes: with one trajectory type the middle part has no other to take,
			// so it takes the same one rather than draw forever (the call runs on a thread of its own, given 5 s).
			Set(Memory.GetFlyingCoinsParameters(), "_prefab", Pickup<FlyingCoin>("Coin").gameObject);
			Assert.True(System.Threading.Tasks.Task.Run(() => Singleton<FlyingCoinsGenerator>.Instance.PlaceCoins()).Wait(5000));
			Assert.True(Object.FindObjectsOfType<FlyingCoin>().Length > 2);
		}

		[Fact]
		public void IntrosPlayInTurnAndATouchSkipsTheEnemiesToTheTurn()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow("Players>Enemy, Enemy>Enemies, Enemies>Turn, Enemies>Turn:1", S<FSMPlayersIntro>("Players"), S<FSMEnemyIntro>("Enemy", P.UIIntro),
				S<FSMEnemiesIntro>("Enemies"), S<FSMPlayerControl>("Turn"));
			var splash = UI.GetPanel(P.UISplashThem);
			// The splash over the player for a second, then the camera pans toward the enemy for 3.5 s.
			Engine.RunSeconds(0.5f);
			Assert.True(splash.gameObject.activeSelf);
			Engine.RunSeconds(0.7f);
			Assert.True(In(flow, "Enemy"));
			Assert.True(UI.GetPanel(P.UIIntro).gameObject.activeSelf);
			Engine.RunSeconds(3.8f);
			Assert.False(splash.gameObject.activeSelf);
			Assert.Equal(enemy.transform.position.x - 4f, Singleton<CameraManager>.Instance.customTranformFollow.position.x, 3);
			// The enemies taunt in turn; a touch skips them and the turn starts.
			Assert.True(In(flow, "Enemies"));
			Engine.Run(3);
			Touch(TouchPhase.Began, new Vector2(0.5f, 0.5f));
			Engine.Step();
			Assert.True(In(flow, "Turn"));
			Assert.Equal(0, Singleton<EnemyManager>.Instance.NbRemainingAnimatedRaccoons);
		}

		[Fact]
		public void SwipeAimsAndTheFireAnimationLaunchesTheProjectile()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow("Control>Aiming, Aiming>Pending, Pending>Flight", S<FSMPlayerControl>("Control"), S<FSMPlayerAiming>("Aiming"),
				S<FSMPlayerFirePending>("Pending"), ("Flight", null));
			Engine.Run(3);
			// The swipe starts on the player and pulls down and back: a shot up and forward.
			Vector2 start = Camera.main.WorldToScreenPoint(player.transform.position + Vector3.up * 0.5f) / Screen.height;
			Touch(TouchPhase.Began, start);
			Touch(TouchPhase.Moved, start - new Vector2(0.15f, 0.15f));
			Assert.True(In(flow, "Aiming"));
			Touch(TouchPhase.Moved, start - new Vector2(0.2f, 0.2f));
			Touch(TouchPhase.Ended, start - new Vector2(0.2f, 0.2f));
			Assert.True(In(flow, "Pending"));
			Assert.Empty(Shots.refProjectiles);
			var controller = Singleton<PlayerController>.Instance;
			Assert.Equal(45f, controller.StoredAngle, 3);
			// A drag of 0.28 screen heights: 0.28 * 2 * 1.2 past the fire limit 0.3 of 1.
			Assert.Equal(Mathf.InverseLerp(0.3f, 1f, new Vector2(0.2f, 0.2f).magnitude * 2.4f), controller.StoredStrength, 3);

			// The fire animation ends and shoots at 45 degrees with the weapon's power 20 times the strength.
			Engine.RunSeconds(0.5f);
			Assert.True(In(flow, "Flight"));
			Projectile ball = Shots.refProjectiles.Single();
			Assert.Equal(20f * controller.StoredStrength * Mathf.Cos(45f * Mathf.Deg2Rad), ball.Rigidbody.velocity.x, 3);
			// The ghost line of the shot keeps its dots spaced along it by the strength.
			var ghost = UIGameManager.Instance.GetPanel(P.UISwingAimingLine).transform.GetChild(0);
			for (int i = 0; i < 2; i++)
				Assert.Equal(2f * controller.StoredStrength * (150 + i), ((RectTransform)ghost.GetChild(i)).anchoredPosition.x, 3);
		}

		[Fact]
		public void AVolleySendsEachBallOnItsShiftedAngle()
		{
			var (player, enemy) = NewBattle();
			// A weapon of two balls, each 20 degrees above the one before, the next a frame later (rate 0).
			JsonUtility.FromJsonOverwrite("{\"_projectileNumber\":2,\"_shootAngleShift\":20}", player.CharacterData.DataWeapon);
			player.SetProjectileOrigin();
			player.Fire(1f, 45f);
			Engine.Step();
			// Fired at 45 degrees, the second leaves at 65 with the weapon's power 20.
			Vector2 second = Shots.refProjectiles[1].Rigidbody.velocity;
			Assert.Equal(65f, Mathf.Atan2(second.y, second.x) * Mathf.Rad2Deg, 0);
			Assert.Equal(20f, second.magnitude, 0);
		}

		[Fact]
		public void TapExplodesTheProjectileOverTheEnemyAndKillsIt()
		{
			var (player, enemy) = NewBattle();
			Set(player.CharacterData, "_tapAbility", Asset<ExplodeTapAbilityData>("{\"_damageFactor\":2,\"_splashRadiusFactor\":2}"));
			var flow = Flow("Flight>Settle", S<FSMPlayerProjectile>("Flight"), ("Settle", null));
			// At 45 degrees the weapon's arc (power 20, gravity 20^2 / (2 * 20) = 10) reaches 40 * strength^2.
			player.SetProjectileOrigin();
			player.Fire(Mathf.Sqrt((enemy.HeadCollider.position.x - player.ProjectileOrigin.position.x) / 40f), 45f);
			Projectile ball = Shots.refProjectiles.Single();
			while (ball.transform.position.x < enemy.transform.position.x - 0.5f)
				Engine.Step();
			Assert.True(In(flow, "Flight"));
			Assert.InRange(ball.transform.position.y - enemy.HeadCollider.position.y, -1f, 1f);

			// The tap: 40 damage x2 on the head (x1.5) outlasts the enemy's 100 hp.
			Touch(TouchPhase.Began, new Vector2(0.5f, 0.5f));
			Engine.Run(3);
			Assert.True(enemy.IsDead);
			Assert.Equal(1, Shots.numberOfRaccoonDead);
			// The ball went back to its pool, which ends the flight.
			Assert.False(ball.gameObject.activeSelf);
			Assert.True(In(flow, "Settle"));
		}

		[Fact]
		public void ATapWithNoSplashOverTheEnemyHurtsNoOneAndTheBallGoesBackToItsPool()
		{
			var (player, enemy) = NewBattle();
			Set(player.CharacterData, "_tapAbility", Asset<ExplodeTapAbilityData>("{\"_splashRadiusFactor\":0}"));
			var flow = Flow("Flight>Settle", S<FSMPlayerProjectile>("Flight"), ("Settle", null));
			player.SetProjectileOrigin();
			player.Fire(Mathf.Sqrt((enemy.HeadCollider.position.x - player.ProjectileOrigin.position.x) / 40f), 45f);
			Projectile ball = Shots.refProjectiles.Single();
			while (ball.transform.position.x < enemy.transform.position.x - 0.5f)
				Engine.Step();
			// The tap over the enemy's head: a splash of 1.5 x 0 reaches no one and nothing was hit.
			Touch(TouchPhase.Began, new Vector2(0.5f, 0.5f));
			Engine.Run(3);
			Assert.Equal(100f, enemy.Health.CurrentHp);
			// It still went back to its pool, which ends the flight.
			Assert.False(ball.gameObject.activeSelf);
			Assert.True(In(flow, "Settle"));
		}

		// The physics engine's part, which the stand-in leaves out (it solves no contacts): its contact report,
		// handed to each component of the object that declares the message, as the engine sends it.
		static void Report(Component target, string message, object contact)
		{
			foreach (var c in target.GetComponents<MonoBehaviour>())
				for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					if (t.GetMethod(message, Fields) is MethodInfo m) { m.Invoke(c, new[] { contact }); break; }
		}

		// The player's ball with this impact data, lobbed to come down just before the enemy, and the contact
		// the solver reports to it there: the ground under it, met on its way down.
		static (Projectile ball, Collision2D landing, Enemy enemy) Landing(ImpactData impact)
		{
			var (player, enemy) = NewBattle();
			Set(Set(player.CharacterData, "_impactBehavior", impact), "_projectileSfx", Asset<ProjectileSfx>());
			Vector3 spot = enemy.transform.position - Vector3.right * 0.8f;
			player.SetProjectileOrigin();
			TrajectoryComputer.solve_ballistic_arc(player.ProjectileOrigin.position, 20f, spot, 10f, out Vector3 low, out _);
			player.Fire(1f, Mathf.Atan2(low.y, low.x) * Mathf.Rad2Deg);
			Projectile ball = Shots.refProjectiles.Single();
			while (ball.transform.position.x < spot.x)
				Engine.Step();
			var ground = Object.FindObjectsOfType<Collider2D>().First(c => c.gameObject.layer == LayerMask.NameToLayer("Ground"));
			return (ball, new Collision2D(ground, ball.transform.position - Vector3.up * 0.5f, Vector2.up, -ball.Rigidbody.velocity), enemy);
		}

		[Fact]
		public void ABouncyBallBouncesOnTheGroundThenExplodes()
		{
			var (ball, landing, enemy) = Landing(Asset<BouncyImpactData>("{\"_bounceNumber\":1}"));
			// Going on the way it came: a bounce, and it flies on.
			Report(ball, "OnCollisionEnter2D", landing);
			Assert.True(ball.Rigidbody.simulated);
			Assert.Equal(100f, enemy.Health.CurrentHp);
			// Its one bounce used, the next contact blows it up: 40 on the enemy's leg in reach.
			Report(ball, "OnCollisionEnter2D", landing);
			Assert.Equal(60f, enemy.Health.CurrentHp);
			Engine.Run(2);
			Assert.False(ball.gameObject.activeSelf);
		}

		[Fact]
		public void AStickyBallSticksWhereItLandsAndExplodesWhenItsFuseIsOut()
		{
			var (ball, landing, enemy) = Landing(Asset<StickyImpactData>("{\"_timeToActivate\":1}"));
			Report(ball, "OnCollisionEnter2D", landing);
			// It rests on the contact point, out along the normal by its radius (0.5) and 0.01.
			Assert.False(ball.Rigidbody.simulated);
			Assert.Equal(landing.GetContact(0).point + Vector2.up * 0.51f, (Vector2)ball.transform.position);
			Engine.RunSeconds(0.9f);
			Assert.Equal(100f, enemy.Health.CurrentHp);
			Engine.RunSeconds(0.2f);
			Assert.Equal(60f, enemy.Health.CurrentHp);
		}

		[Fact]
		public void AWheelBallRollsOnTheGroundThenExplodes()
		{
			var (ball, landing, enemy) = Landing(Asset<WheelImpactData>("{\"_distance\":2}"));
			Vector3 at = ball.transform.position;
			Report(ball, "OnCollisionEnter2D", landing);
			// The terrain's path is the one point of ground under it, so the roll is over where it starts:
			// one radius above the ground. It explodes when its roll tween has run, 40 on the enemy's leg in reach.
			var terrain = Singleton<TerrainGround>.Instance.TerrainData;
			Assert.Equal(new Vector2(at.x, terrain.GetHeightAtPosition(at) + 0.5f), (Vector2)ball.transform.position);
			Assert.False(ball.Rigidbody.simulated);
			Assert.Equal(100f, enemy.Health.CurrentHp);
			Engine.Step();
			Assert.Equal(60f, enemy.Health.CurrentHp);
		}

		[Fact]
		public void AFighterDeepInTheSeaDrownsAndSwimsAway()
		{
			var (player, enemy) = NewBattle();
			var sea = Object.FindObjectOfType<JaltaTor.Terrain.Ground.Sea>().GetComponent<Collider2D>();
			int deaths = 0;
			enemy.OnDeath += e => deaths++;
			// Knocked off its island: 0.5 under the sea's level is not deep enough, 1.5 is.
			enemy.transform.position = new Vector3(enemy.transform.position.x - 3f, sea.transform.position.y - 0.5f, 0f);
			Report(enemy, "OnTriggerStay2D", sea);
			Assert.False(enemy.IsDead);
			enemy.transform.position -= Vector3.up;
			Report(enemy, "OnTriggerStay2D", sea);
			Assert.True(enemy.IsDead);
			Assert.Equal((1, 100f), (deaths, Shots.CumulatedDamageMaxOnPlayableInstance));
			Assert.True(enemy.IsActive);
			// It sinks, comes up and swims off to the sea's edge, then it is out.
			Engine.RunSeconds(20f);
			Assert.False(enemy.IsActive);
		}

		[Fact]
		public void OutOfTheFieldAFighterIsDestroyedAndABallGoesBackToItsPool()
		{
			var (player, enemy) = NewBattle();
			var outOfField = Object.FindObjectOfType<DestructiveOutOfFieldTrigger>();
			Report(outOfField, "OnTriggerEnter2D", enemy.BodyCollider.GetComponent<Collider2D>());
			Assert.True(enemy.IsDead);
			Assert.False(enemy.IsActive);
			Assert.Equal(100f, Shots.CumulatedDamageMaxOnPlayableInstance);
			player.SetProjectileOrigin();
			player.Fire(1f, 45f);
			Projectile ball = Shots.refProjectiles.Single();
			Report(outOfField, "OnTriggerEnter2D", ball.GetComponent<Collider2D>());
			Assert.False(ball.gameObject.activeSelf);
			Assert.Empty(Shots.refProjectiles);
		}

		[Fact]
		public void ShotIsRatedAndItsCoinsCountForTheBattleAsTheRatingPlays()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow("Physics>Hub, Hub>Hit:1, Hit>Reward, Reward>Check, Check>Turn, Turn>Reward", S<FSMPlayerPhysics>("Physics"), S<FSMReactionHub>("Hub"),
				S<FSMHitRaccoonReaction>("Hit"), S<FSMRewardingState>("Reward"), S<FSMCheckGameStatePlayer>("Check"), ("Turn", null));
			// The shot: 40 damage on the head (x1.5), 60 of the enemy's 100 hp, knocks it back until it settles.
			HitHead(enemy, 40f);
			while (!In(flow, "Turn"))
				Engine.Step();
			Assert.Equal(ShotType.GoodShot, Shots.shotType);
			// The turn goes on while the rating still counts the coins in, one by one.
			Assert.InRange(Game.CoinsGainInBattle, 0, 29);
			Engine.RunSeconds(2f);
			// 60 damage / 3 (coin adjustment), x1.5 for a good shot.
			Assert.Equal(30, Game.CoinsGainInBattle);
			var rating = (UIShootAccuracy)UI.GetPanel(P.UIShootAccuracy);
			Assert.True(rating.IsSequenceEnded());
			// A later pass with no coins dropped and no kill to count: nothing to show, the sequence is dropped.
			Shots.coinDrop = 0;
			flow.SetTrigger("Continue");
			Engine.Run(3);
			Assert.True(In(flow, "Turn"));
			Assert.False(rating.gameObject.activeSelf);
			Assert.Null(rating.mySequence);
		}

		[Fact]
		public void EnemyAimsAtThePlayersHeadAndShoots()
		{
			var (player, enemy) = NewBattle(Asset<PredefinedDataBrain>("{\"actions\":[{\"Hit\":1}]}"));
			var flow = Flow("Control>Flight, Flight>Next", S<FSMEnemyControl>("Control"), S<FSMEnemyProjectile>("Flight"), ("Next", null));
			Engine.RunSeconds(0.5f);
			Assert.Empty(Shots.refProjectiles);
			// It aims for 0.5 s, then its fire animation shoots.
			Engine.RunSeconds(0.5f);
			Assert.True(In(flow, "Flight"));
			Projectile ball = Shots.refProjectiles.Single();
			Assert.Equal(1, enemy.Behavior.GetInteger(AIShoot.NUMBEROFSHOOT));
			// At full strength on the low arc it reaches the player's head.
			while (ball.transform.position.x > player.HeadCollider.position.x)
				Engine.Step();
			Assert.InRange(ball.transform.position.y - player.HeadCollider.position.y, -0.4f, 0.4f);
		}

		[Fact]
		public void AfterAScriptedShotUsedOnceTheScriptGoesOnWithTheNextShot()
		{
			// The script: the body (2) once, then the head (1), then a miss (0).
			var (player, enemy) = NewBattle(Asset<PredefinedDataBrain>("{\"actions\":[{\"Hit\":2,\"OnlyOnce\":true},{\"Hit\":1},{\"Hit\":0}]}"));
			for (int shot = 0; shot < 2; shot++)
			{
				enemy.StartAI();
				Engine.RunSeconds(1f);
			}
			// The second shot is on the low arc to the head, and the count AITap reads has both shots.
			TrajectoryComputer.solve_ballistic_arc(enemy.ProjectileOrigin.position, 20f, player.HeadCollider.position, 10f, out Vector3 low, out _);
			Assert.Equal(Mathf.Atan2(low.y, low.x) * Mathf.Rad2Deg, enemy.Behavior.GetFloat("Angle"), 3);
			Assert.Equal(2, enemy.Behavior.GetInteger(AIShoot.NUMBEROFSHOOT));
		}

		[Fact]
		public void AHeroNotHitTauntsAndItsReactionWaitsForTheTauntsEnd()
		{
			var (player, enemy) = NewBattle();
			// The hero's model taunts for 1 s; its states report themselves to the character, as the game's controller does.
			var look = Graph(("Idle", "Taunt", "Taunt"));
			look.AddTransition("Taunt", "Idle").ExitTime = 1f;
			foreach (var (name, state) in new[] { ("Idle", ECharacterState.Idle), ("Taunt", ECharacterState.Taunt) })
				look.Layers[0].Find(name).Behaviours.Add(Set(ScriptableObject.CreateInstance<SynchronizeCharacterState>(), "relatedCharacterState", state));
			player.CharacterState.mAnimator.Graph = look;
			var flow = Flow("React>Next", S<FSMHitPlayersReaction>("React"), ("Next", null));
			// The shot hit the enemy, not the hero.
			HitHead(enemy, 40f);
			Engine.RunSeconds(0.5f);
			Assert.True(In(flow, "React"));
			Engine.RunSeconds(1f);
			Assert.True(In(flow, "Next"));
		}

		[Fact]
		public void SwipeOnTheThumbnailLooksAtTheEnemiesAndBack()
		{
			NewBattle();
			var flow = Flow("Control>Look:1, Look>Control:P", S<FSMPlayerControl>("Control", P.UIThumbnail),
				S<FSMFreeLookCam>("Look", P.UIThumbnailPlayers));
			Game.BattleState.ConsecutiveBattleWithoutScoot = 3;
			Engine.Run(3);
			// A swipe to the right on the enemies' thumbnail does nothing; to the left it looks.
			Swipe(P.UIThumbnail, 200f);
			Assert.True(In(flow, "Control"));
			Swipe(P.UIThumbnail, -200f);
			Assert.True(In(flow, "Look"));
			Assert.Null(Singleton<InputManager>.Instance.OnTouchBegin);
			// The free look frames the enemies' island and the sea before it.
			var terrain = Singleton<TerrainGround>.Instance.TerrainData;
			var cameras = Singleton<CameraManager>.Instance;
			Assert.InRange(cameras.customTranformFollow.position.x, terrain.GetMidZoneBounds().center.x, terrain.GetArchipelagoEnemiesBounds().max.x);
			Assert.True(cameras.GetCam(ECameraId.FreeLook).m_Lens.OrthographicSize >= terrain.GetArchipelagoEnemiesBounds().extents.y);

			Swipe(P.UIThumbnailPlayers, 200f);
			Assert.True(In(flow, "Control"));
			Assert.Equal(0, Game.BattleState.ConsecutiveBattleWithoutScoot);
			Assert.NotNull(Singleton<InputManager>.Instance.OnTouchBegin);
		}

		// The power-up data with this one power-up, whose controller lives on a prefab, in the player's stock; the
		// battle's reset puts it on the button.
		static PowerUpButton PowerUp(PowerUpDatabase.EPowerUpName name, APowerUpController controller)
		{
			var entry = typeof(PowerUpDatabase).GetNestedType("PowerUp", BindingFlags.NonPublic);
			var entries = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entry));
			entries.Add(Activator.CreateInstance(entry, name, null, controller));
			Put("powerups", "PowerUpDatabase", Set(Asset<PowerUpDatabase>(), "powerUps", entries));
			Singleton<DataManager>.Instance.PlayerData.SetPowerUpInventory(new List<int> { (int)name });
			Singleton<PowerUpManager>.Instance.DefineDatabase(Memory.GetPowerUpDatabase());
			Singleton<PowerUpManager>.Instance.Reset();
			var button = ((UIPowerUppanel)UI.GetPanel(P.UIPowerupPanel)).powerUpButtons;
			Assert.Equal(name, button.powerUpToLauch);
			return button;
		}

		[Fact]
		public void TheRocketPlaysItsTimelineThenHitsTheEnemyForItsDamage()
		{
			var (player, enemy) = NewBattle();
			// The rocket the menu grants: its controller, and the timeline (2 s) it plays with its groups and cameras.
			var timeline = Prefab("RocketTimeline");
			(timeline.AddComponent<PlayableDirector>().playableAsset = ScriptableObject.CreateInstance<PlayableAsset>()).duration = 2d;
			var rocket = Prefab("Rocket").AddComponent<UniqueDamagePowerUpController>();
			rocket.powerUpTimeline = timeline.AddComponent<PowerUpTimeline>();
			rocket.powerUpTimeline.beginGroup = Prefab("Begin", timeline.transform);
			rocket.powerUpTimeline.endGroup = Prefab("End", timeline.transform);
			rocket.powerUpTimeline.beginCamera = Add<CinemachineVirtualCamera>(timeline.transform);
			rocket.powerUpTimeline.endCamera = Add<CinemachineVirtualCamera>(timeline.transform);
			var button = PowerUp(PowerUpDatabase.EPowerUpName.RocketPowerUp, rocket);

			var flow = Flow("Control>PowerUp:0, PowerUp>Sequence, Sequence>Hub, Hub>Hit:1", S<FSMPlayerControl>("Control"), S<FSMPowerup>("PowerUp"),
				S<FSMPowerUpSequence>("Sequence"), S<FSMReactionHub>("Hub"), S<FSMHitRaccoonReaction>("Hit"));
			Engine.Run(3);
			button.OnButtonClick();
			Engine.Step();
			((UIPowerup)UI.GetPanel(P.UIPowerupFireButton)).LaunchButton();
			Engine.Run(3);
			// The button is used up and the camera frames the enemy while the timeline plays.
			Assert.True(In(flow, "Sequence"));
			Assert.False(button.gameObject.activeSelf);
			Assert.Same(enemy.HeadCollider, Singleton<CameraManager>.Instance.GetCam(ECameraId.Raccoon).Follow);
			Assert.Equal(100f, enemy.Health.CurrentHp);
			// At its end the rocket's 50 damage hit the enemy's head; the turn is a damage power with the enemy's hit reaction.
			Engine.RunSeconds(2f);
			Assert.Equal(50f, enemy.Health.CurrentHp);
			Assert.True(enemy.CharacterState.mAnimator.GetBool("HeadHit"));
			Assert.Equal(ShotType.DamagePower, Shots.shotType);
			Assert.True(In(flow, "Hit"));
		}

		[Fact]
		public void HealIsChosenOnlyWhenThePlayerIsHurtAndLaunched()
		{
			var (player, enemy) = NewBattle();
			var button = PowerUp(PowerUpDatabase.EPowerUpName.HealPowerUp, Prefab("Heal").AddComponent<HealPowerUpController>());

			var flow = Flow("Control>PowerUp:0, PowerUp>Control:P, PowerUp>Reaction", S<FSMPlayerControl>("Control"), S<FSMPowerup>("PowerUp"), ("Reaction", null));
			Engine.Run(3);
			button.OnButtonClick();
			Engine.Step();
			Assert.True(In(flow, "Control"));
			HitHead(player, 40f);
			button.OnButtonClick();
			Engine.Step();
			Assert.True(In(flow, "PowerUp"));
			((UIPowerup)UI.GetPanel(P.UIPowerupFireButton)).LaunchButton();
			Engine.Step();
			// Half of the 100 hp back on the 40 left; the turn is a support power and the button is used up.
			Assert.Equal(90f, player.Health.CurrentHp);
			Assert.Equal(ShotType.SuportPower, Shots.shotType);
			Assert.False(button.gameObject.activeSelf);
			Assert.True(In(flow, "Reaction"));
		}

		static T Pickup<T>(string name) where T : FlyingCoin
		{
			var go = Prefab(name, null, "Coin");
			go.AddComponent<CircleCollider2D>().radius = 0.3f;
			var model = Prefab("Model", go.transform);
			model.AddComponent<MeshRenderer>();
			model.AddComponent<Animator>();
			var coin = go.AddComponent<T>();
			(coin.goldEffect = Prefab("Sparkles")).AddComponent<ParticleSystem>();
			return coin;
		}

		[Fact]
		public void AnExplosionPicksUpTheCoinsAndTheTokenInReach()
		{
			var (player, enemy) = NewBattle();
			Set(player.CharacterData, "_tapAbility", Asset<ExplodeTapAbilityData>("{\"_splashRadiusFactor\":2}"));
			Set(Set(Memory.GetFlyingCoinsParameters(), "_prefab", Pickup<FlyingCoin>("Coin").gameObject), "_spacing", 1f);
			// Three coins in a line on the full power shot at the enemy, 4 units into the flight.
			Singleton<FlyingCoinsGenerator>.Instance.PlaceCoins(Asset<CoinsHandmadeParameters>("{\"_coinsPatterns\":[{\"_distance\":4,\"_coinsNumber\":3}]}"));
			var placed = Object.FindObjectsOfType<FlyingCoin>();
			Assert.Equal(3, placed.Length);
			// A token on the same arc, set as FSMBattleReset sets them on their spots.
			var prefab = Pickup<FlyingToken>("Token");
			prefab.Token_VFX = prefab.goldEffect;
			var token = Singleton<ObjectSpawner>.Instance.Spawn(prefab.gameObject).GetComponent<FlyingToken>();
			token.Init("jungle_currency");
			Singleton<FlyingCoinsGenerator>.Instance.RegisterToken(token);
			Vector3 last = placed.OrderBy(c => c.transform.position.x).Last().transform.position;
			token.transform.position = last + Vector3.up * 0.5f;

			var flow = Flow("Flight>Settle", S<FSMPlayerProjectile>("Flight"), ("Settle", null));
			Assert.Equal(2, TrajectoryComputer.solve_ballistic_arc(player.HeadCollider.position, 20f, enemy.HeadCollider.position, 10f, out Vector3 low, out _));
			player.SetProjectileOrigin();
			player.Fire(1f, Mathf.Atan2(low.y, low.x) * Mathf.Rad2Deg);
			Projectile ball = Shots.refProjectiles.Single();
			while (ball.transform.position.x < last.x - 1f)
				Engine.Step();
			Touch(TouchPhase.Began, new Vector2(0.5f, 0.5f));
			Assert.Equal(3, Game.CoinsGainInBattle);
			Assert.Equal(new List<string> { "jungle_currency" }, Game.BattleState.CurrenciesGained);
			Assert.True(token.Moving);
			// The token flies off; the coins go once their sparkles (5 s) are over.
			Engine.RunSeconds(5.5f);
			Assert.True(token == null);
			Assert.Empty(Object.FindObjectsOfType<FlyingCoin>());
			Assert.True(In(flow, "Settle"));
		}

		[Fact]
		public void ACoinAndATokenArePickedUpOnceByTheBallEnteringTheirTriggers()
		{
			var (player, enemy) = NewBattle();
			var coin = Singleton<ObjectSpawner>.Instance.Spawn(Pickup<FlyingCoin>("Coin").gameObject).GetComponent<FlyingCoin>();
			var prefab = Pickup<FlyingToken>("Token");
			prefab.Token_VFX = prefab.goldEffect;
			var token = Singleton<ObjectSpawner>.Instance.Spawn(prefab.gameObject).GetComponent<FlyingToken>();
			token.Init("jungle_currency");
			player.SetProjectileOrigin();
			player.Fire(1f, 45f);
			var ball = Shots.refProjectiles.Single().GetComponent<Collider2D>();
			foreach (FlyingCoin pickup in new FlyingCoin[] { coin, coin, token, token })
				Report(pickup, "OnTriggerEnter2D", ball);
			Assert.Equal(1, Game.CoinsGainInBattle);
			Assert.Equal(new List<string> { "jungle_currency" }, Game.BattleState.CurrenciesGained);
			Assert.False(coin.GetComponentInChildren<MeshRenderer>().enabled);
			// The token flies off; the coin goes once its sparkles are over.
			Engine.RunSeconds(5.5f);
			Assert.True(coin == null && token == null);
		}

		[Fact]
		public void WinPaysTheBattleRewardsAndSavesThem()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow("Check>Dance:Win, Dance>Win, Win>Reset", S<FSMCheckGameStatePlayer>("Check"), S<FSMDancing>("Dance"), S<FSMWin>("Win"), ("Reset", null));
			var game = Game;
			var save = Singleton<DataManager>.Instance.PlayerData;
			int coins = save.GetCoins(), soak = save.SoakBoxCounter;
			// The battle's takings, and the last enemy down.
			game.IncreaseCoinsGainInBattle(30);
			game.AddSpecialCurrency("jungle_currency");
			game.IncRaccoonKilled(1);
			HitHead(enemy, 100f);
			Engine.RunSeconds(1f);
			Assert.True(In(flow, "Win"));
			Assert.Equal(coins + 30, save.GetCoins());
			Assert.Equal(1, save.GetCurrency("jungle_currency"));
			Assert.Equal(soak + 1, save.SoakBoxCounter);

			// Next fight: the region scene is unloaded, then the flow goes on to the next battle.
			((UIBattleWin)UI.GetPanel(P.UIBattleWin)).OnNextFightButton();
			Engine.Run(3);
			Assert.True(In(flow, "Reset"));
			Assert.Null(game.RegionScene);
			// What was won is in the save the next run reads.
			Engine.Reset();
			Assert.Equal(coins + 30, Singleton<DataManager>.Instance.PlayerData.GetCoins());
			Assert.Equal(1, Singleton<DataManager>.Instance.PlayerData.GetCurrency("jungle_currency"));
		}

		[Fact]
		public void ABoxDroppedByAKilledEnemyIsStoredOnTheWin()
		{
			var (player, enemy) = NewBattle();
			// Each kill may drop a rare box; the pick-up manager follows the enemies as FSMBattleSetup starts it.
			Memory.GetCurrentRegion().rewardBoxDropChance = 1f;
			JsonUtility.FromJsonOverwrite("{\"rewardBoxRarities\":[{\"rarityId\":1,\"canBeObetainedInBattle\":true,\"chanseOfDroppingInGame\":1}]}", Memory.GetRewardBoxDatabase());
			Memory.GetRewardBoxDatabase().rewardBoxRarities[0].chestPrefab = Prefab("Chest");
			Singleton<PickUpManager>.Instance.Init();
			var flow = Flow("Check>Dance:Win, Dance>Win", S<FSMCheckGameStatePlayer>("Check"), S<FSMDancing>("Dance"), S<FSMWin>("Win"));
			HitHead(enemy, 100f);
			Engine.RunSeconds(1f);
			// The box flew to the battle's collection, and the win stored it.
			Assert.True(In(flow, "Win"));
			Assert.Equal(new List<int> { 1 }, Game.RaccoonBoxGained);
			Assert.Equal(1, Singleton<DataManager>.Instance.PlayerData.GetDelayedRewardBoxNumber());
			// The win screen's builder button leaves for the menu scene's builder (the scene's route read the databases).
			Game.DefineDatabase();
			((UIBattleWin)UI.GetPanel(P.UIBattleWin)).OnOpenCages();
			Engine.Run(3);
			Assert.Equal(("Menu", StateMachineState.MENU_BUILDER), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Game.state));
		}

		[Fact]
		public void DefeatWithoutAnAdGoesOnToTheNextBattle()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow("Check>Defeat:Lose, Defeat>Revive:1, Defeat>Reset", S<FSMCheckGameStatePlayer>("Check"),
				S<FSMDefeat>("Defeat", P.UIBattleLose), S<FSMWatchAndAd>("Revive"), ("Reset", null));
			HitHead(player, 100f);
			Engine.RunSeconds(1f);
			Assert.True(In(flow, "Defeat"));
			// The editor's SDK has no video to offer, so the panel offers only the next battle.
			var lose = (UIBattleLose)UI.GetPanel(P.UIBattleLose);
			Assert.True(lose.GoButton.activeSelf);
			Assert.False(lose.FreeButton.activeSelf);
			Assert.Equal(Localization.Instance.GetTranslationText("GAME_BATTLE_LOSE_DEFEAT_NO_AD"), lose.Title.text);
			UI.OnWatchAdStateRequested();
			Engine.Step();
			Assert.True(In(flow, "Defeat"));

			lose.NextBattle();
			Engine.Run(3);
			Assert.True(In(flow, "Reset"));
			Assert.Null(Game.RegionScene);
			Assert.True(player.IsDead);
		}

		[Fact]
		public void ACompletedVideoRevivesThePlayerAndGoesBackToTheTurn()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow("Check>Defeat:Lose, Defeat>Revive:1, Revive>Turn", S<FSMCheckGameStatePlayer>("Check"),
				S<FSMDefeat>("Defeat", P.UIBattleLose), S<FSMWatchAndAd>("Revive"), ("Turn", null));
			// The revive places the coins again, and a video to offer, as the device would have one loaded.
			Set(Set(Memory.GetFlyingCoinsParameters(), "_prefab", Pickup<FlyingCoin>("Coin").gameObject), "_allowAimAndMiddleOnSameTrajectory", true);
			var video = Object.FindObjectOfType<Renrebex.Sdk.EditorVideoPlugin>();
			video.RewardedVideoLoaded = true;
			HitHead(player, 100f);
			Engine.RunSeconds(1f);
			var lose = (UIBattleLose)UI.GetPanel(P.UIBattleLose);
			Assert.True(lose.FreeButton.activeSelf);
			lose.OnContinue();
			// The device reports the video watched to its end.
			video._OnRewardedVideoClosed("video:true");
			Engine.Run(3);
			Assert.True(In(flow, "Turn"));
			Assert.Equal(70f, player.Health.CurrentHp);
			// Back in the fight it can die again: a head hit of 100 (x1.5) on its 70 hp is a death reported anew.
			int deaths = 0;
			player.OnDeath += p => deaths++;
			HitHead(player, 100f);
			Assert.Equal(1, deaths);
		}
	
		[Fact]
		public void TheBattlesStartAndEndReachTheSdkWithItsTurnsAndHits()
		{
			var (player, enemy) = NewBattle();
			var events = new List<string>();
			Application.LogCallback logged = (message, stack, type) => { if (message.StartsWith("Event ")) events.Add(message); };
			Application.logMessageReceived += logged;
			// As FSMBattleReset ends it; then a tapped shot kills the enemy and the battle is won.
			Singleton<AnalyticsBattleRecorderManager>.Instance.StartBattle();
			Set(player.CharacterData, "_tapAbility", Asset<ExplodeTapAbilityData>("{\"_damageFactor\":2,\"_splashRadiusFactor\":2}"));
			var flow = Flow("Flight>Check, Check>Dance:Win, Dance>Win", S<FSMPlayerProjectile>("Flight"), S<FSMCheckGameStatePlayer>("Check"),
				S<FSMDancing>("Dance"), S<FSMWin>("Win"));
			player.SetProjectileOrigin();
			player.Fire(Mathf.Sqrt((enemy.HeadCollider.position.x - player.ProjectileOrigin.position.x) / 40f), 45f);
			while (Shots.refProjectiles.Single().transform.position.x < enemy.transform.position.x - 0.5f)
				Engine.Step();
			Touch(TouchPhase.Began, new Vector2(0.5f, 0.5f));
			Engine.RunSeconds(2f);
			Application.logMessageReceived -= logged;
			Assert.True(In(flow, "Win"));
			// The editor plugin gets battle 1 of the save, then its one turn, whose tapped shot hit one enemy.
			Assert.StartsWith("Event started battle tom jungle 0 1 ", events[0]);
			string finish = events.Single(e => e.StartsWith("Event finish"));
			Assert.StartsWith("Event finish battle tom jungle 1 1 win ", finish);
			Assert.Contains("\"hits\":[1],\"taps\":[1]", finish);
		}
	
		// The rules the jobs rest on.

		[Fact]
		public void ShotTypeAndCoinsFollowTheShareOfAllTheEnemiesHealth()
		{
			var (player, enemy) = NewBattle(enemies: 2);
			// Two enemies of 100 hp: a good shot from 100 damage (0.5), exceptional from 150 (0.75); coins are
			// the damage paid (within the hp left) / 3, x1.5 or x2.
			foreach (var (damage, paid, close, type, coins) in new[] { (0f, 0f, false, ShotType.Miss, 1), (0f, 0f, true, ShotType.CloseMiss, 1),
				(99f, 99f, false, ShotType.WeakShot, 33), (100f, 100f, false, ShotType.GoodShot, 51), (150f, 150f, false, ShotType.ExceptionalShot, 100),
				(200f, 60f, false, ShotType.ExceptionalShot, 40) })
			{
				Shots.shotType = ShotType.DamagePower; // as the power-up of a turn before leaves it
				Shots.Clear();
				Shots.CumulatedDamageOnPlayableInstance = damage;
				Shots.CumulatedDamageMaxOnPlayableInstance = paid;
				if (close) Shots.potentialTargets.Add(enemy);
				Shots.DefineShotType();
				Assert.Equal((type, coins), (Shots.shotType, Shots.coinDrop));
			}
		}

		[Fact]
		public void HitsDamageByBodyPartAndADeathCountsOnce()
		{
			var (player, enemy) = NewBattle();
			int deaths = 0;
			enemy.OnDeath += e => deaths++;
			var leg = enemy.BodyCollider.GetComponent<Collider2D>();
			enemy.Hit(leg, 30f, enemy.transform.position, 0f);
			Assert.Equal(70f, enemy.Health.CurrentHp);
			// A part that is neither head nor leg takes nothing.
			leg.gameObject.tag = "Untagged";
			enemy.Hit(leg, 30f, enemy.transform.position, 0f);
			Assert.Equal(70f, enemy.Health.CurrentHp);
			// Head x1.5: 90 on 70 hp left, then a hit on the dead enemy.
			HitHead(enemy, 60f);
			HitHead(enemy, 60f);
			Assert.True(enemy.IsDead);
			Assert.Equal((1, 1), (deaths, Shots.numberOfRaccoonDead));
			// Only the hp there was is paid in coins; the shot is rated on all it dealt.
			Assert.Equal(100f, Shots.CumulatedDamageMaxOnPlayableInstance);
			Assert.Equal(210f, Shots.CumulatedDamageOnPlayableInstance);
			Assert.Same(enemy, Shots.hitTarget.Single());
		}

		[Fact]
		public void RandomizedBrainShootsFirstAtItsAccuracyThenStepsTowardTheArc()
		{
			var brain = Asset<RandomizedDataBrain>("{\"firstShotAccuracy\":100,\"imprecision\":10,\"minCorrectionPercentage\":50,\"maxCorrectionPercentage\":50}");
			var (player, enemy) = NewBattle(brain);
			enemy.Behavior.SetBool("FirstShoot", true); // as the brain's controller starts it
			var angles = new List<float>();
			for (int shot = 0; shot < 3; shot++)
			{
				enemy.StartAI();
				Engine.RunSeconds(1f);
				angles.Add(enemy.Behavior.GetFloat("Angle"));
			}
			TrajectoryComputer.solve_ballistic_arc(enemy.ProjectileOrigin.position, 20f, player.HeadCollider.position, 10f, out Vector3 low, out _);
			float arc = Mathf.Atan2(low.y, low.x) * Mathf.Rad2Deg;
			// Accuracy 100: right on the arc; then it moves by 50% of at least its imprecision (10), so off and back.
			foreach (var (want, got) in new[] { arc, arc + 5f, arc }.Zip(angles))
				Assert.Equal(want, got, 3);
		}
	}
}
