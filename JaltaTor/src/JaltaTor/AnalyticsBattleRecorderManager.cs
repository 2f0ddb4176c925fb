using System.Collections.Generic;
using JaltaTor.Data;
using JaltaTor.Terrain.Ground;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// Records the running battle (attempts, turns, hits and taps per turn, free look) and reports
    /// its start and its end to analytics. The battle id is the save's total of battles started.
    /// </summary>
    public class AnalyticsBattleRecorderManager : Singleton<AnalyticsBattleRecorderManager>
    {
        private long _battleAttempt;
        private int _numberTurns;
        private List<int> _hits = new List<int>();
        private List<bool> _taps = new List<bool>();
        private bool _useFreeLook;
        private float _startTime;
        private bool _battleRunning;
        private string _characterId;
        private string _worldId;
        private long _battleId;

        /// <summary>
        /// Kept across the region scene reloads of a battle.
        /// </summary>
        protected AnalyticsBattleRecorderManager() : base(true) { }

        public void StartBattle()
        {
            PlayerData playerData = Singleton<DataManager>.Instance.PlayerData;
            playerData.IncrementBattlesStartedInCurrentRegion();

            _battleAttempt = 1;
            _numberTurns = 0;
            _hits.Clear();
            _taps.Clear();
            _useFreeLook = false;
            _startTime = Time.realtimeSinceStartup;
            _battleRunning = true;
            _characterId = playerData.GetSelectedCharacted();
            _worldId = playerData.GetRegionSelected();
            _battleId = playerData.GetTotalBattlesStarted();

            TerrainGround terrain = Singleton<TerrainGround>.Instance;
            O7Analytics.Started(_characterId, _worldId, _battleId, terrain.GetLastParametersName(), terrain.GetLastParametersSeed());
        }

        /// <summary>
        /// Reports once per battle: the lose panel and the defeat state may both end it.
        /// </summary>
        public void EndBattle(string finishType)
        {
            if (!_battleRunning)
            {
                return;
            }
            _battleRunning = false;

            int playerLife = (int)Singleton<PlayerManager>.Instance.GetOwner().Health.CurrentHp;
            int numberEnemies = Singleton<EnemyManager>.Instance.GetAll().Count;
            O7AnalyticsBattleResult result = new O7AnalyticsBattleResult(_numberTurns, _hits, _taps, playerLife, _worldId, _useFreeLook, numberEnemies);
            long duration = (long)(Time.realtimeSinceStartup - _startTime);
            O7Analytics.Finish(_characterId, _worldId, _numberTurns, _battleId, finishType, duration, JsonUtility.ToJson(result));
        }

        /// <summary>
        /// A continue after a watched ad is a new attempt at the same battle.
        /// </summary>
        public void ContinueBattle()
        {
            _battleAttempt++;
        }

        public void NewTurn()
        {
            _numberTurns++;
            _taps.Add(false);
        }

        /// <summary>
        /// Targets hit by the player's last shot.
        /// </summary>
        public void Hit(int hitCount)
        {
            _hits.Add(hitCount);
        }

        public void TapUsed()
        {
            _taps[_taps.Count - 1] = true;
        }

        public void UseFreeLook()
        {
            _useFreeLook = true;
        }

        public long GetBattleAttempt()
        {
            return _battleAttempt;
        }

        public int GetNumberTurns()
        {
            return _numberTurns;
        }
    }
}
