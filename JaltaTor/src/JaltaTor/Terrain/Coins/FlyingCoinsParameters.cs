/*
 * ScriptableObject holding the tuning that FlyingCoinsGenerator reads at awake: the coin prefab,
 * spacing and clearances in world units along the arc, the roll for middle-part group count, and
 * shape sizes. The generator converts each distance to flight time by multiplying it by its
 * seconds-per-unit value.
 */
using UnityEngine;

namespace JaltaTor.Terrain.Coins
{
    [CreateAssetMenu(menuName = "Data/Terrain/Coins/FlyingParameters", fileName = "FlyingCoinsParameters")]
    public class FlyingCoinsParameters : ScriptableObject
    {
        [Header("Prefab")]
        [SerializeField]
        private GameObject _prefab = null;
        
        [Header("Placement")]
        [SerializeField]
        private float _spacing = 0.4f;
        [SerializeField]
        private float _minDistanceFromPlayer = 1.5f;
        [SerializeField]
        private float _minDistanceFromEnemy = 1.5f;
        [SerializeField]
        private bool _allowAimAndMiddleOnSameTrajectory = false;
        /// <summary>
        /// Rolled through RandomValue for each middle part. A result of zero or less places no
        /// middle groups, and more groups than fit are capped.
        /// </summary>
        [SerializeField]
        private RangeInt _middlePartGroupsOnSameTrajectory = new RangeInt(1, 1);
        
        [Header("Pattern Parameters")]
        [SerializeField]
        private int _coinsNumber = 6;
        [SerializeField]
        private int _arrowUglyTailSize = 2;
        [SerializeField]
        private int _arrowUglyTipSize = 3;
        [SerializeField]
        private int _arrowBeautifulTailSize = 2;
        [SerializeField]
        private int _arrowBeautifulTipSize = 3;

        public GameObject Prefab => _prefab;
        public float Spacing => _spacing;
        public float MinDistanceFromPlayer => _minDistanceFromPlayer;
        public float MinDistanceFromEnemy => _minDistanceFromEnemy;
        public bool AllowAimAndMiddleOnSameTrajectory => _allowAimAndMiddleOnSameTrajectory;
        public RangeInt MiddlePartGroupsOnSameTrajectory => _middlePartGroupsOnSameTrajectory;
        public int CoinsNumber => _coinsNumber;
        public int ArrowUglyTailSize => _arrowUglyTailSize;
        public int ArrowUglyTipSize => _arrowUglyTipSize;
        public int ArrowBeautifulTailSize => _arrowBeautifulTailSize;
        public int ArrowBeautifulTipSize => _arrowBeautifulTipSize;
    }
}
