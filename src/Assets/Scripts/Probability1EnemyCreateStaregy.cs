/*
 * Chooses which enemy type to spawn by a weighted random draw, with each type weighted by the
 * inverse of its efficiency. After each pick, that type's weight is lowered and the difference is
 * shared among the others. The constructor sets the type count, fills the enemy pool for those
 * types and builds the cumulative ranges from the pooled units. The ranges therefore depend on the
 * pool being filled first. CreateIfNeed spawns on its first call only and does nothing when the
 * game scope's test flag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.GameObjects;
using UnityEngine;

namespace Assets.Scripts
{
    public class Probability1EnemyCreateStaregy : IEnemyCreateStaregy
    {
        private GameScope _gameScope;
        private UnitCreator _unitCreator;
        private float _enemyCreateTime;
        private List<GameObject> _enemies;
        private Vector3 _enemyStartPoint;
        private List<ITarget> _enemyUnits;
        private readonly Action BossCallAction;
        private readonly int _gameLevel;
        private float _levelDurationTime;
        /// <summary>
        /// Each entry holds the cumulative upper bound, which is the sum of the probabilities from
        /// index 0 through this entry, together with that type's index and current probability.
        /// </summary>
        private List<Pair<float, UnitProbInfo>> _unitsByProbabilityRanges;
        private Dictionary<int, float> _unitsEfficiencies;
        private double _levelCount = 64;
        private float _pointBySec = 2.4f; // Возможные очки генерации энемики
        private int _maxUnitWaitTime = 65;
        private int _unitCountInLevel;
        private float _probabilitySum;
        private int _nextUnitId;
        private float _points;
        private double _previousPointKoef;
        private int _wavesNum;
        private double _usedPointKoef;
        private object _createLock = new object();

        private float _previousInitCreateTime;
        private int _firstWaveUnitLimit;
        private float _firstWaveProbabilitySum;
        private bool _isCreated;

        public Probability1EnemyCreateStaregy(List<GameObject> enemies, Vector3 enemyStartPoint, GameScope gameScope, List<ITarget> enemyUnits, Action bossCallAction, int gameLevel)
        {
            _enemies = enemies;
            _enemyStartPoint = enemyStartPoint;
            _gameScope = gameScope;
            _enemyUnits = enemyUnits;
            BossCallAction = bossCallAction;
            _gameLevel = gameLevel;

            _unitCreator = new UnitCreator();
            _enemyCreateTime = 0;
            double unitLevelStep = _levelCount / _enemies.Count;
            // InitUnitCountInLevel sets the count to 1 whatever the step, so only the first enemy
            // prefab gets a pool and a range.
            InitUnitCountInLevel(unitLevelStep, _gameLevel);
            // GetRange throws if the enemy list is shorter than the unit count, including when the
            // list is empty.
            _gameScope.ObjectPooler.InitEnemiesObjectPool(_enemies.GetRange(0, _unitCountInLevel), _pointBySec, true);
            InitProbabilityRanges();
        }

        /// <summary>
        /// Returns the largest efficiency among the pooled types. When logging is on, it writes one
        /// tab-separated row per type: efficiency, efficiency per level point, and that value
        /// divided by 1.3.
        /// </summary>
        private float GetMaxUnitPrice(bool logOn, StreamWriter sw, float levelPointsInSec)
        {
            float maxUnitPrice = _gameScope.ObjectPooler.PeekEnemy(0).GetUnitEfficiency();

            if (logOn)
            {
                var enemyEfficiency = maxUnitPrice / levelPointsInSec;
                sw.WriteLine("\t \t \t" + 0 + "\t \t" + (maxUnitPrice).ToString("#.##") + "\t" + enemyEfficiency.ToString("#.##") + "\t" + (enemyEfficiency / 1.3).ToString("#.##"));
            }

            for (int i = 1; i < _unitCountInLevel; i++)
            {
                float unitEfficiency =  _gameScope.ObjectPooler.PeekEnemy(i).GetUnitEfficiency();

                if (logOn)
                {
                    var enemyEfficiency = unitEfficiency / levelPointsInSec;
                    sw.WriteLine("\t \t \t" + i + "\t \t" + (unitEfficiency).ToString("#.##") + "\t" + enemyEfficiency.ToString("#.##") + "\t" + (enemyEfficiency / 1.3).ToString("#.##"));
                }
                if (maxUnitPrice < unitEfficiency)
                {
                    maxUnitPrice = unitEfficiency;
                }
            }

            return maxUnitPrice;
        }

        private void InitUnitCountInLevel(double unitLevelStep, int gameLevel)
        {
            _unitCountInLevel = 1;
        }

        private void InitProbabilityRanges()
        {
            _unitsByProbabilityRanges = new List<Pair<float, UnitProbInfo>>();
            _unitsEfficiencies = new Dictionary<int, float>();
            _probabilitySum = 0;
            _firstWaveUnitLimit = _unitCountInLevel;
            if (_firstWaveUnitLimit == 0)
            {
                _firstWaveUnitLimit = 1;
            }
            for (int unitIndex = 0; unitIndex < _unitCountInLevel; unitIndex++)
            {
                
                var tmpUnit = _gameScope.ObjectPooler.PeekEnemy(unitIndex);
                var unitScript = tmpUnit.GetComponent<Unit>();
                float unitEfficiency = unitScript.GetUnitEfficiency();
                float devisionFoef = GetDevisionFoef(unitIndex);
                // The weight is the inverse of efficiency, because the division factor is always
                // 1. With efficiencies 2 and 4 the weights are 0.5 and 0.25, the bounds are 0.5
                // and 0.75, and a draw of 0.6 picks index 1.
                float unitProbability = 1 / unitEfficiency / devisionFoef;
                _probabilitySum += unitProbability;

                if (unitIndex < _firstWaveUnitLimit)
                {
                    _firstWaveProbabilitySum += unitProbability;
                }

                _unitsByProbabilityRanges.Add(new Pair<float, UnitProbInfo>(_probabilitySum, new UnitProbInfo() {UnitId = unitIndex, Probability = unitProbability}));
                _unitsEfficiencies.Add(unitIndex, unitEfficiency);
            }
            // The level index is 0-based, as GameScope.Level; this overwrites the pool-fill rate
            // used in the constructor.
            _pointBySec = _gameScope.GetLevels()[_gameLevel].GetComponent<Level>().LevelPointsInSec / 23;
            _nextUnitId = GetUnitIdForCreating();
            // The points start at the first stored efficiency.
            _points = _unitsEfficiencies.First().Value;
            
        }

        private float GetDevisionFoef(int unitIndex)
        {
            return 1;
        }

        public void CreateIfNeed(float deltaTime)
        {
            if (_gameScope.IsTestCreateOnlyByButton)
            {
                return;
            }
            if (!_isCreated)
            {
                lock (_createLock)
                {
                    // Only the flag assignment is inside the lock. The check above it is not.
                    _isCreated = true;
                }
                // Spawns one unit of index 0 for each prefab in the list, redrawing the next type
                // after each.
                foreach (var enemy in _enemies)
                {
                    var unit = _gameScope.ObjectPooler.DequeueEnemyUnit(0, _enemies[0]);
                    _enemyUnits.Add(unit.GetComponent<ITarget>());
                    _nextUnitId = GetUnitIdForCreating();
                }
            }
        }

        private void CreateEnemy()
        {
            // The drawn type index is used both as the pool key and as the prefab position.
            var unit = _gameScope.ObjectPooler.DequeueEnemyUnit(_nextUnitId, _enemies[_nextUnitId]);
            _enemyUnits.Add(unit.GetComponent<ITarget>());

            _nextUnitId = GetUnitIdForCreating();
        }

        public void CreateTextUnit()
        {
            var unit = _gameScope.ObjectPooler.DequeueEnemyUnit(0, _enemies[0]);
            _enemyUnits.Add(unit.GetComponent<ITarget>());

            _nextUnitId = GetUnitIdForCreating();
        }

        private int GetUnitIdForCreating()
        {
            var unitId = -1;
            // Draws a float between 0 and the current total weight.
            var createUnitRange = UnityEngine.Random.Range(0f, GetProbabilityLimitByWave(_wavesNum));
            float probSum = 0;
            var enemiesCount = _unitsByProbabilityRanges.Count;
            float probDelta = 0;
            for (int i = 0; i < enemiesCount; i++)
            {
                var unitByProbabilityRange = _unitsByProbabilityRanges[i];
                if (createUnitRange <= unitByProbabilityRange.First && unitId == -1)
                {
                    unitId = unitByProbabilityRange.Second.UnitId;
                    // The picked type loses 30% of its weight, and CorrectProbabilities shares
                    // that amount among the others.
                    probDelta = unitByProbabilityRange.Second.Probability * 0.3f;
                    unitByProbabilityRange.Second.Probability -= probDelta;
                    break;
                }
            }
            if (unitId != enemiesCount - 1)
            {
                CorrectProbabilities(probDelta, enemiesCount, unitId, probSum);
            }

            if (unitId == -1)
            {
                throw new Exception($"Не достигнут уровень для создания! range: {createUnitRange}");
            }

            return unitId;
        }

        private void CorrectProbabilities(float probDelta, int unitsCount, int newUnitId, float probSum)
        {
            // The removed amount is split evenly over every type except the picked one and the
            // last. With three or more types this keeps the total unchanged. Example with four
            // types, picking index 0 at weight 0.5: 0.15 is removed, and indices 1 and 2 each gain
            // 0.075.
            probDelta /= unitsCount - 2;
            for (var j = 0; j < unitsCount; j++)
            {
                var pair = _unitsByProbabilityRanges[j];
                
                if (j != newUnitId && j != unitsCount - 1)
                {
                    pair.Second.Probability += probDelta;
                }
                // The caller passes 0 as the starting sum, so the bounds are rebuilt from the
                // first entry.
                probSum += pair.Second.Probability;
                pair.First = probSum;
            }
            _probabilitySum = probSum;
        }

        private float GetProbabilityLimitByWave(int wavesNum)
        {
            // The wave number has no effect, and the current total weight is always returned.
            return _probabilitySum;
        }

        /// <summary>
        /// A mutable pair. CorrectProbabilities rewrites First in place to update the bounds.
        /// </summary>
        public class Pair<T, U>
        {
            public Pair() { }

            public Pair(T first, U second)
            {
                First = first;
                Second = second;
            }

            public T First { get; set; }
            public U Second { get; set; }
        };
    }
}
