/*
 * Computes, applies, buys and describes a per-kill money multiplier that grows linearly with a
 * level saved in the Repository. InitCurrentValue pushes the current multiplier into GameScope.
 * Upgrade only saves the new level, so GameScope keeps the old multiplier until InitCurrentValue
 * runs again.
 */
namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
    using System;

    using Assets.Scripts.Repository;
    using Assets.Scripts.UI;

    using UnityEngine;

    public class MoneyByKillUpgradeStrategy : CommonUpgradeStrategyBase
    {
        public override void InitCurrentValue()
        {
            this.GameScope.SetMoneyByKillKoef(this.GetCurrentValue());
        }

        public override float GetCurrentValue()
        {
            int currentLevel = this.GetCurrentLevel();
            return CalcValue(StaticParams.MoneyByKillKoef, currentLevel);
        }

        private static float CalcValue(float moneyByKillKoef, int level)
        {
            // Each level adds 0.11; from a base of 1, level 2 gives 1.22.
            return moneyByKillKoef + level * 0.11f;
        }

        public override float GetNextValue()
        {
            int nextLevel = this.GetCurrentLevel() + 1;
            return CalcValue(StaticParams.MoneyByKillKoef, nextLevel);
        }

        public override int GetUpgradePrice()
        {
            var level = this.GetCurrentLevel();
            return (int)(this.StartPrice * Math.Pow(2, level + 1) / 3);
        }

        public override int GetCurrentLevel()
        {
            return Repository.GetMoneyByKillLevel();
        }

        /// <summary>
        /// Not an area effect, so there are no uses to count.
        /// </summary>
        public override int GetAttackCount(int? level = null)
        {
            return 0;
        }

        public override bool IsNotMaxLevel()
        {
            var level = this.GetCurrentLevel();
            return level < this.MaxLevel;
        }

        public override void Upgrade()
        {
            int price = this.GetUpgradePrice();
            // The current-level price is deducted with no balance check before the level is saved.
            Repository.SaveMoney(Repository.GetMoney() - price);
            Repository.SaveMoneyByKillLevel(this.GetCurrentLevel() + 1);
        }

        public override string GetDescription()
        {
            // Subtracting 1 turns the multiplier into a bonus fraction, so 1.22 becomes 0.22 and
            // is shown as 22 percent.
            float currentResult = this.GetCurrentValue() - 1;

            if (this.GetCurrentLevel() == this.MaxLevel)
            {
                return string.Format(LocalizationProvider.GetLocalization(this.MaxLevelDescription), (currentResult * 100).GetColorText("+", "%", "teal"));
            }

            float nextResult = this.GetNextValue() - 1;
            
            // The step is linear, so the shown gain per level is always 0.11 * 100 = 11 percent.
            return string.Format(
                    LocalizationProvider.GetLocalization(this.Description),
                    (currentResult * 100).GetColorText(string.Empty, "%", "teal"),
                    ((nextResult - currentResult) * 100).GetGreenText("+", "%"));            
        }
    }
}
