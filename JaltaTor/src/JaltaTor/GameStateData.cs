/*
 * Serializable per-run game state: the current state-machine state, battle counters (coins,
 * special currency ids, gained boxes, kills, battle index), player and enemy counts, and the enemy
 * currently playing. All changes go through the Inc, Reset, Next and Set methods or the few
 * setters. The list getters return the stored lists themselves, so callers can change them in
 * place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
	/// <summary>
	/// Save Data for Game State ( and to be saved )
	/// </summary>
	[Serializable]
	public class GameStateData
	{
		/// <summary>
		/// Sizes both id arrays, so each side holds at most four ids.
		/// </summary>
		public const int MAXPLAYERS = 4;

		private bool _isSync = false;
		private StateMachineState _state;

		private int _nbbattles;
		/// <summary>
		/// Starts at 1, and no member of this class changes it.
		/// </summary>
		private int _numBattlePlayers = 1;
		public int battlePlayers {
			get { return _numBattlePlayers; }
		}

		/// <summary>
		/// Starts at 1. Only SetBattleEnemies changes it.
		/// </summary>
		private int _numBattleEnemis = 1;
		public int battleEnemis {
			get { return _numBattleEnemis; }
		}

		private int _region;
		private int _progress;

		private int _battleCoins = 0;
		private List<string> _specialCurrencyGained = new List<string>();
		private int _raccoonKilled = 0;
		private List<int> _raccoonBoxGained = new List<int>();

		//Used to just store the id, easier for serialization and switching team.
		private int[] _players = new int[ MAXPLAYERS ];
		/// <summary>
		/// Same length as _players, MAXPLAYERS entries.
		/// </summary>
		private int[] _ennemis = new int[ MAXPLAYERS ];

		private int _currentEnemyPlaying;

		/// <summary>
		/// No bounds check: negative amounts lower the total, and the sum can overflow int.
		/// </summary>
		public void IncBattleCoins( int coinGaned ) {
			_battleCoins += coinGaned;
		}

		public void ResetBattleCoins() {
			_battleCoins = 0;
		}

		public void IncSpecialCurrency(string specialCurrencyId) {
			_specialCurrencyGained.Add(specialCurrencyId);
		}

		public void ResetSpecialCurrencyGained() {
			_specialCurrencyGained.Clear();
		}

		public void IncInstantBoxGained( int boxGained ) {
			// Each call appends one entry holding boxGained, so the list count is the number of
			// boxes gained, not the sum of the values.
			_raccoonBoxGained.Add(boxGained);
		}

		public void ResetBoxGained() {
			_raccoonBoxGained.Clear();
		}
        

        public StateMachineState state
        {
            get { return _state; }
            set { _state = value; }
        }

		public void NextBattleIndex() {
			// Only ResetBattleIndex brings this back to 0.
			_nbbattles++;
		}

		public void ResetBattleIndex() {
			_nbbattles = 0;
		}

		public bool IsSync {
			get { return _isSync; }
			set { _isSync = value; }
		}

		public int battleIndex {
			get { return _nbbattles; }
		}
		public int battleCoins {
			get { return _battleCoins; }
		}

		public List<string> specialCurrencyGained {
			get { return _specialCurrencyGained; }
		}

		public int raccoonKilled {
			get { return _raccoonKilled; }
		}

		public List<int> raccoonBoxGained {
			get { return _raccoonBoxGained; }
		}

		public void IncRaccoonKilled( int racconKilled ) {
			// Adds the given amount, so passing 3 after 2 kills gives 5.
			_raccoonKilled += racconKilled;
		}

		public void ResetRaccoonKilled() {
			_raccoonKilled = 0;
		}

		public int region  {
			get { return _region; }
		}

		public int progress  {
			get { return _progress; }
		}

		public void SetBattleEnemies(int i) {
			// Stored without any check against MAXPLAYERS or against zero.
			_numBattleEnemis = i;
		}

		public int CurrentEnemyPlaying {
			get { return _currentEnemyPlaying; }
			set { _currentEnemyPlaying = value; }
		}
	}
}
