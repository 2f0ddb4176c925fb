/*
 * Serializable settings for one hand-placed coin group: which enemy the arc aims at, how far along
 * it the group starts, and whether a simple or complex shape is drawn.
 * FlyingCoinsGenerator.PlaceCoinsPattern reads them through the read-only properties.
 */
namespace JaltaTor.Terrain.Coins
{
    [System.Serializable]
    public class CoinsPattern
    {
        [UnityEngine.SerializeField]
        private int _enemyTargetIndex;

        [UnityEngine.SerializeField]
        private float _targetOffsetY;

        [UnityEngine.SerializeField]
        private float _distance;

        /// <summary>
        /// When true, Distance is measured back from the moment the arc reaches the target and the
        /// shape's own width is also subtracted; when false, Distance is measured forward from the
        /// player.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool _startFromTarget;

        [UnityEngine.SerializeField]
        private bool _useComplexPattern;

        [UnityEngine.SerializeField]
        private SimplePattern _simplePattern;

        /// <summary>
        /// Only simple shapes read this count; complex shapes take their sizes from
        /// FlyingCoinsParameters.
        /// </summary>
        [UnityEngine.SerializeField]
        private int _coinsNumber = 6;

        [UnityEngine.SerializeField]
        private ComplexPattern _complexPattern;

        public int EnemyTargetIndex => _enemyTargetIndex;
        public float TargetOffsetY => _targetOffsetY;
        public float Distance => _distance;
        public bool StartFromTarget => _startFromTarget;
        public bool UseComplexPattern => _useComplexPattern;
        public SimplePattern SimplePattern => _simplePattern;
        public int CoinsNumber => _coinsNumber;
        public ComplexPattern ComplexPattern => _complexPattern;
    }
}
