/*
 * Spawns and resets unit game objects for a fight and applies their upgrade levels. Create clones
 * a prefab at a waiting spot behind the start point, while ReInit moves an existing unit onto the
 * start point and reruns its setup. Both pick a depth value z that sets the unit's vertical offset
 * and its draw order. The static helpers give each unit its own copies of its upgrade strategies,
 * then feed those strategies levels and run them before damage is recomputed.
 */
using Assets.Scripts.Repository;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using System;
using UnityEngine;

namespace Assets.Scripts.GameObjects
{
    public class UnitCreator
    {
        /// <summary>
        /// Full path of the animator state that counts as standing still; ReInit forces Wait only
        /// when the base layer is in any other state.
        /// </summary>
        private readonly string _baseUnitStayAnimatorState = "Base.Unit_stay";

        /// <summary>
        /// Clones the prefab 10 units behind the start point and adds the depth-based order to the
        /// prefab's own sorting group value, so the prefab must carry both a SortingGroup and a
        /// Unit.
        /// </summary>
        public Unit Create(bool isPlayer, GameObject unit, Vector3 unitStartPoint, int id, int index = 0)
        {
            float z = UnityEngine.Random.Range(-1.5f, 1.5f);
            int sortingOrder = GetSortingOrder(z);
            Vector2 startPosition = GetUnitWaitePosition(isPlayer, unitStartPoint, z);
            var newUnit = UnityEngine.Object.Instantiate(unit,
                startPosition,
                new Quaternion());
            var group = newUnit.GetComponent<UnityEngine.Rendering.SortingGroup>();
            group.sortingOrder += sortingOrder;
            Unit unitComp = newUnit.GetComponent<Unit>();
            unitComp.Id = id;
            // When the prefab was set up for the other side, its side is overwritten and NeedFlip
            // is toggled so the unit faces the other way.
            if (unitComp.IsPlayer != isPlayer)
            {
                unitComp.IsPlayer = isPlayer;
                unitComp.NeedFlip = !unitComp.NeedFlip;
            }
            unitComp.InitUnit();
            unitComp.Index = index;
            unitComp.SortingOrder = sortingOrder;

            return unitComp;
        }

        /// <summary>
        /// Reuses an existing unit: z, speed and the random seed can be passed in to repeat a
        /// placement, otherwise z is drawn fresh. The sorting group order is set outright to the
        /// depth order plus 5 rather than added to as in Create, so repeated calls do not
        /// accumulate.
        /// </summary>
        public Unit ReInit(bool isPlayer, GameObject unit, Vector3 unitStartPoint, float? z=null, float? speed=null, int? randomizer=null)
        {
            float zFloat = z ?? RandomizeZ();
            int sortingOrder = GetSortingOrder(zFloat);
            var group = unit.GetComponent<UnityEngine.Rendering.SortingGroup>();
            group.sortingOrder = sortingOrder + 5;
            Unit unitComp = unit.GetComponent<Unit>();
            unitComp.SortingOrder = sortingOrder;
            if (!unitComp.GetAnimator().GetCurrentAnimatorStateInfo(0).IsName(_baseUnitStayAnimatorState))
            {
                // Wait runs under the unit's death lock, so it cannot interleave with any other
                // code that locks the same object.
                lock (unitComp.DieLockObject)
                {
                    unitComp.Wait();
                }
            }
            unitComp.InitAttackPoint();
            unitComp.Randomize(speed);
            if (randomizer.HasValue)
                unitComp.InitRandom(randomizer.Value);
            else
                unitComp.InitRandom(null);
            unitComp.Init();
            unitComp.StartAddinionalActions();
            // Placement comes after all setup calls and lands exactly on the start point, since
            // this helper uses an offset of 0.
            Vector2 startPosition = GetUnitStartPosition(isPlayer, unitStartPoint, zFloat);
            unitComp.InitCurrentPosition(startPosition);
            unit.transform.position = startPosition;
            unitComp.InitOnFightField();
            return unitComp;
        }

        public static float RandomizeZ()
        {
            return UnityEngine.Random.Range(-1.5f, 1.5f);
        }

        private static Vector2 GetUnitWaitePosition(bool isPlayer, Vector3 unitStartPoint, float z)
        {
            return GetUnitPosition(isPlayer, unitStartPoint, z, 10f);
        }

        private static Vector2 GetUnitStartPosition(bool isPlayer, Vector3 unitStartPoint, float z)
        {
            return GetUnitPosition(isPlayer, unitStartPoint, z, 0);
        }

        /// <summary>
        /// x is shifted by startDelta, subtracted for the player and added for the opponent: with a
        /// start x of 5 and delta 10, a player unit stands at -5 and an opponent at 15. y is the
        /// start y plus z/3, so z from -1.5 to 1.5 spreads units over one unit of height.
        /// </summary>
        private static Vector2 GetUnitPosition(bool isPlayer, Vector3 unitStartPoint, float z, float startDelta)
        {
            var calcZ = z / 3;
            unitStartPoint.z = 0;
            calcZ += unitStartPoint.y;
            return new Vector2(
                isPlayer ? unitStartPoint.x - startDelta : unitStartPoint.x + startDelta,
                calcZ);
        }

        /// <summary>
        /// Maps z to an order in steps of 10: z = -1.5 gives 3.1 * 1.875 = 5.81, truncated to 5, so
        /// 70; z = 1.5 gives 0.19, so 20. Lower z means lower on screen and drawn in front.
        /// </summary>
        private static int GetSortingOrder(float z)
        {
            return ((int)(Math.Abs(-1.6 + z) * 60.0 / 3.2 / 10.0)) * 10 + 20;
        }

        /// <summary>
        /// Replaces every strategy reference with its own clone, so later Init and Calculate calls
        /// on this unit leave the objects the array held before untouched.
        /// </summary>
        public static void CreateStrategies(Unit unit)
        {
            for (int i = 0; i < unit.UpgradeStrategies.Length; ++i)
                unit.UpgradeStrategies[i] = UnityEngine.Object.Instantiate<UnitUpgradeStrategyBase>(unit.UpgradeStrategies[i]);
        }

        /// <summary>
        /// Level source depends on side: the repository for player units, the repository with the
        /// multiplayer flag when StaticParams.FightMode is MultipalerVillageVsVillage, otherwise
        /// the unit's UnitLevel component, whose absence leaves strategies unapplied. Damage is
        /// reinitialized in every case, after the strategies run.
        /// </summary>
        public static void ApplyUpgrades(Unit unit)
        {
            if (unit.IsPlayer)
            {
                for (int i = 0; i < unit.UpgradeStrategies.Length; ++i)
                {
                    UnitUpgradeStrategyBase strategy = unit.UpgradeStrategies[i];
                    strategy.Init(Repository.Repository.GetUpgradeUnitLevel(unit.Name, strategy.Name), unit);
                    strategy.Calculate(unit);
                }
            }
            else if (StaticParams.FightMode == FightMode.MultipalerVillageVsVillage)
            {
                for (int i = 0; i < unit.UpgradeStrategies.Length; ++i)
                {
                    UnitUpgradeStrategyBase strategy = unit.UpgradeStrategies[i];
                    strategy.Init(Repository.Repository.GetUpgradeUnitLevel(unit.Name, strategy.Name, StaticParams.FightMode == FightMode.MultipalerVillageVsVillage), unit);
                    strategy.Calculate(unit);
                }
            }
            else
            {
                UnitLevel unitLevel = unit.transform.GetComponent<UnitLevel>();
                if (unitLevel != null)
                {
                    for (int i = 0; i < unit.UpgradeStrategies.Length; ++i)
                    {
                        UnitUpgradeStrategyBase strategy = unit.UpgradeStrategies[i];
                        strategy.Init(unitLevel.GetUpgradeUnitLevel(strategy), unit);
                        strategy.Calculate(unit);
                    }
                }
            }
            unit.InitDamage();
        }

        public static Unit CreateUnitForUpgradePanel(GameObject unit)
        {
            // Instantiating the Unit component clones its whole game object; the copy is put in
            // StopMode and gets its own strategy clones, so panel previews can be upgraded without
            // touching the source strategies.
            var unitCopy = UnityEngine.Object.Instantiate<Unit>(unit.GetComponent<Unit>());
            unitCopy.StopMode = true;
            for (int i = 0; i < unitCopy.UpgradeStrategies.Length; ++i)
                unitCopy.UpgradeStrategies[i] = UnityEngine.Object.Instantiate<UnitUpgradeStrategyBase>(unitCopy.UpgradeStrategies[i]);
            unitCopy.InitFightAnimationLength();
            return unitCopy;
        }
    }
}
