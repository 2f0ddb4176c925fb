using System.Collections.Generic;
using JaltaTor.Terrain.Coins;
using JaltaTor.Terrain.Ground;
using UnityEngine;

namespace JaltaTor
{
    /// <summary>
    /// What the next battle is made of, chosen by ProgressionSystem.ChooseBattleConfiguration and
    /// built by FSMBattleReset, plus the counters that run across battles. GameManager holds the
    /// one instance.
    /// </summary>
    public class BattleState
    {
        public List<ConfiguredEnemy> SelectedRaccoons = new List<ConfiguredEnemy>();
        public TerrainParameters Terrain;
        public CoinsHandmadeParameters Coins;
        public List<GameObject> Stacks = new List<GameObject>();
        public List<string> Tokens = new List<string>();
        public List<FishData> Fish = new List<FishData>();
        public string SceneName;
        public SubRegionSfx RegionSfx;

        /// <summary>
        /// Special currencies (tokens) picked up in the running battle.
        /// </summary>
        public List<string> CurrenciesGained = new List<string>();

        /// <summary>
        /// Player shots in a row without using the tap ability; a tap resets it.
        /// </summary>
        public int ConsecutiveTap;

        /// <summary>
        /// Battles in a row without a free look from the players' thumbnail; the free look resets it.
        /// </summary>
        public int ConsecutiveBattleWithoutScoot;
    }
}
