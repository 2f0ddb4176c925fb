/*
 * Keeps the battle's enemies in a registry, builds an alive list from it on every call, and steps
 * a turn index through that alive list. It also drives group reactions such as taunts, misses and
 * reactions to a hit, counting how many animations are still running. Only the
 * NbRemainingAnimatedRaccoons setter fires AllAnimatedRaccoonsReady, and only when it sets the
 * count to zero. Methods that write the backing field directly never fire it. When no enemy has to
 * animate, ReactToAHit fires the event itself.
 */
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using JaltaTor.Abilitys;
using JaltaTor.Terrain.Ground;
using UnityEngine;


namespace JaltaTor
{
	public class EnemyManager : Singleton<EnemyManager>
	{
		/// <summary>
		/// Cleared by SkipAnimation, so subscribers have to be added again after a skip.
		/// </summary>
		public Action AllAnimatedRaccoonsReady;
		List<Enemy> enemies = new List<Enemy>();
		List<DataPlayableCharacter> enemiesData = new List<DataPlayableCharacter>();

		private int nbRemainingAnimatedRaccoons = 0;
		public int NbRemainingAnimatedRaccoons
		{
			get => nbRemainingAnimatedRaccoons;

			set
			{
				nbRemainingAnimatedRaccoons = value;
				if (nbRemainingAnimatedRaccoons == 0)
				{
					AllAnimatedRaccoonsReady?.Invoke();
				}
			}
		}

		public EnemyManager() : base(false)
		{
		}

		/// <summary>
		/// Searches every registered enemy, dead ones included. It needs at least one registered
		/// enemy, because GetAll()[0] on an empty list throws.
		/// </summary>
		public Vector3 GetClosestRaccoon(Vector3 position)
		{
			// Get nearest raccoon to the given position
			Vector3 closestPosition = GetAll()[0].transform.position;
			float distance = Vector3.Distance(position, closestPosition);
			if (GetAll().Count > 1)
				for (int i = 1; i < GetAll().Count; i++)
				{
					if (Vector3.Distance(position, GetAll()[i].transform.position) < distance)
					{
						distance = Vector3.Distance(position, GetAll()[i].transform.position);
						closestPosition = GetAll()[i].transform.position;
					}
				}

			return closestPosition;
		}

		/// <summary>
		/// Duplicates are ignored, so registering twice keeps one entry.
		/// </summary>
		public void Register(Enemy characterInstance)
		{
			if (!enemies.Contains(characterInstance))
			{
				enemies.Add(characterInstance);
			}
		}

		public void Unregister(Enemy characterInstance)
		{
			if (enemies.Contains(characterInstance))
			{
				enemies.Remove(characterInstance);
			}
		}

		/// <summary>
		/// Clears the ready callback first, so nothing reacts when the count is forced to zero at
		/// the end. Intro sequences are stopped on all enemies, but states are reset only on alive
		/// ones.
		/// </summary>
		public void SkipAnimation()
		{
			// Remove action
			AllAnimatedRaccoonsReady = null;

			Singleton<SoundManager>.Instance.StopAllOnClick();
			// Sequences
			for (int i = 0; i < GetAll().Count; i++)
			{
				GetAll()[i].KillIntroSequence();
			}

			// States
			for (int i = 0; i < GetAllAlive().Count; i++)
			{
				GetAllAlive()[i].CharacterState.ResetCharacterState();
			}


			nbRemainingAnimatedRaccoons = 0;
		}

		/// <summary>
		/// Only alive enemies that are missing from the projectile manager's hitTarget taunt, and
		/// each one that does adds one to the pending count. If every alive enemy was hit, nothing
		/// will count down, so the event fires at once.
		/// </summary>
		public void ReactToAHit()
		{
			var missing = false;
			nbRemainingAnimatedRaccoons = 0;
			foreach (var enemy in GetAllAlive())
			{
					if (!Singleton<ProjectileManager>.Instance.hitTarget.Contains(enemy))
					{
						missing = true;
						nbRemainingAnimatedRaccoons++;
						enemy.OnTaunt();
					}
			}
				
			if (!missing)
			{
				AllAnimatedRaccoonsReady?.Invoke();
			}
		}

		public void OneRandomlyTaunt()
		{
			// The int overload of Random.Range excludes the upper bound, so the index is 0 to
			// Count-1. With no alive enemies it returns 0 and the loop does nothing.
			var tauntingOtter = UnityEngine.Random.Range(0, GetAllAlive().Count);
			for (int i = 0; i < GetAllAlive().Count; i++)
			{
				if (i == tauntingOtter) GetAllAlive()[i].OnTaunt();
			}
		}

		/// <summary>
		/// Reads the first nbRaccoons entries of SelectedRaccoons, so nbRaccoons must not exceed
		/// that list's length. Spawned objects are parented to this manager and are not registered
		/// here.
		/// </summary>
		public void SpawnRaccoons(int nbRaccoons)
		{
			var battle = Singleton<GameManager>.Instance.BattleState;
			for (int i = 0; i < nbRaccoons; i++)
			{
				var enemy = Singleton<DataManager>.Instance.MemoryData.GetEnemy(battle.SelectedRaccoons[i].enemy_id);
				var characterObject = Singleton<ObjectSpawner>.Instance.Spawn(enemy.CharacterPrefab, transform);

				var characterInstance = characterObject.GetComponent<Enemy>();
				characterInstance.Init(enemy, battle.SelectedRaccoons[i].brain, battle.SelectedRaccoons[i].tap, Singleton<DataManager>.Instance.MemoryData.GetUIBattleWsCanvas());
			}
		}

		public void AtLeastOneTaunt(bool registered = true)
		{
			// Picks k from 1 to n, then visits enemy i with probability k/(n-i), which selects
			// exactly k enemies. For example, with n=3 and k=1 the chances are 1/3, then 1/2, then
			// 1/1. k is a float so the division is not integer division.
			float tauntingCount = UnityEngine.Random.Range(1, GetAllAlive().Count + 1);
			for (int i = 0; i < GetAllAlive().Count; i++)
			{
				if (UnityEngine.Random.value <= tauntingCount / (GetAllAlive().Count - i))
				{
					tauntingCount--;
					if(registered) nbRemainingAnimatedRaccoons++;
					GetAllAlive()[i].OnMiss(registered);
				}

				if (tauntingCount <= 0) break;
			}
		}
		
		/// <summary>
		/// GetAllAlive already drops dead enemies; this also skips those that are not
		/// IsAliveAndActive, and only the rest are counted.
		/// </summary>
		public void ReactToAMiss()
		{
			nbRemainingAnimatedRaccoons = 0;
			foreach (var enemy in GetAllAlive())
			{
				if (!enemy.IsAliveAndActive)
				{
					continue;
				}

				nbRemainingAnimatedRaccoons++;
				enemy.OnMiss(true);
			}
		}

		public List<Enemy> GetAll()
		{
			return enemies;
		}

		public bool isEnemy(GameObject go)
		{
			return go.GetComponent<Enemy>() != null;
		}

		public List<Enemy> GetAllAlive()
		{
			var allEnemies = new List<Enemy>();
			for (int i = 0; i < enemies.Count; i++)
			{
				if (!enemies[i].IsDead) allEnemies.Add(enemies[i]);
			}

			return allEnemies;
		}

		/// <summary>
		/// Index into the alive list, not into enemies, so it can point past the end after deaths.
		/// </summary>
		int CurrentEnemyPlaying = 0;
		internal Enemy lastEnemy;

		/// <summary>
		/// With nobody alive this returns lastEnemy, which may be null. An out-of-range index
		/// wraps: index 2 with 2 alive becomes 3 and then 0.
		/// </summary>
		public Enemy GetCurrent()
		{
			if (GetAllAlive().Count == 0)
			{
				return lastEnemy;
			}

			if (CurrentEnemyPlaying >= GetAllAlive().Count)
			{
				SetNextEnemy();
			}

			return GetAllAlive()[CurrentEnemyPlaying];
		}

		public void SetNextEnemy()
		{
			if (GetAllAlive().Count > 0)
			{
				CurrentEnemyPlaying++;
				if (CurrentEnemyPlaying >= GetAllAlive().Count)
				{
					CurrentEnemyPlaying = 0;
				}
			}
		}

		public void ResetAllTriggers()
		{
			foreach (var enemy in GetAllAlive())
			{
				enemy.CharacterState.ResetAllTriggers();
			}
		}

		public bool IsEveryOneDead()
		{
			bool allDead = true;
			for (int i = 0; i < enemies.Count; i++)
			{
				if (!enemies[i].IsDead)
				{
					allDead = false;
					break;
				}
			}

			return allDead;
		}

		public void ResetEnemies()
		{
			for (int i = 0; i < this.enemies.Count; i++)
			{
				var enemy = this.enemies[i];
				enemy.ResetPlayableInstance();
				// Spots are taken by registration order, so enemy i always gets enemy spot i.
				enemy.transform.position = Singleton<TerrainGround>.Instance.TerrainSpots.GetEnemySpot(i);
			}
		}

		public void SetPlayerData(DataPlayableCharacter dataPlayableCharacter)
		{
			enemiesData.Add(dataPlayableCharacter);
		}

		DataPlayableCharacter GetPlayerData(int i)
		{
			return enemiesData[i];
		}

		/// <summary>
		/// Returns true when no enemy is alive and active, not when exactly one is.
		/// </summary>
		public bool isLastEnemyStanding()
		{
			int nbOfEnemyStanding = 0;
			for (int i = 0; i < this.enemies.Count; i++)
			{
				if (this.enemies[i].IsAliveAndActive)
				{
					nbOfEnemyStanding++;
				}
			}

			if (nbOfEnemyStanding == 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Destroys every enemy object through the spawner and then empties both lists.
		/// </summary>
		public void Clean()
		{
			for (int i = 0; i < this.enemies.Count; i++)
			{
				Singleton<ObjectSpawner>.Instance.Destroy(enemies[i].gameObject);
			}

			enemies.Clear();
			enemiesData.Clear();
		}
    }


}
