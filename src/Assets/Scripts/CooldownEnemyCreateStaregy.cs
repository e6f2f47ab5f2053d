/*
 * Spawns enemy units during a level on a point budget. The constructor picks the level's unit
 * prefabs and fills the object pool. Init then builds cost and cooldown tables keyed by unit
 * index, and that index is shared by _enemies, the pool and every dictionary. Each frame
 * CreateIfNeed advances an oscillating curve; while the curve is positive, points build up and
 * cooldowns fall, and each rise from negative to positive starts a new wave. A unit whose cooldown
 * has run out is reserved, then spawned once the points cover its cost, and its cooldown restarts.
 */
using Assets.Scripts;
using Assets.Scripts.Repository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace Assets.Scripts
{
    public class CooldownEnemyCreateStaregy : IEnemyCreateStaregy
    {
        private readonly double _levelCount = 64;
        private readonly float _pointBySec = 2.4f;
        private float _enemyCreateTime;
        /// <summary>
        /// Upper limit, in seconds of point income, on how long one unit's cost may take to earn;
        /// Init caps each cost to this many seconds times _pointBySec.
        /// </summary>
        private readonly int _maxUnitWaitTime = 65;
        private List<GameObject> _enemies;
        private GameScope _gameScope;
        private List<ITarget> _enemyUnits;
        private readonly Action BossCallAction;
        private readonly int _gameLevel;
        private float _levelDurationTime = 0;
        /// <summary>
        /// Cost of each unit index, after the cap. It is both the points a spawn takes and the
        /// value the unit's cooldown resets to.
        /// </summary>
        private Dictionary<int, float> _unitsStartCooldown;
        /// <summary>
        /// Cooldown left per unit index. It falls by _pointBySec each second of positive curve, and
        /// a unit becomes eligible at zero or below.
        /// </summary>
        private Dictionary<int, float> _unitsCooldown;
        /// <summary>
        /// Index reserved for the next spawn, or -1 when none is reserved. A reserved index is kept
        /// across frames until enough points have built up.
        /// </summary>
        private int _unitIdForCreation = -1;
        private int _unitCountInLevel;
        private float _points;
        /// <summary>
        /// Curve value from the previous frame, used to detect the negative-to-positive crossing
        /// that starts a wave.
        /// </summary>
        private double _previousPointKoef;
        private int _wavesNum;
        /// <summary>
        /// Running sum of the absolute frame-to-frame change of the curve over positive frames. It
        /// only grows, so point income rises over the level.
        /// </summary>
        private double _usedPointKoef;
        private readonly float _levelMinCooldown = 1;
        private int _firstWaveUnitLimit;

        /// <summary>
        /// Per-wave income factors from the level, read by GetWaveKoef.
        /// </summary>
        private float[] _wavesKoefs;

        private List<int> _unitsNotInFirstWave;

        /// <summary>
        /// One flag per entry of _enemies, true when that prefab's UnitLevel marks it as excluded
        /// from wave 0.
        /// </summary>
        private readonly List<bool> _enemyUnitsNotInFirstWave;

        private Dictionary<int, int> _unitsIncomes;

        public CooldownEnemyCreateStaregy(List<GameObject> enemies, GameScope gameScope, List<ITarget> enemyUnits, Action bossCallAction, int gameLevel, Text waveNum)
        {
            _gameLevel = gameLevel;
            // The level index is used directly as an index into the list of level objects.
            Level currentLevel = gameScope.GetLevels()[_gameLevel].GetComponent<Level>();
            if (currentLevel.UseLocalUnits)
            {
                _enemies = new List<GameObject>(currentLevel.Enemies);
            }
            else
            {
                _enemies = enemies;
            }

            _gameScope = gameScope;
            _enemyUnits = enemyUnits;
            BossCallAction = bossCallAction;
            _enemyCreateTime = 0;
            UnitCountInLevelModel info = InitUnitCountInLevel(_gameLevel, currentLevel, _gameScope.GetUnitLevelsDistribution());
            _unitCountInLevel = info.UnitCountInLevel;

            LevelSaveModel.LevelInfo levelInfo = Repository.Repository.GetLevelInfo(_gameLevel);
            // This replaces the 2.4 initializer, so income comes from the saved level info divided
            // by 23.
            _pointBySec = levelInfo.LevelPointInSec / 23;
            if (!currentLevel.UseLocalUnits)
            {
                // Shared units: take the first _unitCountInLevel prefabs, sort them by efficiency,
                // and keep only those whose cost takes at least _levelMinCooldown seconds to earn.
                List<GameObject> firstUnits = _enemies.GetRange(0, _unitCountInLevel)
                    .OrderBy(u => u.GetComponent<Unit>().GetUnitEfficiency())
                    .Where(u => u.GetComponent<Unit>().GetUnitEfficiency() / _pointBySec >= _levelMinCooldown)
                    .ToList();
                // Past level 94, if the filter leaves fewer than 14 units, the level instead takes
                // 14 consecutive units from all prefabs sorted by efficiency, ending at position
                // _unitCountInLevel - 1.
                if (_gameLevel > 94 && _enemies.Count >= 14 && firstUnits.Count < 14)
                {
                    _enemies = _enemies.OrderBy(u => u.GetComponent<Unit>().GetUnitEfficiency()).ToList().GetRange(_unitCountInLevel - 14, 14);
                }
                else
                {
                    _enemies = firstUnits;
                }
            }
            _enemyUnitsNotInFirstWave = _enemies.Select(e => e.GetComponent<UnitLevel>()).Select(e => e != null && e.NotInFirstWave).ToList();
            // The count is taken from the final list, so later loops cover exactly the units in
            // the pool.
            _unitCountInLevel = _enemies.Count;
            // The pool must be filled before Init, because Init reads every unit back through
            // PeekEnemy.
            _gameScope.ObjectPooler.InitEnemiesObjectPool(_enemies, _pointBySec, true);

            Init();
            ShowWaveNum();
        }

        /// <summary>
        /// Scales the level's points per second by difficulty. Min uses the previous level's rate,
        /// or 70% on level 0. Mediom moves 70% of the gap toward the previous level; for example,
        /// 10 and 6 give 10 - 2.8 = 7.2.
        /// </summary>
        private float LevelPointsInSec(Level currentLevel, Difficult difficult)
        {
            switch (difficult)
            {
                case Difficult.Min:
                    if (_gameLevel == 0)
                    {
                        return currentLevel.LevelPointsInSec * 0.7f;
                    }
                    else
                    {
                        return _gameScope.GetLevels()[_gameLevel - 1].GetComponent<Level>().LevelPointsInSec;
                    }
                case Difficult.Mediom:
                    if (_gameLevel == 0)
                    {
                        return currentLevel.LevelPointsInSec * 0.85f;
                    }
                    else
                    {
                        Level previousLevel = _gameScope.GetLevels()[_gameLevel - 1].GetComponent<Level>();
                        float diff = Math.Abs(currentLevel.LevelPointsInSec - previousLevel.LevelPointsInSec) * 0.7f;
                        return currentLevel.LevelPointsInSec - diff;
                    }
                case Difficult.Max:
                    return currentLevel.LevelPointsInSec;
                default:
                    return currentLevel.LevelPointsInSec;
            }
        }

        /// <summary>
        /// Returns the highest efficiency among pooled units 0 to _unitCountInLevel - 1. When logOn
        /// is set, it writes one tab-separated row per unit: index, cost, cost divided by
        /// levelPointsInSec, and that result divided by 1.3.
        /// </summary>
        private float GetMaxUnitPrice(bool logOn, StreamWriter sw, float levelPointsInSec)
        {
            float maxUnitPrice = _gameScope.ObjectPooler.PeekEnemy(0).GetUnitEfficiency();
            if (logOn)
            {
                float unitPerSecOne = maxUnitPrice / levelPointsInSec;
                sw.WriteLine("\t \t \t" + 0 + "\t \t" + maxUnitPrice.ToString("#.##") + "\t" + unitPerSecOne.ToString("#.##") + "\t" + (unitPerSecOne / 1.3).ToString("#.##"));
            }

            for (int i = 1; i < _unitCountInLevel; i++)
            {
                float unitPrice = _gameScope.ObjectPooler.PeekEnemy(i).GetUnitEfficiency();
                if (logOn)
                {
                    float unitPerSecOne = unitPrice / levelPointsInSec;
                    sw.WriteLine("\t \t \t" + i + "\t \t" + unitPrice.ToString("#.##") + "\t" + unitPerSecOne.ToString("#.##") + "\t" + (unitPerSecOne / 1.3).ToString("#.##"));
                }

                if (maxUnitPrice < unitPrice)
                {
                    maxUnitPrice = unitPrice;
                }
            }
            return maxUnitPrice;
        }

        /// <summary>
        /// Counts how many units a shared-unit level opens. Walking the distribution from its last
        /// item to its first, each item whose levelFrom is at or below the current index adds
        /// (index - levelFrom) / Step whole steps, then moves the index down to levelFrom. One is
        /// added at the end. For example, items (0, step 5) and (20, step 10) at level 37 give 1 +
        /// 4 + 1 = 6.
        /// </summary>
        public static UnitCountInLevelModel InitUnitCountInLevel(int gameLevelIndex, Level currentLevel, List<UnitLevelsDistributionItem> unitLevelsDistribution)
        {
            if (currentLevel.UseLocalUnits)
            {
                // Local units skip the distribution; every listed enemy is used.
                return new UnitCountInLevelModel(currentLevel.Enemies.Length, 1);
            }
            int curLevelIndex = gameLevelIndex;
            int unitsNeedToClose = 0;
            int unitsNeedToToCloseDistributed = 0;
            for (int i = unitLevelsDistribution.Count - 1; i >= 0; i--)
            {
                UnitLevelsDistributionItem currentDistribution = unitLevelsDistribution[i];
                if (curLevelIndex >= currentDistribution.levelFrom)
                {
                    int diff = curLevelIndex - currentDistribution.levelFrom;
                    int subtrahend = (int)Math.Truncate(diff / (double)currentDistribution.Step);
                    // The remainder is overwritten by each matching item, so only the last one
                    // checked, the lowest levelFrom reached, decides the second value.
                    unitsNeedToToCloseDistributed = diff - subtrahend * currentDistribution.Step;
                    unitsNeedToClose += subtrahend;
                    curLevelIndex = currentDistribution.levelFrom;
                }
            }
            unitsNeedToClose += 1;
            // A remainder of zero becomes 1, so the second value is always at least 1. In the
            // level 37 example, 20 mod 5 = 0 gives 1.
            if (unitsNeedToToCloseDistributed <= 0)
            {
                unitsNeedToToCloseDistributed = 1;
            }
            return new UnitCountInLevelModel(unitsNeedToClose, unitsNeedToToCloseDistributed);
        }

        private void Init()
        {
            _unitsNotInFirstWave = new List<int>();
            var pointTechPerSecDictionary = new Dictionary<int, float>();
            _unitsCooldown = new Dictionary<int, float>();
            _unitsStartCooldown = new Dictionary<int, float>();
            _unitsIncomes = new Dictionary<int, int>();

            // Set to one less than the unit count, but never below 1.
            _firstWaveUnitLimit = _unitCountInLevel - 1;
            _wavesKoefs = _gameScope.GetLevels()[_gameLevel].GetComponent<Level>().WavesKoefs;
            if (_firstWaveUnitLimit <= 0)
            {
                _firstWaveUnitLimit = 1;
            }
            for (int i = 0; i < _unitCountInLevel; i++)
            {
                Unit unit = _gameScope.ObjectPooler.PeekEnemy(i);
                UnitLevel unitLevel = unit.transform.GetComponent<UnitLevel>();
                if (unitLevel != null && unitLevel.NotInFirstWave)
                {
                    _unitsNotInFirstWave.Add(i);
                }
                // A unit's efficiency is its spawn cost in points.
                float time = unit.GetUnitEfficiency();
                // Example: with _pointBySec 2, a cost of 200 needs 100 seconds, which is over 65,
                // so the cost becomes 130.
                if (time / _pointBySec > _maxUnitWaitTime)
                {
                    time = _maxUnitWaitTime * _pointBySec;
                }
                pointTechPerSecDictionary.Add(i, time);
                _unitsStartCooldown.Add(i, time);
                _unitsIncomes.Add(i, 0);
            }

            // Cooldowns are inserted in ascending cost order; on ties, SetUnitIdForCreation picks
            // whichever candidate enumeration yields first.
            var ascDic = pointTechPerSecDictionary.OrderBy(u => u.Value);
            foreach (KeyValuePair<int, float> unitCooldown in ascDic)
            {
                _unitsCooldown.Add(unitCooldown.Key, unitCooldown.Value);
            }

            _points = 0;
        }

        /// <summary>
        /// Call once per frame. The curve value returned here becomes _previousPointKoef for the
        /// next frame's wave check. Only one unit can spawn per call, and its cost is taken from
        /// _points before it is created.
        /// </summary>
        public void CreateIfNeed(float deltaTime)
        {
            _levelDurationTime += deltaTime;

            _previousPointKoef = IncPonts(deltaTime);

            if (SetUnitIdForCreation())
            {
                float time = _unitsStartCooldown[_unitIdForCreation];
                if (time <= _points)
                {
                    _points -= time;
                    CreateEnemy();
                }
            }
        }

        private bool SetUnitIdForCreation()
        {
            // A reserved unit stays chosen, so points keep building toward it rather than being
            // spent on a cheaper unit that becomes ready later.
            if (_unitIdForCreation >= 0)
            {
                return true;
            }

            // During wave 0, units flagged NotInFirstWave are skipped; from wave 1 on, every unit
            // whose cooldown reached zero qualifies.
            var enemyForCreation = _unitsCooldown.Where(c => c.Value <= 0 && (_wavesNum == 0 && !_enemyUnitsNotInFirstWave[c.Key] || _wavesNum > 0)).ToArray();
            if (enemyForCreation.Any() == false)
            {
                _unitIdForCreation = -1;
                return false;
            }

            // All cooldowns fall at the same rate, so the lowest value belongs to the unit that
            // became ready earliest.
            float min = enemyForCreation.Min(c => c.Value);
            _unitIdForCreation = enemyForCreation.First(c => c.Value == min).Key;
            return true;
        }

        /// <summary>
        /// Advances income for one frame and returns the curve value. While the curve is zero or
        /// below, nothing changes, which makes the pause between waves.
        /// </summary>
        private double IncPonts(float deltaTime)
        {
            // ReSharper disable once InconsistentNaming
            var LogFunc = this.LogFunc();
            if (LogFunc > 0)
            {
                // A crossing from negative to positive counts as a new wave, except with a single
                // unit. Because the previous value starts at 0, the level's opening positive phase
                // is not counted.
                if (_previousPointKoef < 0 && _unitCountInLevel > 1)
                {
                    _wavesNum++;
                    ShowWaveNum();
                }
                double diff = LogFunc - _previousPointKoef;
                _usedPointKoef += Math.Abs(diff);
                var changeCooldown = _pointBySec * deltaTime;
                // Indexing by i relies on the dictionary keys being exactly 0 to Count - 1, as
                // Init creates them.
                for (int i = 0; i < _unitsCooldown.Count; i++)
                {
                    _unitsCooldown[i] -= changeCooldown;
                }

                // Example: _pointBySec 2 and deltaTime 0.5 give a change of 1; with _usedPointKoef
                // 0.3 and a wave factor of 1.5, this adds (1 + 0.3) * 1.5 = 1.95 points.
                _points = (float)(_points + (changeCooldown + changeCooldown * _usedPointKoef) * GetWaveKoef());
            }
            return LogFunc;

        }

        private void ShowWaveNum()
        {
        }

        private float GetWaveKoef()
        {
            // With no factors configured, every wave uses a factor of 1.
            if (_wavesKoefs == null || _wavesKoefs.Length == 0)
            {
                return 1;
            }

            // Past the end of the array, the factor grows linearly along the last step. For
            // example, with [1, 1.5], wave 3 gives 1.5 + 0.5 * 2 = 2.5. With one entry there is
            // no step, and the factor stays at that entry.
            if (_wavesNum > _wavesKoefs.Length - 1)
            {
                var pre = _wavesKoefs[Math.Max(_wavesKoefs.Length - 2, 0)];
                var last = _wavesKoefs[_wavesKoefs.Length - 1];
                return last + (last - pre) * ((float)_wavesNum - (_wavesKoefs.Length - 1));
            }

            return _wavesKoefs[_wavesNum];

        }

        /// <summary>
        /// Returns a sine of (t + 126)^0.6 whose amplitude grows linearly with elapsed time,
        /// shifted by 2.6 and scaled down.
        /// </summary>
        private double Line01Func()
        {
            return (((0.1 * (_levelDurationTime + 126) * Math.Sin(Math.Pow((_levelDurationTime + 126), 0.6f))) / 3 + 2.6f) / 3);
        }

        /// <summary>
        /// Like LogFunc, with a log2 amplitude, an offset of 2.2 after dividing by 3, and a final
        /// division by 22.
        /// </summary>
        private double LogFunc1()
        {
            // ReSharper disable once InconsistentNaming
            var LogFunc = (Math.Log((_levelDurationTime + 120), 2) * Math.Sin(Math.Pow((_levelDurationTime + 120), 0.6f))) / 3 + 2.2f;
            LogFunc = LogFunc / 22;
            return LogFunc;
        }

        /// <summary>
        /// Sine of (t + 128.5)^0.6 with an amplitude that grows as log2. The result is positive
        /// only while the sine stays above -3 / log2(t + 128.5), about -0.43 at the start, so
        /// active phases outlast pauses. The phase grows ever more slowly, so the cycles lengthen;
        /// the first one lasts about 73 seconds.
        /// </summary>
        private double LogFunc()
        {
            // ReSharper disable once InconsistentNaming
            var LogFunc = (Math.Log((_levelDurationTime + 128.5f), 2) * Math.Sin(Math.Pow((_levelDurationTime + 128.5f), 0.6f))) / 3 + 1;
            LogFunc = LogFunc / 15;
            return LogFunc;
        }

        private void CreateEnemy()
        {
            try
            {
                // The boss callback runs before each enemy is taken from the pool.
                BossCallAction();
                Unit enemyUnit = _gameScope.ObjectPooler.DequeueEnemyUnit(_unitIdForCreation, _enemies[_unitIdForCreation]);
                _enemyUnits.Add(enemyUnit.GetComponent<ITarget>());
                // Only the spawned unit's cooldown restarts; the others keep counting down.
                _unitsCooldown[_unitIdForCreation] = _unitsStartCooldown[_unitIdForCreation];
                // Each other unit's counter counts the spawns since that unit last appeared; the
                // spawned unit's counter resets to 0.
                for (int i = 0; i < _unitsIncomes.Count; i++)
                {
                    if (i != _unitIdForCreation)
                    {
                        _unitsIncomes[i]++;
                    }
                    else
                    {
                        _unitsIncomes[i] = 0;
                    }
                }
                _unitIdForCreation = -1;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. If one is thrown before the reservation is
                // cleared, the same index stays reserved for the next frame.
                Debug.Log(ex);
            }
        }

        public void CreateTextUnit()
        {
        }
    }

    /// <summary>
    /// Mutable holder for two values of any types.
    /// </summary>
    public class Pair<T, U>
    {
        public Pair()
        {
        }

        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }

        public T First { get; set; }
        public U Second { get; set; }
    }
}
