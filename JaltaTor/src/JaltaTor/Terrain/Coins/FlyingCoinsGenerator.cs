/*
 * Places collectible coins along the ballistic arc the player's weapon would follow. PlaceCoins
 * first derives launch speed, gravity and time per world unit from the weapon. It then either
 * places shapes procedurally (an aim-helper group near the player plus middle-part groups on the
 * way to a random alive enemy) or draws each hand-authored CoinsPattern. Every position is a
 * flight time: a shape gets a start time, its columns are Spacing apart converted to time, and
 * each point is sampled through TrajectoryComputer. Spawned coins and registered tokens are kept
 * in lists that Update, ClearCoins and the Remove methods maintain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor.Terrain.Coins
{
    public class FlyingCoinsGenerator : Singleton<FlyingCoinsGenerator>
    {
        /// <summary>
        /// Coins destroyed without passing through RemoveCoin compare equal to null as Unity
        /// objects, which is why Update and ClearCoins skip null entries.
        /// </summary>
        private List<FlyingCoin> _coins = new List<FlyingCoin>();
        /// <summary>
        /// Filled only through RegisterToken; its entries are destroyed together with the coins in
        /// ClearCoins.
        /// </summary>
        public List<FlyingToken> _token = new List<FlyingToken>();
        private FlyingCoinsParameters _parameters;
        private float _weaponPower;
        private float _projectileSpeedMultiplier;
        private float _weaponFinalPower;
        private float _projectileGravity;
        /// <summary>
        /// Seconds of flight per world unit, 1 / _weaponFinalPower; multiplying a distance by it
        /// turns it into a trajectory time. Example: final power 10 gives 0.1, so a Spacing of 0.4
        /// puts 0.04 s of flight between columns.
        /// </summary>
        private float _timeTravelledInUnit;
        /// <summary>
        /// Only one trajectory type exists. As a result, the procedural loop over types runs once,
        /// and the search for a different middle-part type stops immediately.
        /// </summary>
        private enum FlyingTrajectory
        {
            FullPowerLowAngle,
        };

        public FlyingCoinsGenerator() : base(false)
        {
        }

        private void Update()
        {
            for (int i = 0; i < _coins.Count; i++)
            {
                if (_coins[i] != null)
                {
                    _coins[i].RotateCoin();
                }
            }
        }
        protected override void SingletonAwake()
        {
            // Every placement method reads _parameters, so no placement may run before this awake
            // has fetched them.
            _parameters = Singleton<DataManager>.Instance.MemoryData.GetFlyingCoinsParameters();
        }

        public void RegisterToken(FlyingToken coin)
        {
            _token.Add(coin);
        }
        private void InstantiateCoin(Vector3 position)
        {
            // Each coin is pushed one unit along +z and parented under the generator. The tracked
            // entry is the instance's FlyingCoin component.
            _coins.Add(Instantiate(_parameters.Prefab, position + Vector3.forward, Quaternion.identity, transform).GetComponent<FlyingCoin>());
        }
        public void ClearCoins()
        {
            for (int i = 0; i < _coins.Count; i++)
            {
                if (_coins[i] != null)
                {
                    Destroy(_coins[i].gameObject);
                }
            }
            for (int i = 0; i < _token.Count; i++)
            {
                if (_token[i] != null)
                {
                    Destroy(_token[i].gameObject);
                }
            }
            // The lists are emptied only after both loops, so indices stay valid while the objects
            // are being destroyed.
            _coins.Clear();
            _token.Clear();
        }
        public void RemoveCoin(FlyingCoin coin)
        {
            if (_coins.Contains(coin))
            {
                _coins.Remove(coin);
            }
        }
        public void RemoveToken(FlyingToken token)
        {
            if (_token.Contains(token))
            {
                _token.Remove(token);
            }
        }
        public void PlaceCoins(CoinsHandmadeParameters coinsParameters = null)
        {
            PlayerManager playerManager = Singleton<PlayerManager>.Instance;
            // Weapon values are refreshed on every call before anything is placed, because every
            // time, width and position below derives from them.
            GetProjectileParameters(playerManager.GetOwner().CharacterData.DataWeapon);
            if (coinsParameters == null)
            {
                // Generate automatic coins
                PlaceProceduralCoins();
                return;
            }

            // Hand-made patterns are placed in list order, and each one computes its own arc
            // independently of the others.
            foreach (CoinsPattern coinsPattern in coinsParameters.CoinsPatterns)
            {
                PlaceCoinsPattern(coinsPattern);
            }
        }
        private void PlaceProceduralCoins()
        {
            int flyingTrajectoryTypesCount = Enum.GetNames(typeof(FlyingTrajectory)).Length;
            // Without the flag, the aim helper and middle part use different trajectory types
            // when more than one type exists.
            if (!_parameters.AllowAimAndMiddleOnSameTrajectory)
            {
                FlyingTrajectory aimHelperType = (FlyingTrajectory) UnityEngine.Random.Range(0, flyingTrajectoryTypesCount);
                FlyingTrajectory middlePartType = aimHelperType;
                // Re-rolls until the middle part differs from the aim helper. The count check
                // prevents an endless loop when only one type exists, which is the current case;
                // both parts then use type 0.
                while (middlePartType == aimHelperType && flyingTrajectoryTypesCount > 1)
                {
                    middlePartType = (FlyingTrajectory) UnityEngine.Random.Range(0, flyingTrajectoryTypesCount);
                }

                PlaceAimHelperCoins(aimHelperType);
                PlaceMiddlePartCoins(middlePartType);
                return;
            }

            // With the flag set, every trajectory type gets both an aim helper and a middle part,
            // so the single current type places exactly one of each.
            for (int i = 0; i < flyingTrajectoryTypesCount; i++)
            {
                PlaceAimHelperCoins((FlyingTrajectory) i);
                PlaceMiddlePartCoins((FlyingTrajectory) i);
            }
        }
        private void PlaceCoinsPattern(CoinsPattern coinsPattern)
        {
            Vector3 trajectoryStart = Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.position;
            List<Enemy> allEnemies = Singleton<EnemyManager>.Instance.GetAll();
            
            Check.IsTrue(coinsPattern.EnemyTargetIndex < allEnemies.Count, "CoinsPattern: An enemy target index is out of range!");
            // The target is the chosen enemy's head collider raised by TargetOffsetY. An index at
            // or beyond the enemy count fails the check above.
            Vector3 trajectoryTarget = allEnemies[coinsPattern.EnemyTargetIndex].HeadCollider.position + Vector3.up * coinsPattern.TargetOffsetY;

            // Hand-made patterns always use FullPowerLowAngle, whatever procedural placement would
            // pick.
            Vector2 trajectoryStartDirection = CalculateTrajectoryStartDirection(trajectoryStart, trajectoryTarget, FlyingTrajectory.FullPowerLowAngle);
            
            float patternStartTime;

            // Pattern variables
            bool complexPattern = coinsPattern.UseComplexPattern;
            int patternIndex = coinsPattern.UseComplexPattern ? (int) coinsPattern.ComplexPattern : (int) coinsPattern.SimplePattern;
            int coinsNumber = coinsPattern.CoinsNumber;
            
            if (!coinsPattern.StartFromTarget)
            {
                // Example: Distance 2 with 0.1 s per unit starts the shape 0.2 s after launch.
                patternStartTime = coinsPattern.Distance * _timeTravelledInUnit;
            }
            else
            {
                if (!TryToGetTimeToTouchTarget(trajectoryStart, trajectoryTarget, trajectoryStartDirection, out var timeEnterBounds, out var timeToTouchTarget))
                {
                    // If the arc never comes within reach of the target, or ends outside the
                    // camera bounds, this pattern is skipped after the logged error.
                    return;
                }

                // Example: target reached at 1.5 s, Distance 2, 0.1 s per unit, six-coin straight
                // line with Spacing 0.4 (width 0.1 × 0.4 × 5 = 0.2). The start is 1.5 − 0.2 − 0.2
                // = 1.1, so the last coin sits at 1.3 s, two units before the target.
                patternStartTime = timeToTouchTarget - coinsPattern.Distance * _timeTravelledInUnit - GetPatternWidth(complexPattern, patternIndex, coinsNumber);
            }

            DrawPattern(trajectoryStart, trajectoryStartDirection, patternStartTime, complexPattern, patternIndex, coinsNumber);
        }
        private void PlaceAimHelperCoins(FlyingTrajectory flyingTrajectory)
        {
            Vector3 trajectoryStart = Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.position;
            // Always aims at the first enemy of GetAll, so indexing an empty list throws.
            Vector3 trajectoryTarget = Singleton<EnemyManager>.Instance.GetAll()[0].HeadCollider.position;

            DebugExt.DrawMarker(trajectoryStart, 1f, Color.green, 2f);
            DebugExt.DrawMarker(trajectoryTarget, 1f, Color.yellow, 2f);

            Vector2 trajectoryStartDirection = CalculateTrajectoryStartDirection(trajectoryStart, trajectoryTarget, flyingTrajectory);

            GetRandomPattern(false, out var complexPattern, out var patternIndex);
            // The aim helper uses only simple shapes and begins MinDistanceFromPlayer units into
            // the flight. For example, 1.5 × 0.1 gives 0.15 s.
            DrawPattern(trajectoryStart, trajectoryStartDirection, _timeTravelledInUnit * _parameters.MinDistanceFromPlayer, complexPattern, patternIndex, _parameters.CoinsNumber);
        }
        private void PlaceMiddlePartCoins(FlyingTrajectory flyingTrajectory)
        {
            Vector3 trajectoryStart = Singleton<PlayerManager>.Instance.GetOwner().HeadCollider.position;
            List<Enemy> allAliveEnemies = Singleton<EnemyManager>.Instance.GetAllAlive();
            // Random.Range with int bounds excludes the upper bound, so every alive enemy can be
            // chosen; an empty list throws here.
            Vector3 trajectoryTarget = allAliveEnemies[UnityEngine.Random.Range(0, allAliveEnemies.Count)].HeadCollider.position;

            DebugExt.DrawMarker(trajectoryStart, 1f, Color.green, 2f);
            DebugExt.DrawMarker(trajectoryTarget, 1f, Color.yellow, 2f);

            Vector2 trajectoryStartDirection = CalculateTrajectoryStartDirection(trajectoryStart, trajectoryTarget, flyingTrajectory);
            if (!TryToGetTimeToTouchTarget(trajectoryStart, trajectoryTarget, trajectoryStartDirection, out var timeEnterBounds, out var timeToTouchTarget))
            {
                return;
            }

            // Middle-part coins never start before a quarter of the time to the target, even when
            // the arc is inside the camera from launch.
            if (timeEnterBounds < timeToTouchTarget * 0.25f)
            {
                timeEnterBounds = timeToTouchTarget * 0.25f;
            }
            
            // A roll of zero or less places no middle-part coins.
            int groups = _parameters.MiddlePartGroupsOnSameTrajectory.RandomValue;
            if (groups <= 0)
            {
                return;
            }

            if (groups == 1)
            {
                // Single group of coins
                GetRandomPattern(true, out var complexPattern, out var patternIndex);
                // The latest start keeps the whole shape MinDistanceFromEnemy units short of the
                // target. Example: target 1.5 s, width 0.2, clearance 0.15 s gives 1.15. With
                // entry at 0.4, the start is random in [0.4, 1.15].
                float maxStartTime = timeToTouchTarget - GetPatternWidth(complexPattern, patternIndex, _parameters.CoinsNumber) - _timeTravelledInUnit * _parameters.MinDistanceFromEnemy;
                if (maxStartTime < timeEnterBounds)
                {
                    // When the window is too short, both bounds become timeEnterBounds, so the
                    // shape starts there and may reach closer to the enemy than the clearance.
                    maxStartTime = timeEnterBounds;
                }
                DrawPattern(trajectoryStart, trajectoryStartDirection, UnityEngine.Random.Range(timeEnterBounds, maxStartTime), complexPattern, patternIndex, _parameters.CoinsNumber);
                return;
            }

            // Multiple groups of coins
            float maxPatternWidth = GetMaxWidth(_parameters.CoinsNumber);
            float middlePartPhaseEnd = timeToTouchTarget - _timeTravelledInUnit * _parameters.MinDistanceFromEnemy;
            if (middlePartPhaseEnd < timeEnterBounds)
            {
                middlePartPhaseEnd = timeEnterBounds;
            }
            float middlePartPhaseSize = middlePartPhaseEnd - timeEnterBounds;
            // Example: a 0.75 s window with a 0.2 s widest shape allows floor(3.75) = 3 groups.
            int maximumCoinGroups = Mathf.FloorToInt(middlePartPhaseSize / maxPatternWidth);
            if (groups > maximumCoinGroups)
            {
                groups = maximumCoinGroups;
                if (groups <= 0)
                {
                    // At least one group is kept even when no shape fits the window.
                    groups = 1;
                }
            }
            float groupSize = middlePartPhaseSize / groups;
            for (int i = 0; i < groups; i++)
            {
                GetRandomPattern(true, out var complexPattern, out var patternIndex);
                float min = timeEnterBounds + i * groupSize;
                // Each group gets an equal slot and starts at a random time within it, leaving
                // room for its own width. Example: entry 0.4, slot 0.25, shape 0.2 gives group 1 a
                // start in [0.65, 0.70].
                float max = min + groupSize - GetPatternWidth(complexPattern, patternIndex, _parameters.CoinsNumber);
                DrawPattern(trajectoryStart, trajectoryStartDirection, UnityEngine.Random.Range(min, max), complexPattern, patternIndex, _parameters.CoinsNumber);
            }
        }
        private bool TryToGetTimeToTouchTarget(Vector3 trajectoryStart, Vector3 trajectoryTarget, Vector2 trajectoryStartDirection, out float timeEnterBounds, out float timeToTouchTarget)
        {
            // The target counts as reached once a sample lies within one unit of it.
            float targetRadius = 1f;
            DebugExt.DrawCircle2D(trajectoryTarget, targetRadius, Color.yellow, 2f);

            // Each step advances about one target radius at launch speed, so the march is unlikely
            // to skip over the target circle.
            float deltaTime = targetRadius / _weaponFinalPower;
            Bounds cameraBounds = Singleton<CameraManager>.Instance.ProjectileCamBound;
            timeEnterBounds = float.NaN;
            timeToTouchTarget = 0;

            Vector2 currentPoint = trajectoryStart;
            int iteration = 0;
            int maximumIterations = 200;
            // Marches along the arc until it comes within reach of the target, with at most 200
            // steps. Example: final power 10 gives 0.1 s steps, a 20 s search horizon.
            while (Vector2.Distance(currentPoint, trajectoryTarget) > targetRadius && iteration < maximumIterations)
            {
                timeToTouchTarget += deltaTime;
                currentPoint = GetPositionOnTrajectory(trajectoryStart, trajectoryStartDirection, timeToTouchTarget);

                if (!cameraBounds.Contains(currentPoint))
                {
                    timeEnterBounds = float.NaN;    // We exited the bounds but later we can re-enter
                }
                else if (float.IsNaN(timeEnterBounds))
                {
                    // Set only on the first inside sample after being outside, so the result is
                    // the start of the final in-bounds stretch before the target.
                    timeEnterBounds = timeToTouchTarget;
                }
                
                iteration++;
            }

            // Fails when the step limit is reached or the last sample lies outside the camera
            // bounds, which leaves timeEnterBounds as NaN.
            if (iteration == maximumIterations || float.IsNaN(timeEnterBounds))
            {
                JALNERIA.LogError("Cannot find the time to touch the target! PlaceMiddlePartCoins aborted.");
                return false;
            }
            return true;
        }
        private void GetRandomPattern(bool allowComplexPattern, out bool complexPattern, out int patternIndex)
        {
            int simpleTypesCount = Enum.GetNames(typeof(SimplePattern)).Length;
            int complexTypesCount = Enum.GetNames(typeof(ComplexPattern)).Length;
            if (allowComplexPattern)
            {
                // Draws uniformly over simple and complex kinds combined. Example: with three
                // simple and four complex kinds, a roll of 5 selects complex index 2.
                int type = UnityEngine.Random.Range(0, simpleTypesCount + complexTypesCount);
                if (type < simpleTypesCount)
                {
                    complexPattern = false;
                    patternIndex = type;
                }
                else
                {
                    complexPattern = true;
                    patternIndex = type - simpleTypesCount;
                }
            }
            else
            {
                complexPattern = false;
                patternIndex = UnityEngine.Random.Range(0, simpleTypesCount);
            }
        }
        /// <summary>
        /// Width is the flight time from a shape's first column to its last. Callers subtract it
        /// from a window so the whole shape fits, and complex shapes ignore coinsNumber.
        /// </summary>
        private float GetPatternWidth(bool complexPattern, int patternIndex, int coinsNumber)
        {
            if (!complexPattern)
            {
                SimplePattern simplePattern = (SimplePattern) patternIndex;
                switch (simplePattern)
                {
                    case SimplePattern.StraightLine:
                        return GetStraightLineWidth(coinsNumber);
                    case SimplePattern.ZigZag:
                        return GetZigZagWidth(coinsNumber);
                    case SimplePattern.DoubleLine:
                        return GetDoubleLineWidth(coinsNumber);
                    default:
                        Check.Crash($"Undefined behaviour for {simplePattern}");
                        throw new ArgumentOutOfRangeException();
                }
            }
            
            ComplexPattern pattern = (ComplexPattern) patternIndex;
            switch (pattern)
            {
                case ComplexPattern.ArrowBeautiful:
                    return GetArrowBeautifulWidth;
                case ComplexPattern.ArrowUgly:
                    return GetArrowUglyWidth;
                case ComplexPattern.Pyramid4:
                    return GetPyramid4Width;
                case ComplexPattern.Cube3:
                    return GetCube3Width;
                default:
                    Check.Crash($"Undefined behaviour for {pattern}");
                    throw new ArgumentOutOfRangeException();
            }
        }
        private void DrawPattern(Vector2 startPosition, Vector2 startDirection, float startTime, bool complexPattern, int patternIndex, int coinsNumber)
        {
            if (!complexPattern)
            {
                SimplePattern simplePattern = (SimplePattern) patternIndex;
                switch (simplePattern)
                {
                    case SimplePattern.StraightLine:
                        DrawPatternLine(startPosition, startDirection, startTime, coinsNumber, false);
                        break;
                    case SimplePattern.ZigZag:
                        DrawPatternLine(startPosition, startDirection, startTime, coinsNumber, true);
                        break;
                    case SimplePattern.DoubleLine:
                        DrawPatternDoubleLine(startPosition, startDirection, startTime, coinsNumber);
                        break;
                    default:
                        Check.Crash($"Undefined behaviour for {simplePattern}");
                        throw new ArgumentOutOfRangeException();
                }
                
                return;
            }
            
            ComplexPattern pattern = (ComplexPattern) patternIndex;
            switch (pattern)
            {
                case ComplexPattern.ArrowBeautiful:
                    DrawPatternArrowBeautiful(startPosition, startDirection, startTime);
                    break;
                case ComplexPattern.ArrowUgly:
                    DrawPatternArrowUgly(startPosition, startDirection, startTime);
                    break;
                case ComplexPattern.Pyramid4:
                    // Pyramid and cube sizes are fixed here and must match the 4 and 3 used in
                    // GetPyramid4Width and GetCube3Width.
                    DrawPatternPyramid(startPosition, startDirection, startTime, 4);
                    break;
                case ComplexPattern.Cube3:
                    DrawPatternCube(startPosition, startDirection, startTime, 3);
                    break;
                default:
                    Check.Crash($"Undefined behaviour for {pattern}");
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Returns the largest width any shape could have for this coin count; middle-part group
        /// slots are sized with it.
        /// </summary>
        private float GetMaxWidth(int coinsNumber)
        {
            return Mathf.Max(GetStraightLineWidth(coinsNumber), GetZigZagWidth(coinsNumber), GetDoubleLineWidth(coinsNumber), GetArrowBeautifulWidth, GetArrowUglyWidth, GetPyramid4Width, GetCube3Width);
        }
        private float GetStraightLineWidth(int coinsNumber)
        {
            return _timeTravelledInUnit * _parameters.Spacing * (coinsNumber - 1);
        }
        private float GetZigZagWidth(int coinsNumber)
        {
            return _timeTravelledInUnit * _parameters.Spacing * (coinsNumber - 1);
        }
        private float GetDoubleLineWidth(int coinsNumber)
        {
            // Two coins share each column, so five coins need ceil(2.5) − 1 = 2 gaps across three
            // columns.
            return _timeTravelledInUnit * _parameters.Spacing * (Mathf.Ceil(coinsNumber / 2f) - 1);
        }
        /// <summary>
        /// With the default tail 2 and tip 3, the shape spans 4 gaps across five columns; the same
        /// holds for the ugly arrow below.
        /// </summary>
        private float GetArrowBeautifulWidth => _timeTravelledInUnit * _parameters.Spacing * (_parameters.ArrowBeautifulTailSize + _parameters.ArrowBeautifulTipSize - 1);
        private float GetArrowUglyWidth => _timeTravelledInUnit * _parameters.Spacing * (_parameters.ArrowUglyTailSize + _parameters.ArrowUglyTipSize - 1);
        private float GetPyramid4Width => _timeTravelledInUnit * _parameters.Spacing * (4 - 1);
        private float GetCube3Width => _timeTravelledInUnit * _parameters.Spacing * (3 - 1);
        
        private void DrawPatternLine(Vector2 startPosition, Vector2 startDirection, float startTime, int coinsNumber, bool zigzag)
        {
            for (int column = 0; column < coinsNumber; column++)
            {
                Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, column);
                if (zigzag)
                {
                    Vector2 coinDirection = GetCoinDirectionOnTrajectory(startDirection, startTime, column);
                    // Alternates half a Spacing to either side of the arc's local normal. With
                    // Spacing 0.4, even columns sit 0.2 to one side and odd columns 0.2 to the
                    // other.
                    position += Vector2.Perpendicular(coinDirection).normalized * ((column % 2 == 0 ? 1f : -1f) * _parameters.Spacing / 2f);
                }
                InstantiateCoin(position);
            }
        }
        private void DrawPatternDoubleLine(Vector2 startPosition, Vector2 startDirection, float startTime, int coinsNumber)
        {
            for (int coinIndex = 0; coinIndex < coinsNumber; coinIndex++)
            {
                // Coins are paired per column (coinIndex / 2) and pushed to opposite sides. With
                // five coins the columns are 0,0,1,1,2, and the fifth coin stays on the arc.
                Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, coinIndex / 2);
                if (coinsNumber % 2 != 1 || coinIndex != coinsNumber - 1)
                {
                    Vector2 coinDirection = GetCoinDirectionOnTrajectory(startDirection, startTime, coinIndex / 2);
                    position += Vector2.Perpendicular(coinDirection).normalized * ((coinIndex % 2 == 0 ? 1f : -1f) * _parameters.Spacing / 2f);
                }
                InstantiateCoin(position);
            }
        }
        private void DrawPatternCube(Vector2 startPosition, Vector2 startDirection, float startTime, int cubeSize)
        {
            for (int i = 0; i < cubeSize * cubeSize; ++i)
            {
                Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, i / cubeSize);
                Vector2 normalDirection = Vector2.Perpendicular(GetCoinDirectionOnTrajectory(startDirection, startTime, i / cubeSize)).normalized;
                // Column i / cubeSize and row i % cubeSize, with rows shifted back by half the
                // cube so they centre on the arc. For size 3, the rows sit at −Spacing, 0 and
                // +Spacing.
                position += (-normalDirection * (_parameters.Spacing * ((cubeSize - 1) / 2f))) + (normalDirection * (i % cubeSize) * _parameters.Spacing);
                InstantiateCoin(position);
            }
        }
        private void DrawPatternPyramid(Vector2 startPosition, Vector2 startDirection, float startTime, int pyramidSize)
        {
            for (int line = 0; line < pyramidSize; ++line)
            {
                for (int i = line + 1, coin = 0; coin < i; ++coin)
                {
                    Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, line);
                    Vector2 normalDirection = Vector2.Perpendicular(GetCoinDirectionOnTrajectory(startDirection, startTime, line)).normalized;
                    // Row n holds n + 1 coins centred on the arc, so a size-4 pyramid draws 1, 2,
                    // 3 and 4 coins, 10 in all, starting with a single coin.
                    position += (-normalDirection * (_parameters.Spacing * ((i - 1) / 2f))) + (normalDirection * (coin % i) * _parameters.Spacing);
                    InstantiateCoin(position);
                }
            }
        }
        private void DrawPatternArrowUgly(Vector2 startPosition, Vector2 startDirection, float startTime)
        {
            for (int i = 0; i < _parameters.ArrowUglyTailSize; ++i)
            {
                Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, i);
                InstantiateCoin(position);
            }
            
            for (int line = _parameters.ArrowUglyTipSize - 1; line >= 0; --line)
            {
                int tipCoinIndex = (line == 0) ? 1 : 3;
                for (int coin = 0; coin < tipCoinIndex; ++coin)
                {
                    int column = _parameters.ArrowUglyTailSize + _parameters.ArrowUglyTipSize - line - 1;
                    Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, column);
                    Vector2 normalDirection = Vector2.Perpendicular(GetCoinDirectionOnTrajectory(startDirection, startTime, column)).normalized;
                    // The spread is multiplied by line, so rows further back are wider. With tail
                    // 2 and tip 3, column 2 has coins at ±2 Spacing and centre, column 3 at ±1
                    // Spacing and centre, and column 4 has one coin on the arc.
                    position += ((-normalDirection * (_parameters.Spacing * ((tipCoinIndex - 1) / 2f))) + (normalDirection * (coin % tipCoinIndex) * _parameters.Spacing)) * line;
                    InstantiateCoin(position);
                }
            }
        }
        private void DrawPatternArrowBeautiful(Vector2 startPosition, Vector2 startDirection, float startTime)
        {
            for (int i = 0; i < _parameters.ArrowBeautifulTailSize; ++i)
            {
                Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, i);
                InstantiateCoin(position);
            }
            
            for (int line = 0; line < _parameters.ArrowBeautifulTipSize; ++line)
            {
                for (int i = _parameters.ArrowBeautifulTipSize - line, coin = 0; coin < i; ++coin)
                {
                    Vector2 position = GetCoinPositionOnTrajectory(startPosition, startDirection, startTime, line + _parameters.ArrowBeautifulTailSize);
                    Vector2 normalDirection = Vector2.Perpendicular(GetCoinDirectionOnTrajectory(startDirection, startTime, line + _parameters.ArrowBeautifulTailSize)).normalized;
                    // Tip rows shrink from ArrowBeautifulTipSize coins down to one, each centred
                    // on the arc. Example: tail 2 and tip 3 give columns 2, 3 and 4 with 3, 2 and
                    // 1 coins.
                    position += (-normalDirection * (_parameters.Spacing * ((i - 1) / 2f))) + (normalDirection * (coin % i) * _parameters.Spacing);
                    InstantiateCoin(position);
                }
            }
        }
        private Vector2 GetCoinPositionOnTrajectory(Vector2 startPosition, Vector2 startDirection, float startTime, int column)
        {
            // A column index becomes a time offset of column × Spacing × seconds per unit. For
            // example, 0.1 × 0.4 gives 0.04 s per column.
            return GetPositionOnTrajectory(startPosition, startDirection, startTime + column * _timeTravelledInUnit * _parameters.Spacing);
        }
        private Vector2 GetCoinDirectionOnTrajectory(Vector2 startDirection, float startTime, int column)
        {
            return GetDirectionOnTrajectory(startDirection, startTime + column * _timeTravelledInUnit * _parameters.Spacing);
        }
        private void GetProjectileParameters(ProjectileParameters weaponData)
        {
            _weaponPower = weaponData.ShotPower;
            _projectileSpeedMultiplier = weaponData.ProjectileSpeedMultiplier;
            _weaponFinalPower = _weaponPower * _projectileSpeedMultiplier;
            // Gravity is set so that, for a standard ballistic arc, a straight-up shot rises v² /
            // (2g) = ShotPower units whatever the multiplier. Example: power 10 and multiplier 1.5
            // give speed 15, gravity 11.25 and 1/15 s per unit.
            _projectileGravity = Mathf.Pow(_weaponFinalPower, 2) / (2 * _weaponPower);
            _timeTravelledInUnit = 1 / _weaponFinalPower;
        }
        private Vector2 CalculateTrajectoryStartDirection(Vector3 start, Vector3 target, FlyingTrajectory flyingTrajectory)
        {
            float angle = 0;
            // When the solver finds a solution, the first velocity's angle is used. Otherwise the
            // angle stays 0, and the arc leaves horizontally to the right.
            if (TrajectoryComputer.solve_ballistic_arc(start, _weaponFinalPower, target, _projectileGravity, out Vector3 finalVelocity1, out Vector3 finalVelocity2) > 0)
            {
                angle = Mathf.Atan2(finalVelocity1.y, finalVelocity1.x) * Mathf.Rad2Deg;
            }

            switch (flyingTrajectory)
            {
                case FlyingTrajectory.FullPowerLowAngle:
                    return Quaternion.Euler(0f, 0f, angle) * Vector2.right;
                default:
                    Check.Crash($"Undefined behaviour for {flyingTrajectory}");
                    throw new ArgumentOutOfRangeException();
            }
        }
        private Vector2 GetPositionOnTrajectory(Vector2 startPosition, Vector2 startDirection, float time)
        {
            return TrajectoryComputer.CalculatePosition(new TrajectoryComputer.TrajectoryParameters(1f, _projectileGravity, startDirection, _weaponFinalPower), time, startPosition);
        }
        private Vector2 GetDirectionOnTrajectory(Vector2 startDirection, float time)
        {
            return TrajectoryComputer.CalculateDirection(new TrajectoryComputer.TrajectoryParameters(1f, _projectileGravity, startDirection, _weaponFinalPower), time);
        }
    }
}
