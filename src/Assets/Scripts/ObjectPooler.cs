/*
 * Pools Unit objects for the enemy and player sides, keyed by a unit-type index. Each index has a
 * queue of idle units and a list of active ones, and every created unit is also recorded by id.
 * The Init methods create units up front. Dequeue takes an idle unit, or creates one if the queue
 * is empty, then reinitialises it, marks it active, starts its movement and registers it with the
 * game scope for updates. Enqueue reverses this. Both hold the unit's DieLockObject so the two
 * cannot interleave on one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameObjects;
using UnityEngine;

namespace Assets.Scripts
{
    public class ObjectPooler
    {
        /// <summary>
        /// Maps id to unit for every unit created for that side, whether it came from the initial
        /// fill or from an empty-queue dequeue.
        /// </summary>
        public Dictionary<int, Unit> AllEnemyUnits;
        public Dictionary<int, Unit> AllPlayerUnits;
        private Dictionary<int, Queue<Unit>> _enemyObjectPool;
        private Dictionary<int, Queue<Unit>> _playerObjectPool;
        private Dictionary<int, List<Unit>> _enemyObjectInUse;
        private Dictionary<int, List<Unit>> _playerObjectInUse;
        private UnitCreator _unitCreator;
        private readonly Vector3 _playerStartPoint;
        private Vector3 _enemyStartPoint;
        private GameScopeBase _gameScope;

        public ObjectPooler(GameScopeBase gameScope, Vector3 playerStartPoint, Vector3 enemyStartPoint)
        {
            _enemyStartPoint = enemyStartPoint;
            _gameScope = gameScope;
            _playerStartPoint = playerStartPoint;
            _enemyObjectPool = new Dictionary<int, Queue<Unit>>();
            AllEnemyUnits = new Dictionary<int, Unit>();
            _playerObjectPool = new Dictionary<int, Queue<Unit>>();
            AllPlayerUnits = new Dictionary<int, Unit>();
            _enemyObjectInUse = new Dictionary<int, List<Unit>>();
            _playerObjectInUse = new Dictionary<int, List<Unit>>();
            _unitCreator = new UnitCreator();
        }

        public void InitEnemiesObjectPool(List<GameObject> units, float pointBySec, bool needGeneratePool)
        {
            for (int i = 0; i < units.Count; i++)
            {
                var queue = new Queue<Unit>();
                // The pool key is the prefab's position in the list. Passing id 0 makes each
                // created unit draw a fresh id.
                AddUnitsInQueue(units[i], pointBySec, i, queue, _enemyStartPoint, false, needGeneratePool, AllEnemyUnits, 0);
                _enemyObjectPool.Add(i, queue);
            }
        }

        /// <summary>
        /// Creates exactly one unit for each pair whose Second equals the prefab index, using First
        /// as its id, with no extra fill. An index that appears in no pair gets an empty queue,
        /// which Dequeue later handles by creating units.
        /// </summary>
        public void InitEnemiesObjectPoolForMultiplaer(List<GameObject> units, List<Pair<int, int>> unitIdsForInit)
        {
            for (int i = 0; i < units.Count; i++)
            {
                var queue = new Queue<Unit>();
                var ids = unitIdsForInit.Where(u => u.Second == i);
                foreach (var id in ids)
                {
                    AddUnitsInQueue(units[i], 0, i, queue, _enemyStartPoint, false, false, AllEnemyUnits, id.First);
                }

                _enemyObjectPool.Add(i, queue);
            }
        }

        private void AddUnitsInQueue(GameObject unit, float pointBySec, int i, Queue<Unit> queue, Vector3 unitStartPoint, bool isPlayer, bool needFillPool, Dictionary<int, Unit> unitList, int id = 0)
        {
            var newUnit = EnqueueNewObject(i, queue, unit, unitStartPoint, isPlayer, unitList, id);
            if (needFillPool)
            {
                float unitEfficiency = newUnit.GetUnitEfficiency();

                // The count of extra units comes from the point rate divided by the first unit's
                // efficiency. With pointBySec 2.4 and efficiency 1, j runs from 0 to 3, so 4 extra
                // units are created, 5 in all.
                for (int j = 0; j < (pointBySec / unitEfficiency) + 1; j++)
                    EnqueueNewObject(i, queue, unit, unitStartPoint, isPlayer, unitList, id);
            }
        }

        internal void InitPlayerUnit(GameObject unit, int index)
        {
            var queue = new Queue<Unit>();

            // Player pools are always filled, at one point per score-increase interval.
            AddUnitsInQueue(unit, 1f / _gameScope.GetScoreIncreaseTime(), index, queue, _playerStartPoint, true, true,  AllPlayerUnits);

            _playerObjectPool.Add(index, queue);
        }

        private Unit EnqueueNewObject(int i, Queue<Unit> queue, GameObject gameObject, Vector3 unitStartPoint, bool isPlayer, Dictionary<int, Unit> unitList, int id = 0)
        {
            // An id of 0 means a new id is taken from the game scope. Dictionary.Add throws if an
            // id is already present in the lookup.
            id = id == 0 ? _gameScope.GetNextId() : id;
            var unit = _unitCreator.Create(isPlayer, gameObject, unitStartPoint, id, i);
            queue.Enqueue(unit);
            if(id != 0) { unitList.Add(id, unit); }
            return unit;
        }

        /// <summary>
        /// Lets callers read a unit type's stats without taking a unit. It throws when that index's
        /// queue is empty, and the dictionary throws if the index was never initialised.
        /// </summary>
        public Unit PeekEnemy(int i)
        {
            if (_enemyObjectPool[i].Count > 0)
                return _enemyObjectPool[i].Peek();
            else
                throw new Exception("Враг не найден");
        }


        public Unit DequeueEnemyUnit(int i, GameObject enemy, float? z = null, float? speed = null, int? randomizValue = null, int? id = null)
        {
            return Dequeue(i, enemy, _enemyObjectPool, _enemyObjectInUse, _enemyStartPoint, false, z, speed, randomizValue, id);
        }

        private Unit Dequeue(int i, GameObject enemy, Dictionary<int, Queue<Unit>> objectPool, Dictionary<int, List<Unit>> objectInUse, Vector3 unitStartPoint, bool isPlayer, float? z = null, float? speed = null, int? randomizValue = null, int? id = null)
        {
            try
            {
                Unit unit;
                if (objectPool[i].Count == 0)
                {
                     // Units created here join the id lookup of their side, as pooled ones do.
                     unit = _unitCreator.Create(isPlayer, enemy, unitStartPoint, id ?? _gameScope.GetNextId(), i);
                     (isPlayer ? AllPlayerUnits : AllEnemyUnits)[unit.Id] = unit;
                }
                else
                {
                    unit = objectPool[i].Dequeue();
                }

                // Null z, speed and randomizer values are passed through for ReInit to handle.
                _unitCreator.ReInit(isPlayer, unit.transform.gameObject, unitStartPoint, z, speed, randomizValue);
                // The active list for an index is created on its first dequeue.
                if (!objectInUse.ContainsKey(i))
                {
                    objectInUse.Add(i, new List<Unit>());
                }
                objectInUse[i].Add(unit);
                // Movement starts under the same lock that Enqueue holds, so a unit is never being
                // returned to the pool while it starts moving.
                lock (unit.DieLockObject)
                {
                    unit.MoveMode(unit.GetMoveTarget().Value, true);
                }
                _gameScope.AddToUpdatebleUnits(unit);
                return unit;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return null;
            }
        }

        public Unit DequeuePlayerUnit(int index, GameObject unit, float? z = null, float? speed = null, int? randomizer = null, int? id = null)
        {
            return Dequeue(index, unit, _playerObjectPool, _playerObjectInUse, _playerStartPoint, true, z, speed, randomizer, id);
        }

        public void EnqueueEnemy(Unit unit)
        {
            Enqueue(unit, _enemyObjectInUse, _enemyObjectPool);
        }

        public void EnqueuePlayer(Unit unit)
        {
            Enqueue(unit, _playerObjectInUse, _playerObjectPool);
        }

        private void Enqueue(Unit unit, Dictionary<int, List<Unit>> queueObjectInUse, Dictionary<int, Queue<Unit>> queueObjectPool)
        {
            lock (unit.DieLockObject)
            {
                // The unit must have been dequeued before, because its Index has to exist in both
                // dictionaries for the removal and the enqueue.
                unit.Wait();

                queueObjectInUse[unit.Index].Remove(unit);
                queueObjectPool[unit.Index].Enqueue(unit);
                _gameScope.RemoveFromUpdatebleUnits(unit);
            }
        }

        /// <summary>
        /// Sums damage per second over every active enemy whose health is above zero. Active
        /// enemies at zero health add nothing.
        /// </summary>
        public float GetEnemySumEfficiencies()
        {
            float sumDamage = 0;
            var units = _enemyObjectInUse.SelectMany(e => e.Value);

            foreach(var unit in units)
            {
                float health = unit.GetHealthPlas();
                if (health > 0)
                {
                    sumDamage += unit.GetDamagePerSecondPlas();
                }
            }
            
            return sumDamage;
        }
    }

}
