using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cinemachine;
using JaltaTor.Data;
using JaltaTor.FSM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace JaltaTor.Tests
{
	// The battle jobs (9-17 of JOBS.md) through the game's flow states. The battle scene and its prefabs
	// are not part of the code, so each test builds the objects a battle scene holds (cameras, UI panels,
	// characters, projectiles) with the game's components, as the prefabs would, and the game spawns
	// the characters from its data as FSMBattleReset does.
	public class BattleJobsTests
	{
		static string ThisFile([CallerFilePath] string path = null) => path;

		// A private serialized field, as a prefab or data asset sets it.
		static T Set<T>(T target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return target; }
			}
			throw new MissingFieldException(field);
		}

		static T Asset<T>(string json = "{}") where T : ScriptableObject
		{
			var so = ScriptableObject.CreateInstance<T>();
			JsonUtility.FromJsonOverwrite(json, so);
			return so;
		}

		// An asset of a bundle whose data file would hold prefabs: handed to the loaded bundle.
		static void Put(string bundle, string name, Object asset)
		{
			var bundles = Singleton<DataManager>.Instance.GetComponent<AssetBundleManager>().LoadedBundles;
			if (!bundles.ContainsKey(bundle)) bundles[bundle] = new LoadedBundle(null, true);
			bundles[bundle].Objects[name] = asset;
		}

		static MemoryData Memory => Singleton<DataManager>.Instance.MemoryData;

		// Prefabs sit under an inactive holder, so they never wake; copies are made by the game.
		static Transform prefabs;
		static GameObject Prefab(string name, Transform parent = null, int layer = 0)
		{
			var go = new GameObject(name) { layer = layer };
			go.transform.SetParent(parent ?? prefabs, false);
			return go;
		}

		static RectTransform Rect(string name, Transform parent)
		{
			var rect = new GameObject(name).AddComponent<RectTransform>();
			rect.SetParent(parent, false);
			return rect;
		}

		static T Panel<T>(UIGameDatabase db, EGamePanelID id) where T : UIPanel
		{
			var panel = Prefab(id.ToString()).AddComponent<T>();
			db.panels.Add(new DirtyDicoGamePanel { id = id, panel = panel.gameObject });
			return panel;
		}

		// The character animator: "Fired" plays the fire state, whose exit shoots (ChangeFireState).
		static AnimatorGraph CharacterGraph()
		{
			var graph = new AnimatorGraph();
			graph.AddState("Idle");
			graph.AddState("Fire", ScriptableObject.CreateInstance<ChangeFireState>()).Length = 0.2f;
			graph.AddTransition("Idle", "Fire", AnimatorCondition.Trigger("Fired"));
			graph.AddTransition("Fire", "Idle").ExitTime = 1f;
			return graph;
		}

		static T Character<T>(string id, int layer, string weaponJson, string dataJson = "{\"maxHp\":100}") where T : DataPlayableCharacter
		{
			var root = Prefab(id);
			var instance = root.AddComponent(id == "tom" ? typeof(Player) : typeof(Enemy)) as PlayableInstance;
			root.AddComponent<CharacterPhysiqueBehaviour>();
			root.AddComponent<Rigidbody2D>().gravityScale = 0f; // stands on its island: no contacts here
			instance.Model = Prefab("Model", root.transform);
			var animator = instance.Model.AddComponent<Animator>();
			animator.Graph = CharacterGraph();
			root.GetComponent<CharacterState>().mAnimator = animator;
			foreach (var part in new[] { "Head", "Body" })
			{
				var collider = Prefab(part, root.transform, LayerMask.NameToLayer(id == "tom" ? "Player" : "Enemy")).AddComponent<CircleCollider2D>();
				collider.gameObject.tag = part;
				collider.transform.localPosition = new Vector3(0f, part == "Head" ? 1f : 0.4f, 0f);
			}
			instance.HeadCollider = root.transform.Find("Head");
			instance.BodyCollider = root.transform.Find("Body");
			instance.HeadLocator = instance.ControllerOrigin = instance.HeadCollider;
			instance.ProjectileOrigin = Prefab("Origin", root.transform).transform;
			instance.tempProjectileOrigin = Prefab("TempOrigin", root.transform).transform;
			instance.tempProjectileOrigin.localPosition = new Vector3(0.5f, 1f, 0f);
			if (instance is Enemy enemy) enemy.Behavior = instance.Model.GetComponent<Animator>();

			var data = Asset<T>(dataJson);
			Set(data, "characterId", id);
			Set(data, "characterPrefab", root);
			Set(data, "_projectileParameters", Asset<ProjectileParameters>(weaponJson));
			Set(data, "_characterSequenceData", Asset<CharacterSequenceData>());
			data.projectilePrefab = new List<GameObject> { ProjectilePrefab() };
			data.transformedProjectilePrefab = new List<GameObject> { ProjectilePrefab() };
			return data;
		}

		static GameObject ProjectilePrefab()
		{
			var go = Prefab("Ball");
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D();
			var model = Prefab("Model", go.transform);
			Set(go.AddComponent<Projectile>(), "model", model);
			return go;
		}

		static UIShootAccuracy shootAccuracy;

		// What the battle scene holds and FSMBattleSetup/FSMBattleReset make of it, with one player
		// ("tom", the default character) and one enemy spawned from their data.
		static (Player player, Enemy enemy) NewBattle(string playerWeapon = "{\"_shotPower\":20,\"_projectileSpeedMultiplier\":1,\"_damage\":40,\"_splashRadius\":1.5}",
			string enemyWeapon = "{\"_shotPower\":20,\"_projectileSpeedMultiplier\":1,\"_damage\":30,\"_splashRadius\":1.5}")
		{
			Engine.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jaltator-battle-" + Guid.NewGuid().ToString("N"));
			Application.streamingAssetsPath = Path.Combine(Path.GetDirectoryName(ThisFile()), "..", "..", "001_JaltaTor", "StreamingAssets");
			prefabs = new GameObject("Prefabs").transform;
			prefabs.gameObject.SetActive(false);

			var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
			foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
				field.SetValue(sound, sound.gameObject.AddComponent<AudioSource>());
			Memory.Initialisation(null);
			Set(Memory.GetSoundDatabase(), "_GameplaySfx", Asset<GameplaySfx>());
			Set(Memory.GetSoundDatabase(), "_UISfx", Asset<UISfx>());
			sound.Init();
			Memory.GetProgressionDatabase().progressionDatas = new List<ProgressionData> { Asset<ProgressionData>() };
			Put("region_jungle", "DataRegion", Asset<DataRegion>());

			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>().orthographic = true;
			camera.AddComponent<CinemachineBrain>();
			var canvas = new GameObject("Canvas");
			Rect("SafeArea", canvas.transform);
			canvas.AddComponent<ScreenInformation>();

			// The arena: a generated terrain of one island on each side.
			var ground = new GameObject("Terrain");
			ground.SetActive(false);
			var terrain = ground.AddComponent<Terrain.Ground.TerrainGround>();
			Set(terrain, "_dimensions", Asset<Terrain.Ground.TerrainDimensions>());
			Set(terrain, "_materials", Asset<Terrain.Ground.TerrainMaterials>());
			Set(terrain, "_visualParameters", Asset<Terrain.Ground.TerrainVisualParameters>("{\"_propsData\":[]}"));
			new GameObject("CameraConfiner").AddComponent<PolygonCollider2D>().transform.SetParent(ground.transform);
			ground.SetActive(true);
			const string island = "{\"_islandNumber\":{\"_values\":[1],\"_weights\":[1]},\"_islandWidth\":{\"_start\":4,\"_length\":1},"
				+ "\"_platformNumber\":{\"_values\":[0],\"_weights\":[1]},\"_platformLength\":{\"_values\":[1],\"_weights\":[1]}}";
			var arena = Asset<Terrain.Ground.TerrainProceduralParameters>("{\"_useSeed\":true,\"_seedValue\":7,\"_opponentDistance\":{\"_min\":10,\"_max\":10}}");
			Set(arena, "_archipelagoPlayers", Asset<Terrain.Ground.ArchipelagoProceduralParameters>(island));
			Set(arena, "_archipelagoEnemies", Asset<Terrain.Ground.ArchipelagoProceduralParameters>(island));
			terrain.CreateTerrainProcedural(arena, 1, 1, 0, new List<GameObject>());

			var rig = new GameObject("Cameras");
			rig.SetActive(false);
			var cameras = rig.AddComponent<CameraManager>();
			cameras.ListCamera = new List<CameraManager.DirtyDicoCam>();
			foreach (ECameraId id in Enum.GetValues(typeof(ECameraId)))
			{
				var cam = new GameObject(id.ToString());
				cam.transform.SetParent(rig.transform);
				cam.AddComponent<CinemachineCameraOffset>();
				cameras.ListCamera.Add(new CameraManager.DirtyDicoCam { CameraId = id, Camera = cam.AddComponent<CinemachineVirtualCamera>() });
			}
			rig.AddComponent<CinemachineConfiner>();
			rig.AddComponent<CinemachineStateDrivenCamera>();
			cameras.TomTeamTG = new GameObject("TomTeam").AddComponent<CinemachineTargetGroup>();
			cameras.RaccoonTeamTG = new GameObject("RaccoonTeam").AddComponent<CinemachineTargetGroup>();
			cameras.ProjectileTG = new GameObject("Projectiles").AddComponent<CinemachineTargetGroup>();
			cameras.customTranformFollow = new GameObject("Follow").transform;
			cameras.customTranformFollow2 = new GameObject("Follow2").transform;
			rig.SetActive(true);

			// The data the battle bundles would hold.
			Put("controller_swing", "Swing Controller", Asset<SwingSOController>());
			Put("controller_swing", "Swing CM Blends", Asset<CinemachineBlenderSettings>());
			Put("controller_swing", "Swing Aiming Parameters", Asset<SwingAimingParameters>());
			var lifebar = Prefab("Canvas_Ws");
			lifebar.AddComponent<Canvas>();
			var bar = Prefab("Lifebar", lifebar.transform).AddComponent<UIWSLifebar>();
			Set(bar, "characterLifeBar", Prefab("Slider", bar.transform).AddComponent<Slider>());
			Set(bar, "characterLifeDelimiter", Prefab("Delimiter", bar.transform));
			Put("ui_battle", "Canvas_Ws", lifebar);
			Put("character_tom", "DataCharacter", Character<DataPlayer>("tom", 0, playerWeapon));
			Put("enemy_coon", "DataEnemy", Character<DataEnemy>("coon", 0, enemyWeapon));
			var db = Asset<UIGameDatabase>();
			db.panels = new List<DirtyDicoGamePanel>();
			BuildPanels(db);
			Put("ui_battle", "UIGameDatabase", db);

			Engine.Step(); // the scene's Start messages
			Singleton<UIGameManager>.Instance.Init(Memory.GetUiBattleDatabase());
			Singleton<PlayerController>.Instance.Init();
			Singleton<CameraManager>.Instance.Init(Memory.GetCameraData());

			var battle = Singleton<GameManager>.Instance.BattleState = new BattleState();
			battle.SelectedRaccoons.Add(new ConfiguredEnemy { enemy_id = "coon" });
			Singleton<EnemyManager>.Instance.SpawnRaccoons(1);
			Singleton<PlayerManager>.Instance.SpawnPlayers(1);
			Singleton<AimingManager>.Instance.Init();
			Singleton<CameraManager>.Instance.ResetPlayers();
			Singleton<UIGameManager>.Instance.ResetPanels();
			Player player = Singleton<PlayerManager>.Instance.GetOwner();
			Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrent();
			player.ResetPlayableInstance();
			enemy.ResetPlayableInstance();
			player.transform.position = terrain.TerrainSpots.GetPlayerSpot(0);
			enemy.transform.position = terrain.TerrainSpots.GetEnemySpot(0);
			Engine.Step();
			return (player, enemy);
		}

		static void BuildPanels(UIGameDatabase db)
		{
			shootAccuracy = Panel<UIShootAccuracy>(db, EGamePanelID.UIShootAccuracy);
			var t = shootAccuracy.transform;
			shootAccuracy.greenMessage = new List<ShootAccuracyText> { Rect("Great", t).gameObject.AddComponent<ShootAccuracyText>() };
			shootAccuracy.purpleMessage = new List<ShootAccuracyText> { Rect("Good", t).gameObject.AddComponent<ShootAccuracyText>() };
			shootAccuracy.orangeMessage = new List<ShootAccuracyText> { Rect("Fatality", t).gameObject.AddComponent<ShootAccuracyText>() };
			shootAccuracy.CoinGain = Rect("CoinGain", t).gameObject;
			Rect("Coin", Rect("Group", shootAccuracy.CoinGain.transform));
			shootAccuracy.coinsDrop = new List<RectTransform> { Rect("Drop0", t), Rect("Drop1", t) };
			Set(shootAccuracy, "baseCoinTransform", Rect("Base", t));
			shootAccuracy.coinAmount = Rect("Amount", t).gameObject.AddComponent<TextMeshProUGUI>();
			shootAccuracy.CoinAnchor = Rect("Anchor", t);

			var coins = Panel<UIBattleCollectable>(db, EGamePanelID.UICoins);
			Set(coins, "coinsAmount", Rect("Amount", coins.transform).gameObject.AddComponent<TextMeshProUGUI>());
			Set(coins, "CoinsToken", Rect("Token", coins.transform));
			coins._coinGroup = Rect("Group", coins.transform).gameObject;
			Set(coins, "_coinThingsToBlink", new List<Image>());
			Panel<UIPickUp>(db, EGamePanelID.UIPickUp);

			var aiming = Panel<UISwingAimingLine>(db, EGamePanelID.UISwingAimingLine);
			Rect("Ghost", aiming.transform);
			Rect("Mask", Rect("Arrow", aiming.transform));
			aiming.transform.GetChild(1).gameObject.AddComponent<Image>();
		}

		// A flow animator (the battle controller's states), entered at its first state.
		static Animator Flow(params (string name, StateMachineBehaviour state)[] states)
		{
			var graph = new AnimatorGraph();
			foreach (var (name, state) in states)
			{
				if (state is GameStateMachinePanel panel) panel.panelsToShow = new List<EGamePanelID>();
				graph.AddState(name, state ?? ScriptableObject.CreateInstance<FlowTestState>());
			}
			var animator = new GameObject("Battle").AddComponent<Animator>();
			animator.Graph = graph;
			Singleton<GameManager>.Instance.CurrentAnimator = animator;
			return animator;
		}

		static (string, StateMachineBehaviour) S<T>(string name) where T : StateMachineBehaviour => (name, ScriptableObject.CreateInstance<T>());

		static bool In(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);

		[Fact]
		public void Job11_ShotIsRatedAndItsCoinsCountForTheBattle()
		{
			var (player, enemy) = NewBattle();
			var flow = Flow(S<FSMReactionHub>("Hub"), S<FSMHitRaccoonReaction>("Hit"), S<FSMRewardingState>("Reward"), S<FSMCheckGameStatePlayer>("Check"), ("Turn", null));
			flow.Graph.AddTransition("Hub", "Hit", AnimatorCondition.Trigger("Alternate"), AnimatorCondition.IntEquals("AlternateId", 1));
			flow.Graph.AddTransition("Hit", "Reward", AnimatorCondition.Trigger("Continue"));
			flow.Graph.AddTransition("Reward", "Check", AnimatorCondition.Trigger("Continue"));
			flow.Graph.AddTransition("Check", "Turn", AnimatorCondition.Trigger("Continue"));
			flow.Graph = flow.Graph;
			// The shot: 40 damage on the enemy's head (x1.5 = 60 of its 100 hp).
			enemy.Hit(enemy.HeadCollider.GetComponent<Collider2D>(), 40f, enemy.transform.position, 1f);
			Engine.Run(3);
			Assert.Equal(ShotType.GoodShot, Singleton<ProjectileManager>.Instance.shotType);
			Engine.RunSeconds(3f);
			Assert.True(In(flow, "Turn"));
			// 60 damage / 3 (coin adjustment) = 20, x1.5 for a good shot.
			Assert.Equal(30, Singleton<GameManager>.Instance.CoinsGainInBattle);
		}
	}
}
