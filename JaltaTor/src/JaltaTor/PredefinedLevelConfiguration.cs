/*
 * Level asset for handmade levels: besides the inherited gameplay rules and completion event, it
 * holds hand-authored terrain and coin parameters, a scene cycle, an enemy list and fish settings.
 * Enemies and fish are private serialized fields exposed through read-only properties, but the
 * list property returns the asset's own list, so changes made through it alter the asset.
 */
using System.Collections.Generic;
using UnityEngine;
using JaltaTor.Terrain.Ground;
using JaltaTor.Terrain.Coins;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Data", menuName = "Data/Level/PredefinedLevels", order = 1)]
    public class PredefinedLevelConfiguration: LevelConfiguration
    {
        [Header("Terrain")]
        public TerrainHandmadeParameters terrainParameter;
        public CoinsHandmadeParameters   predefinedCoins;

        public SceneCycleTmp cycleScene;
    
        [Header("Enemies")]
        [SerializeField]
        private List<ConfiguredEnemy> _enemiesParameters;

        [Header("Fish")]
        [SerializeField]
        private FishConfiguration _fishParameters;


        public List<ConfiguredEnemy> EnemiesParameters
        {
            get {
                return _enemiesParameters;
            }
        }
        public FishConfiguration FishParameters
        {
            get
            {
                return _fishParameters;
            }
        }
    }
}
