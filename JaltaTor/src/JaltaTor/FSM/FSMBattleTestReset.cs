/*
 * Sets up a test battle against a single raccoon enemy once its state-machine route is ready.
 * Loading runs as a chain of callbacks: battle data first, then the raccoon's enemy data, then
 * LoadSpecificBattleData. That last step clears and respawns players and the enemy, resets aiming,
 * cameras and physics registration, and then calls OnStateMachineRouteContinue, so the route moves
 * on only after setup has finished.
 */
using System.Collections.Generic;
using JaltaTor;
using JaltaTor.Physics;
using JaltaTor.UI;
using UnityEngine;

namespace JaltaTor.FSM {
    public class FSMBattleTestReset : StateMachineRoute {
        private const string MASTERART = "MasterArt";
        protected override void OnStateMachineRouteReady() {
            base.OnStateMachineRouteReady();
            LoadData();
        }
        
        void LoadData () {
            DataManager.Instance.MemoryData.LoadBattleData(LoadRaccoon); 
        }

        public void LoadRaccoon() {
            string[] townsPrefab = new string[] {
                "raccoon"
            };
            DataManager.Instance.MemoryData.LoadEnemyData(townsPrefab, LoadSpecificBattleData);
        }

        void LoadSpecificBattleData() {
            PlayerManager.Instance.Clean();
            EnemyManager.Instance.Clean();

            PlayerManager.Instance.SpawnPlayers(GameManager.Instance.GetPlayerNumber());

            List<ConfiguredEnemy> enemies = new List<ConfiguredEnemy>();
            // The brain and tap fields are left at their defaults and passed straight into
            // Enemy.Init below.
            enemies.Add(new ConfiguredEnemy{enemy_id = "raccoon"});

            for (int i = 0; i < enemies.Count; i++)
            {
                DataPlayableCharacter data = DataManager.Instance.MemoryData.GetEnemy(enemies[i].enemy_id);
                ObjectSpawner.Instance.Spawn(data.CharacterPrefab, null).GetComponent<Enemy>().Init(data, enemies[i].brain, enemies[i].tap, DataManager.Instance.MemoryData.GetUIBattleWsCanvas());
                
            }
            AimingManager.Instance.Init();
            CameraManager.Instance.ResetPlayers();
            EnemyManager.Instance.ResetEnemies();
            CameraManager.Instance.ResetCameraConfiner(Terrain.Ground.TerrainGround.Instance.CameraConfiner);
            PlayerManager.Instance.ResetPlayers();

            Time.timeScale = 1;

            AimingManager.Instance.ResetAimingManager();
            CameraManager.Instance.ResetPlayers();
            CameraManager.Instance.ResetRaccoons();

            UIGameManager.Instance.GetPanel(EGamePanelID.UIRunningWheel).Hide();
            // Registers each active PhysicObjectBehaviour in the scene with PhysicObjectsManager,
            // including the objects just spawned.
            foreach(Physics.PhysicObjectBehaviour physicObject in GameObject.FindObjectsOfType<Physics.PhysicObjectBehaviour>()) {
                PhysicObjectsManager.Instance.Register(physicObject);
            }
            OnStateMachineRouteContinue();
        }
    }
}
