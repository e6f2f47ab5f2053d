/*
 * Prices, buys and describes levels of a rage area effect, with the level kept in the Repository.
 * The Values, FieldSizes and EffectTime tables in StaticParams.PlayerRageAreaEffectParams are
 * indexed by the saved level, and the use count is one plus the level. GetDescription turns the
 * Values factor into a boost percentage. It passes that percentage to the localized template three
 * times, each with its change, followed by the field, time and use figures.
 */
namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
    using System;

    using Assets.Scripts.Repository;
    using Assets.Scripts.UI;

    using UnityEngine;

    [Serializable]
    public class PlayerRageAreaEffectUpgradeStrategy : CommonUpgradeStrategyBase
    {
        /// <summary>
        /// Base number of uses added to the level.
        /// </summary>
        public const int AttackCount = 1;

        public override void InitCurrentValue()
        {
        }

        public override int GetUpgradePrice()
        {
            var level = this.GetCurrentLevel();
            // Doubling price from the current level: start 60 at level 1 gives 60 * 4 / 3 = 80.
            return (int)(this.StartPrice * Math.Pow(2, level + 1) / 3);
        }

        public override int GetCurrentLevel()
        {
            return Repository.GetPlayerRageAreaEffectLevel();
        }

        /// <summary>
        /// The boost factor inside the zone at the saved level; 1 at level 0.
        /// </summary>
        public override float GetCurrentValue()
        {
            return StaticParams.PlayerRageAreaEffectParams.Values[this.GetCurrentLevel()];
        }

        public override float GetNextValue()
        {
            return StaticParams.PlayerRageAreaEffectParams.Values[this.GetCurrentLevel() + 1];
        }

        public override int GetAttackCount(int? level = null)
        {
            return GetAttackCount_Statick(level);
        }

        public static int GetAttackCount_Statick(int? level = null)
        {
            if (!level.HasValue)
            {
                // With no level passed, the saved level is used, so level 3 gives 1 + 3 = 4.
                return AttackCount + Repository.GetPlayerRageAreaEffectLevel();
            }

            return AttackCount + level.Value;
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
            Repository.SavePlayerRageAreaEffectLevel(this.GetCurrentLevel() + 1);
        }

        public override string GetDescription()
        {
            int currentLevel = this.GetCurrentLevel();

            // (1 - v) * -100 equals (v - 1) * 100, so a factor of 1.25 shows as a 25 percent
            // increase. A negative level shows 0.
            float durabilityIncrease = currentLevel < 0 ? 0 : (1 - StaticParams.PlayerRageAreaEffectParams.Values[currentLevel]) * -100;
            float currentFieldSize = currentLevel < 0 ? 0 : StaticParams.PlayerRageAreaEffectParams.FieldSizes[currentLevel];
            float currentEffectTime = currentLevel < 0 ? 0 : StaticParams.PlayerRageAreaEffectParams.EffectTime[currentLevel] / StaticParams.FightTimeScale;
            // Level 0 shows zero uses rather than the base count of 1.
            var attackCount = currentLevel == 0 ? 0 : this.GetAttackCount(currentLevel);

            // The max-level template gets six arguments: the boost three times, then field size,
            // effect time and uses, all in green.
            if (this.GetCurrentLevel() == this.MaxLevel)
            {
                return string.Format(
                    LocalizationProvider.GetLocalization(this.MaxLevelDescription),
                    durabilityIncrease.GetGreenText(string.Empty, "%"),
                    durabilityIncrease.GetGreenText(string.Empty, "%"),
                    durabilityIncrease.GetGreenText(string.Empty, "%"),
                    currentFieldSize.GetGreenText(),
                    currentEffectTime.GetGreenText(),
                    attackCount.GetGreenText());
            }

            int nextLevel = this.GetCurrentLevel() + 1;
            // At level 0 the next count is 1 + 1 = 2 while the shown count is 0, so the change
            // reads +2; later levels add 1.
            var nextAttackCount = this.GetAttackCount(nextLevel);

            float durabilityIncreaseNextLevel = (1 - StaticParams.PlayerRageAreaEffectParams.Values[nextLevel]) * -100;
            float nextFieldSize = StaticParams.PlayerRageAreaEffectParams.FieldSizes[nextLevel];

            currentFieldSize = currentLevel < 0 ? 0 : currentFieldSize;
            currentEffectTime = currentLevel < 0 ? 0 : currentEffectTime;

            // Dividing by FightTimeScale gives the time as shown, matching the current effect time
            // above.
            float nextEffectTime = StaticParams.PlayerRageAreaEffectParams.EffectTime[nextLevel] / StaticParams.FightTimeScale;

            // Twelve arguments: three identical pairs of boost and boost change, then field size,
            // effect time and uses, each with its change.
            return string.Format(
                    LocalizationProvider.GetLocalization(this.Description),
                    (currentLevel < 0 ? 0 : durabilityIncrease).GetColorText(string.Empty, "%", "teal"),
                    (durabilityIncreaseNextLevel - durabilityIncrease).GetGreenText("+", "%"),
                    (currentLevel < 0 ? 0 : durabilityIncrease).GetColorText(string.Empty, "%", "teal"),
                    (durabilityIncreaseNextLevel - durabilityIncrease).GetGreenText("+", "%"),
                    (currentLevel < 0 ? 0 : durabilityIncrease).GetColorText(string.Empty, "%", "teal"),
                    (durabilityIncreaseNextLevel - durabilityIncrease).GetGreenText("+", "%"),
                    currentFieldSize.GetColorText(),
                    (nextFieldSize - currentFieldSize).GetGreenText("+", string.Empty),
                    currentEffectTime.GetColorText(),
                    (nextEffectTime - currentEffectTime).GetGreenText("+", string.Empty),
                    attackCount.GetColorText(),
                    (nextAttackCount - attackCount).GetGreenText("+", string.Empty));            
        }
    }
}
