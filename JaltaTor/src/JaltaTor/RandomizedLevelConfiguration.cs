/*
 * Holds the inspector-edited data for a randomized level as a ScriptableObject asset: candidate
 * terrain parameters, scene cycles tied to battle counts, stack and enemy choices with frequency
 * ranges, fish settings and completion rules. Most values sit in private serialized fields and are
 * read through get-only properties.
 */
using System.Collections.Generic;
using JaltaTor.Fights;
using JaltaTor.Physics;
using UnityEngine;

namespace JaltaTor
{
    #region SceneCycle 
    /// <summary>
    /// Pairs a battle count with a set of candidate scene cycles; being serializable lets lists of
    /// it be edited inline in the inspector.
    /// </summary>
    [System.Serializable]
    public class SceneCycleParameter
    {
        public int numberOfBattle;
        public SceneCycleParameters sceneCycleP;
    }
    #endregion

    [CreateAssetMenu(fileName = "Data", menuName = "Data/Level/RandomizedLevels", order = 1)]
    public class RandomizedLevelConfiguration : LevelConfiguration
    {
        [Header("Terrain")]
        public List<Terrain.Ground.TerrainParameters> possibleTerrainParameters;

        public List<SceneCycleParameter> SceneTimeCycle;

        public List<StackParameters> possibleStacks;

        [SerializeField]
        private RangeInt _stackFrequency = new RangeInt(1, 4);

        public RangeInt StackFrequency
        {
            get
            {
                return _stackFrequency;
            }
        }

        [Header("Enemies")]
        [SerializeField]
        private DataEnnemiesConfiguration _enemiesParameters = null;

        [SerializeField]
        private RangeInt _enemyFrequency = new RangeInt(1, 4);

        public DataEnnemiesConfiguration EnemiesParameters
        {
            get
            {
                return _enemiesParameters;
            }
        }

        public RangeInt EnemyFrequency
        {
            get
            {
                return _enemyFrequency;
            }
        }

        [Header("Fish")]
        [SerializeField]
        private List<FishConfiguration> _fishParameters;

        public List<FishConfiguration> FishParameters
        {
            get
            {
                return _fishParameters;
            }
        }

        [Header("LevelCompletion")]
        public LevelCompletionEvent levelCompletion;

        /// <summary>
        /// The inspector shows this as a slider clamped to 0..1.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        private float _threshold;

        public float Threshold
        {
            get
            {
                return _threshold;
            }
        }

        /// <summary>
        /// MinAttribute keeps the inspector value at 1 or above, matching the default of 1.
        /// </summary>
        [MinAttribute(1)]
        [SerializeField]
        private int _numberOfBattle = 1;

        public int NumberOfBattle
        {
            get
            {
                return _numberOfBattle;
            }
        }
    }
}
