/*
 * Schedules enemy spawns for the current level from its Wave components, one unit at a time.
 * CreateIfNeed is called repeatedly with the elapsed time and counts _enemyCreateTime down. When
 * the timer reaches zero, it spawns the current unit into the shared enemy list and asks
 * SetActualUnitAndGetCreateTime for the next delay. That method also moves on through units, wave
 * repeats, waves and level loops. Delays shrink with each repeat and each loop through
 * CalculateCreateTimeUseDelta.
 */
using System.Collections.Generic;
using Assets.Scripts.GameObjects;
using UnityEngine;

namespace Assets.Scripts
{
	public class LevelEnemyCreateStaregy
	{
		private readonly UnitCreator _unitCreator;
		private float _enemyCreateTime;
		private readonly Vector3 _enemyStartPoint;
		private GameScope _gameScope;
		private readonly List<ITarget> _enemyUnits;
		private readonly Boss _boss;

		private Level _level;
		private Wave[] _waves;
		private int _currentWaveId;
		private int _currentUnitInWaveId;
		private Wave _currentWave;
		private int _executedRepeatCount;
		private float _currentWaveRepeateInterval;
		private bool _isWaveStarted;
		private bool _isWaveFinished;
		private int _loopRepeatCount;

		public LevelEnemyCreateStaregy(Vector3 enemyStartPoint, GameScope gameScope, List<ITarget> enemyUnits, Boss boss)
		{
			// GameScope.Level is one-based; the level object must carry a Level component with at
			// least one wave, because wave 0 is read at once.
			_level = gameScope.GetLevels()[gameScope.Level - 1].GetComponent<Level>();

			_waves = new Wave[_level.Waves.Length];
			var i = 0;
			foreach (var w in _level.Waves)
			{
				_waves[i++] = w.GetComponent<Wave>(); 
			}
			_currentWave = _waves[_currentWaveId];
			_currentWaveRepeateInterval = _currentWave.WaveRepeateInterval;

			_enemyStartPoint = enemyStartPoint;
			_gameScope = gameScope;
			_enemyUnits = enemyUnits;
			_boss = boss;

			_unitCreator = new UnitCreator();

			_enemyCreateTime = _currentWave.WaveStartInterval;
		}

		public void CreateIfNeed(float deltaTime)
		{
			// Waves flagged to start or repeat when all die hold here until the enemy list has at
			// most one entry.
			if ((!_isWaveStarted && _currentWave.StartWhenAllDie) || (_isWaveFinished && _currentWave.RepeateWhenAllDie))
			{
				if (_enemyUnits.Count > 1)
				{
					return;
				}
			}

			_isWaveStarted = true;
			_isWaveFinished = false;

			// Spawning and counting down happen on separate calls, so a unit appears on the call
			// after the timer reaches zero.
			if (_enemyCreateTime <= 0)
			{
				_boss.SetBossCallState();
				CreateEnemy();
				_enemyCreateTime = SetActualUnitAndGetCreateTime();
			}
			else
			{
				_enemyCreateTime -= deltaTime;
			}
		}

		private float SetActualUnitAndGetCreateTime()
		{
			// Units remain in this wave, so the next delay is the interval stored before the new
			// unit, shortened by repeats: an interval of 2 with two executed repeats and
			// WaveRepeateDeltaInterval 0.1 gives delta 0.2 and 2 - 0.4 = 1.6 before any loop.
			if (_currentWave.Units.Length - 1 > _currentUnitInWaveId)
			{
				_currentUnitInWaveId++;
				var delta = CalcDeltaCeateTime(_executedRepeatCount, _currentWave.WaveRepeateDeltaInterval);
				var createTime = _currentWave.UnitCreateIntervals[_currentUnitInWaveId - 1];
				return CalculateCreateTimeUseDelta(createTime, delta);
			}
			// The wave ended with repeats left, or it is the last wave of a non-looping level,
			// which therefore repeats without end. The repeat interval shrinks from its previous
			// value, so the cuts compound: 10 with a step of 0.1 becomes 9, then 9 - 1.8 = 7.2.
			if (_executedRepeatCount < _currentWave.RepeatCount || (_currentWaveId == _waves.Length - 1 && !_level.Loop))
			{
				_isWaveFinished = true;
				_currentUnitInWaveId = 0;
				_executedRepeatCount++;
				var delta = CalcDeltaCeateTime(_executedRepeatCount, _currentWave.WaveRepeateDeltaInterval);
				
				_currentWaveRepeateInterval = CalculateCreateTimeUseDelta(_currentWaveRepeateInterval, delta);
				return _currentWaveRepeateInterval;
			}

			// Last wave of a looping level: jump back to LoopStartWave and count one loop. With
			// start interval 5, LoopRepeateInterval 3 and LoopRepeateDeltaInterval 0.1, the first
			// loop gives 8 - 0.8 = 7.2.
			if (_executedRepeatCount >= _currentWave.RepeatCount && _currentWaveId == _waves.Length - 1 && _level.Loop)
			{
				_isWaveFinished = true;
				_currentUnitInWaveId = 0;
				_executedRepeatCount = 0;
				_loopRepeatCount++;
				_currentWaveId = _level.LoopStartWave;
				_currentWave = _waves[_currentWaveId];
				_currentWaveRepeateInterval = _currentWave.WaveRepeateInterval;
				var waveInterval = _currentWave.WaveStartInterval + _level.LoopRepeateInterval;
				return CalculateCreateTimeUseDelta(waveInterval, 0);
			}

			// Moving to the next wave clears _isWaveStarted, so that wave's StartWhenAllDie gate
			// applies; its start interval is used unscaled.
			_isWaveStarted = false;
			_isWaveFinished = false;

			_currentWaveId++;
			_currentUnitInWaveId = 0;
			_executedRepeatCount = 0;
			_currentWave = _waves[_currentWaveId];
			_currentWaveRepeateInterval = _currentWave.WaveRepeateInterval;
			return _currentWave.WaveStartInterval;
		}

		private float CalculateCreateTimeUseDelta(float createInterval, float delta)
		{
			// Subtracts a per-repeat fraction and a per-loop fraction of the interval; large
			// counts can push the result to zero or below, which makes the next spawn immediate.
			return createInterval - (createInterval*delta) - (createInterval*_level.LoopRepeateDeltaInterval*_loopRepeatCount);
		}

		private float CalcDeltaCeateTime(int executedRepeatCount, float waveRepeateDeltaInterval)
		{
			return (executedRepeatCount*waveRepeateDeltaInterval);
		}

		private void CreateEnemy()
		{
			var enemy = this.GetUnitForCreating();
			Unit enemyUnit = _unitCreator.Create(false, enemy, _enemyStartPoint, 0, 0);
			// The all-die gate in CreateIfNeed counts the entries of this shared list.
			_enemyUnits.Add(enemyUnit.GetComponent<ITarget>());
		}

		private GameObject GetUnitForCreating()
		{
			return _currentWave.Units[_currentUnitInWaveId];
		}

		/// <summary>
		/// Generic mutable holder for two values.
		/// </summary>
		public class Pair<T, U>
		{
			public Pair()
			{
			}

			public Pair(T first, U second)
			{
				this.First = first;
				this.Second = second;
			}

			public T First { get; set; }
			public U Second { get; set; }
		};
	}
}
