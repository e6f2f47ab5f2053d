/*
 * Holds per-unit upgrade levels set on the component and maps an upgrade strategy to the matching
 * level by its runtime type.
 */
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using UnityEngine;

namespace Assets.Scripts
{
    public class UnitLevel : MonoBehaviour
    {
        public int WeaponUpgradeLevel;
        public int ArmorUpgradeLevel;
        public int DexterityUpgradeLevel;
        public int MindUpgradeLevel;
        public int PowerUpgradeLevel;
        public int RegenerationUpgradeLevel;

        public bool NotInFirstWave;

        /// <summary>
        /// Checks the types in a fixed order and returns the first match; returns 0 for null or for
        /// any strategy type not listed, since every is check fails on null.
        /// </summary>
        public int GetUpgradeUnitLevel(UnitUpgradeStrategyBase strategy)
        {
            if (strategy is PowerUpgradeStrategy)
            {
                return PowerUpgradeLevel;
            }

            if (strategy is WeaponUpgradeStrategy)
            {
                return WeaponUpgradeLevel;
            }

            if (strategy is ArmorUpgradeStrategy)
            {
                return ArmorUpgradeLevel;
            }

            if (strategy is DexterityUpgradeStrategy)
            {
                return DexterityUpgradeLevel;
            }

            if (strategy is MindUpgradeStrategy)
            {
                return MindUpgradeLevel;
            }

            if (strategy is RegenerationUpgradeStrategy)
            {
                return RegenerationUpgradeLevel;
            }

            return 0;
        }
    }
}
