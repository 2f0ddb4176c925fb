/*
 * Rebuilds a battle from scratch each time the state machine route becomes ready. It shows a
 * loading wheel, destroys stacks and tokens left from the previous pass, reloads battle data,
 * clears the managers and lets the progression system choose a configuration. It then loads the
 * region scene additively and builds terrain, stacks, tokens and characters from
 * GameManager.BattleState. Control moves through callbacks and coroutines in a fixed chain:
 * DestroyObjects, LoadData, LoadSpecificBattleData, LoadScene, OnSceneLoaded,
 * OnRaccoonSceneLoaded, Spawns, FinishReset and Last. The stacksInGame and tokensInGame lists
 * carry objects from one pass to the next, so the next reset can remove them before anything is
 * rebuilt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using JaltaTor.Physics;
using JaltaTor.Terrain.Coins;
using JaltaTor.Terrain.Ground;
using JaltaTor.Terrain.Weather;

namespace JaltaTor.FSM
{
    public class FSMBattleReset : StateMachineRoute
    {
        private const string MASTERART = "MasterArt";

        /// <summary>
        /// Shows the running wheel before any clean-up starts. The wheel stays visible through the
        /// whole asynchronous chain until Last hides it and continues the route.
        /// </summary>
        protected override void OnStateMachineRouteReady()
        {
            base.OnStateMachineRouteReady();

            Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIRunningWheel).Show();

            // Runs DestroyObjects on CoroutineManager instead of on this behaviour. Data loading
            // starts only in its callback, one frame after the Destroy calls. Unity defers Destroy
            // to the end of the frame, so the old objects are gone before new ones spawn.
            Singleton<CoroutineManager>.Instance.StartCoroutine(DestroyObjects(() => {
                LoadData();
            }));

        }

        private void LoadData()
        {
            // Scene-specific setup runs only from the battle data load callback, so everything
            // after this point sees the loaded data.
            Singleton<DataManager>.Instance.MemoryData.LoadBattleData(() => {
                LoadSpecificBattleData();
            });
        }

        private void LoadSpecificBattleData()
        {
            Singleton<SoundManager>.Instance.UnPauseAllSound();

            // Empties the pick-up, player, enemy and flying-coin managers from the previous
            // battle, before the scene load that later spawns into them.
            Singleton<PickUpManager>.Instance.Clear();
            Singleton<PlayerManager>.Instance.Clean();
            Singleton<EnemyManager>.Instance.Clean();
            Singleton<FlyingCoinsGenerator>.Instance.ClearCoins();

            // reset new values
            Singleton<ProgressionSystem>.Instance.ResetInStandardBattle();
            // Resets the tutorial if either the battle tutorial or the battle UI tutorial is still
            // incomplete. When both are complete, it is left untouched.
            if (!Singleton<ProgressionSystem>.Instance.IsBattleTutoCompleted() || !Singleton<ProgressionSystem>.Instance.IsBattleUITutoCompleted())
            {
                Singleton<TutoManager>.Instance.ResetTuto();
            }
            // Retrieves the level rules before the battle configuration is chosen. Every later
            // step reads its inputs from GameManager.BattleState.
            Singleton<ProgressionSystem>.Instance.RetrieveLevelRules();
            Singleton<ProgressionSystem>.Instance.ChooseBattleConfiguration();

            //load battle scene
            LoadScene();
        }

        private void LoadScene()
        {
            string sceneName = Singleton<DataManager>.Instance.MemoryData.GetRegionScenePath(Singleton<GameManager>.Instance.BattleState.SceneName);
            // Subscribes before calling LoadScene so the load event cannot be missed. Additive
            // mode keeps the scenes that are already loaded. RegionScene is assigned right away
            // and replaced in OnSceneLoaded with the scene that the event passes.
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            Singleton<GameManager>.Instance.RegionScene = SceneManager.GetSceneByName(sceneName);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Unsubscribes first, so one LoadScene call triggers the battle build once. Without
            // this, any later scene load would rebuild the battle again.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Singleton<GameManager>.Instance.RegionScene = scene;

            OnRaccoonSceneLoaded();
        }

        private void OnRaccoonSceneLoaded()
        {
            // Create a terrain procedural or handmade according to state machine
            BattleState battleState = Singleton<GameManager>.Instance.BattleState;
            // The runtime type of BattleState.Terrain selects the builder. Procedural parameters
            // also receive the number of selected raccoons, the number of tokens and the stack
            // list. Handmade parameters are passed alone. Any other value throws
            // NotSupportedException, which stops the chain before anything is spawned.
            if (battleState.Terrain is TerrainProceduralParameters terrainProceduralParameters) {
                Singleton<TerrainGround>.Instance.CreateTerrainProcedural(terrainProceduralParameters, 1, battleState.SelectedRaccoons.Count, battleState.Tokens.Count, battleState.Stacks);
            } else if (battleState.Terrain is TerrainHandmadeParameters terrainHandmadeParameters) {
                Singleton<TerrainGround>.Instance.CreateTerrainHandmade(terrainHandmadeParameters);
            } else {
                throw new NotSupportedException($"Terrain cannot be {battleState.Terrain}");
            }

            // Set Camera position.
            Singleton<CameraManager>.Instance.customTranformFollow.position = Singleton<TerrainGround>.Instance.TerrainSpots.GetPlayerSpot(0);


            // Stacks and tokens are placed only after the terrain exists, because their positions
            // come from TerrainSpots by list index.
            AddStacksOnSpots(battleState.Stacks);
            AddTokensOnSpots(battleState.Tokens);


            // Requests enemy data for the enemy_id of each selected raccoon, in list order.
            // Spawning starts only from the completion callback.
            Singleton<DataManager>.Instance.MemoryData.LoadEnemyData(
                battleState.SelectedRaccoons.Select(e =>
                {
                    return e.enemy_id;
                }).ToArray(),
                () =>
                {
                    Spawns();
                });
        }

        /// <summary>
        /// Spawns raccoons and players using the counts GameManager reports, then the fish listed
        /// in BattleState.Fish. Aiming and camera player setup run only after the characters exist,
        /// and then FinishReset takes over.
        /// </summary>
        private void Spawns()
        {
            Singleton<EnemyManager>.Instance.SpawnRaccoons(Singleton<GameManager>.Instance.GetRaccoonsNumber());
            Singleton<PlayerManager>.Instance.SpawnPlayers(Singleton<GameManager>.Instance.GetPlayerNumber());

            Singleton<FishManager>.Instance.SpawnFishs(Singleton<GameManager>.Instance.BattleState.Fish);
            Singleton<FishManager>.Instance.StartAllFish();

            Singleton<AimingManager>.Instance.Init();

            Singleton<CameraManager>.Instance.ResetPlayers();

            FinishReset();
        }

        private void OnBossSceneLoaded()
        {
            FinishReset();
        }

        /// <summary>
        /// Tracks the stacks spawned by this route, so that DestroyObjects can remove them at the
        /// start of the next reset.
        /// </summary>
        private List<GameObject> stacksInGame = new List<GameObject>();
        /// <summary>
        /// Places stack i at GetStackSpot(i) and gives it a name that includes its instance id.
        /// Every PhysicObjectBehaviour below each direct child is registered with
        /// PhysicObjectsManager. GetComponentsInChildren includes the child itself but skips
        /// inactive objects. Components on the stack root are not searched.
        /// </summary>
        private void AddStacksOnSpots(List<GameObject> stacks)
        {
            for (int i = 0; i < stacks.Count; i++)
            {

                GameObject go = Singleton<ObjectSpawner>.Instance.Spawn(stacks[i], null);
                go.name = "Stack_" + go.GetInstanceID();

                go.transform.position = Singleton<TerrainGround>.Instance.TerrainSpots.GetStackSpot(i);
                stacksInGame.Add(go);

                foreach (Transform child in go.transform)
                {
                    foreach (PhysicObjectBehaviour physComp in child.gameObject.GetComponentsInChildren<PhysicObjectBehaviour>())
                    {

                        if (physComp.GetComponent<PhysicObjectBehaviour>() != null)
                        {
                            Singleton<PhysicObjectsManager>.Instance.Register(physComp.GetComponent<PhysicObjectBehaviour>());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the token objects spawned by this route, so that the next reset's DestroyObjects
        /// can remove them.
        /// </summary>
        List<GameObject> tokensInGame = new List<GameObject>();
        /// <summary>
        /// Looks up each token id in the special currency database to get its prefab. Only
        /// instances that carry a FlyingToken are initialised with their id and registered with
        /// FlyingCoinsGenerator. Every instance, with or without FlyingToken, is still placed at
        /// GetTokenSpot(i) and tracked.
        /// </summary>
        private void AddTokensOnSpots(List<string> tokens)
        {
            SpecialCurrenciesDatabase specialCurrenciesDatabase = Singleton<DataManager>.Instance.MemoryData.GetSpecialCurrencyDatabase();
            for (int i = 0; i < tokens.Count; i++)
            {

                GameObject tokenPrefab = specialCurrenciesDatabase.GetSpecialCurrency(tokens[i]).token;
                GameObject go = Singleton<ObjectSpawner>.Instance.Spawn(tokenPrefab, null);
                FlyingToken flyingToken = go.GetComponent<FlyingToken>();
                if (flyingToken != null)
                {
                    flyingToken.Init(tokens[i]);
                    FlyingCoinsGenerator.Instance.RegisterToken(flyingToken);
                }

                go.transform.position = Singleton<TerrainGround>.Instance.TerrainSpots.GetTokenSpot(i);
                tokensInGame.Add(go);

            }
        }

        /// <summary>
        /// Cleans the fish, then destroys each tracked stack and token. Entries that Unity's null
        /// check reports as already destroyed are skipped. Both lists are cleared, so an object can
        /// never be destroyed twice by later resets. The single yield lets the deferred destroys
        /// finish before onReady runs.
        /// </summary>
        private IEnumerator DestroyObjects(Action onReady)
        {
            Singleton<FishManager>.Instance.Clean();

            foreach (GameObject item in stacksInGame)
            {
                if (item != null)
                {
                    GameObject.Destroy(item);
                }
            }
            stacksInGame.Clear();

            foreach (GameObject item in tokensInGame)
            {
                if (item != null)
                {
                    GameObject.Destroy(item);
                }
            }
            tokensInGame.Clear();

            yield return null;

            onReady();
        }

        /// <summary>
        /// Finishes the battle setup. It points the camera confiner at the new terrain, resets the
        /// per-battle counters, panels and power-ups, and starts the intro camera on the owner's
        /// head. It dereferences GetOwner() and GetCurrent(), so players and an enemy must already
        /// be spawned. The last step starts Last.
        /// </summary>
        private void FinishReset()
        {
            Singleton<CameraManager>.Instance.ResetCameraConfiner(Singleton<TerrainGround>.Instance.CameraConfiner);
            GameManager game = Singleton<GameManager>.Instance;
            game.ResetCoinsGainInBattle();
            game.ResetRaccoonKilled();
            game.ResetSpecialCurrency();
            game.ResetInstantBox();

            Singleton<UIGameManager>.Instance.ResetPanels();

            Singleton<PowerUpManager>.Instance.Reset();

            // Incremented once on every reset, including repeated resets of the same battle.
            Singleton<GameManager>.Instance.BattleState.ConsecutiveBattleWithoutScoot++;

            Singleton<CameraManager>.Instance.customTranformFollow.position = Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.transform.position;
            Singleton<CameraManager>.Instance.SpecCam(ECameraId.IntroPlayers, Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.transform.position, 4f, 0.5f, 0.6f);

            Singleton<CameraManager>.Instance.Refresh(ECameraId.Tom, Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.transform);
            Singleton<CameraManager>.Instance.Refresh(ECameraId.TomAiming, Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.transform);
            Singleton<CameraManager>.Instance.Refresh(ECameraId.Raccoon, Singleton<EnemyManager>.Instance.GetCurrent().HeadCollider.transform);
            Singleton<CameraManager>.Instance.Refresh(ECameraId.RaccoonAiming, Singleton<EnemyManager>.Instance.GetCurrent().HeadCollider.transform);

            PlayersAndEnemiesReset();

            Singleton<AnalyticsBattleRecorderManager>.Instance.StartBattle();

            DataRegion region = Singleton<DataManager>.Instance.MemoryData.GetCurrentRegion();
            Singleton<SoundManager>.Instance.PlayBattleMusic(region.regionSoundIntro, region.regionSoundLoop);
            Singleton<SoundManager>.Instance.PlayAmbLoop(game.BattleState.RegionSfx.ambianceLoop);

            Singleton<PickUpManager>.Instance.ResetManager();

            // Appends the position of each alive player to lastPlayersPositions. Nothing here
            // clears that list first.
            foreach (Player item in Singleton<PlayerManager>.Instance.GetAllAlive())
            {
                Singleton<ProjectileManager>.Instance.lastPlayersPositions.Add(item.transform.position);
            }
            Singleton<CoroutineManager>.Instance.StartCoroutine(Last());
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, which PlayersAndEnemiesReset has just set to 1. The
        /// wheel is therefore hidden about half a second of real time later, and then the route
        /// continues.
        /// </summary>
        private IEnumerator Last()
        {
            yield return new WaitForSeconds(0.5f);
            Singleton<UIGameManager>.Instance.GetPanel(EGamePanelID.UIRunningWheel).Hide();
            OnStateMachineRouteContinue();

        }

        /// <summary>
        /// Resets players and enemies and places BattleState.Coins. Time.timeScale is restored to
        /// 1, so a battle that ended with a slowed or paused clock starts at normal speed.
        /// </summary>
        private void PlayersAndEnemiesReset()
        {
            Singleton<PlayerManager>.Instance.ResetPlayers();
            Singleton<EnemyManager>.Instance.ResetEnemies();
            Singleton<FlyingCoinsGenerator>.Instance.PlaceCoins(Singleton<GameManager>.Instance.BattleState.Coins);

            ApplyRim();

            Time.timeScale = 1;

            // Aiming manager reset of its variables at battle start
            Singleton<AimingManager>.Instance.ResetAimingManager();
            Singleton<CameraManager>.Instance.ResetPlayers();
            Singleton<CameraManager>.Instance.ResetRaccoons();
        }

        /// <summary>
        /// Passes every Renderer to TerrainGround.ApplyRim, including inactive ones because of the
        /// true argument. That covers each player, each enemy and everything under the PoolManager
        /// object, so pooled objects are treated like characters.
        /// </summary>
        private static void ApplyRim()
        {
            foreach (Player player in Singleton<PlayerManager>.Instance.GetAll())
            {
                foreach (Renderer r in player.GetComponentsInChildren<Renderer>(true))
                {
                    TerrainGround.Instance.ApplyRim(r);
                }
            }

            foreach (Enemy enemy in Singleton<EnemyManager>.Instance.GetAll())
            {
                foreach (Renderer r in enemy.GetComponentsInChildren<Renderer>(true))
                {
                    TerrainGround.Instance.ApplyRim(r);
                }
            }

            foreach (Renderer r in Singleton<PoolManager>.Instance.GetComponentsInChildren<Renderer>(true))
            {
                TerrainGround.Instance.ApplyRim(r);
            }
        }

    }
}
