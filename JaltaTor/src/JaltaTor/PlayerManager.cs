/*
 * Holds the registered players and coordinates group reactions and the readiness signal. Reaction
 * methods count the players that start an animation, each Player.Ready lowers that count through
 * NbRemainingAnimatedPlayers, and the setter fires AllAnimatedPlayersReady when it reaches zero.
 * Writes made straight to the field never fire the event, so ReactToAHit and SkipAnimation can
 * reset the count silently. Most reactions act on GetAllAlive, a fresh filtered copy. The
 * remaining methods spawn, reposition, reset and destroy players.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using JaltaTor.Terrain.Ground;

namespace JaltaTor
{
    public class PlayerManager : Singleton<PlayerManager>
    {
        public const int EXPECTED_PLAYER_NUMBER = 1;

        /// <summary>
        /// Raised by the setter at zero, or directly by ReactToAHit when nobody has to animate;
        /// SkipAnimation sets it to null.
        /// </summary>
        public Action AllAnimatedPlayersReady;

        List<DataPlayableCharacter> playersData = new List<DataPlayableCharacter>();
        List<Player> players = new List<Player>();

        int nbRemainingAnimatedPlayers;
        public int NbRemainingAnimatedPlayers {
            get{
                return nbRemainingAnimatedPlayers;
            }          
            // Fires only when an assignment lands exactly on 0; a value that moves straight past 0
            // into negatives never fires.
            set {
                nbRemainingAnimatedPlayers = value;

                if (nbRemainingAnimatedPlayers == 0)
                {
                    AllAnimatedPlayersReady?.Invoke();
                }
            }
        }

        public PlayerManager() : base(false)
        {
        }

        public void ReactToAHit()
        {
            bool allAlreadyReady = true;

            // Set through the field, so starting from 0 here does not fire the event.
            nbRemainingAnimatedPlayers = 0;
            foreach (var player in GetAllAlive())
            {
                // Players in hitTarget are not counted and do not taunt: with two alive players
                // and one hit, the count becomes 1 and only the other player taunts.
                if (!Singleton<ProjectileManager>.Instance.hitTarget.Contains(player))
                {
                    nbRemainingAnimatedPlayers++;
                    allAlreadyReady = false;
                    player.OnTaunt();
                }
            }

            // When no alive player was counted, no Ready call will reach zero, so the event is
            // fired at once.
            if (allAlreadyReady)
            {
                AllAnimatedPlayersReady?.Invoke();
            }
        }

        public void DanceVictory()
        {
            foreach(var player in GetAllAlive())
            {
                 // IsAliveAndActive is checked on top of the IsDead filter that GetAllAlive
                 // applies.
                 if (player.IsAliveAndActive)
                     player.OnVictory();
            }
        }

        /// <summary>
        /// Adds to the existing count without resetting it and never fires the event itself, even
        /// when nobody is counted.
        /// </summary>
        public void ReactToAMiss()
        {
            foreach(var player in GetAllAlive())
            {
                if (player.IsAliveAndActive)
                {
                    nbRemainingAnimatedPlayers++;
                    player.OnMiss(true);
                }
            }
        }

        public void Register(Player characterInstance)
        {
            // A player that is already in the list is ignored, so registering it again does not
            // create a duplicate.
            if (!players.Contains(characterInstance))
            {
                players.Add(characterInstance);
            }
        }

        public void SpawnPlayers(int nbPlayers)
        {
            // Each spawned player gets the current character's data; the list is filled by
            // Player.Awake, not here.
            for (int i = 0; i < nbPlayers; i++)
            {
                DataPlayableCharacter dataPlayable = Singleton<DataManager>.Instance.MemoryData.GetCurrentCharacter();
                Player pi = Singleton<ObjectSpawner>.Instance.Spawn(dataPlayable.CharacterPrefab, this.transform).GetComponent<Player>();
                pi.Init(dataPlayable);
            }
        }

        public void SkipAnimation()
        {
            // Cleared before the rest of the method runs, so pending listeners are never called;
            // callers must subscribe again.
            AllAnimatedPlayersReady = null;

            Singleton<SoundManager>.Instance.StopAllOnClick();

            for (int i = 0; i < GetAll().Count; i++)
            {
                GetAll()[i].KillIntroSequence();
            }

            // GetAllAlive builds a new list on every call, including each loop check.
            for (int i = 0; i < GetAllAlive().Count; i++)
            {
                GetAllAlive()[i].CharacterState.ResetCharacterState();
            }

            // Written to the field, so zeroing the count here does not fire any event.
            nbRemainingAnimatedPlayers = 0;
        }

        public List<Player> GetAllAlive()
        {
            // A new list on each call, so adding to or removing from it leaves the registry
            // unchanged.
            List<Player> aliveHeroes = new List<Player>();
            for (int i = 0; i < players.Count; i++)
            {
                if (!players[i].IsDead)
                {
                    aliveHeroes.Add(players[i]);
                }
            }
            return aliveHeroes;
        }

        public void Unregister(Player characterInstance)
        {
            players.Remove(characterInstance);
        }

        public List<Player> GetAll()
        {
            // Returns the live list, so changes made to it change the registry.
            return players;
        }

        public Player GetOwner()
        {
            // The first registered player; throws ArgumentOutOfRangeException when the list is
            // empty.
            return players[0];
        }

        public void ResetAllTriggers()
        {
            foreach(var player in GetAllAlive())
            {
                player.CharacterState.ResetAllTriggers();
            }
        }

        public bool IsEveryOneDead()
        {
            // Stays true for an empty list.
            bool isEveryOneDead = true;

            for (int i = 0; i < players.Count; i++)
            {
                if (!players[i].IsDead)
                {
                    isEveryOneDead = false;
                    break;
                }
            }

            return isEveryOneDead;
        }

        public void ResetPlayers()
        {
            foreach(var player in players)
            {
                player.ResetPlayableInstance();
                
                // Every player is placed on spot 0, so they all end up at the same position.
                player.transform.position = Singleton<TerrainGround>.Instance.TerrainSpots.GetPlayerSpot(0);
            }
        }

        public void ForceStartingPosition()
        {
            foreach(var player in players)
            {
                player.transform.position = Singleton<TerrainGround>.Instance.TerrainSpots.GetPlayerSpot(0);
            }
        }

        public void SetPlayerData(DataPlayableCharacter dataPlayableCharacter)
        {
            playersData.Add(dataPlayableCharacter);
        }

        DataPlayableCharacter GetPlayerData(int i)
        {
            return playersData[i];
        }

        public void Clean()
        {
            // Destroys the objects and then clears both lists directly, without going through
            // Unregister.
            for (int i = 0; i < players.Count; i++)
            {
                Singleton<ObjectSpawner>.Instance.Destroy(players[i].gameObject);
            }

            players.Clear();
            playersData.Clear();
        }
    } 
}
