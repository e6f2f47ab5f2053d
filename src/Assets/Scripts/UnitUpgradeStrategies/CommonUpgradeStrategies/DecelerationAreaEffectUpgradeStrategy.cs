/*
 * Prices, buys and describes levels of a slowing area effect whose level is kept in the
 * Repository, not in the object. Every getter re-reads the saved level and indexes the Values,
 * FieldSizes and EffectTime tables in StaticParams.DeacelerationAreaEffectParams. Upgrade takes
 * the price from the saved money and then saves the level plus one. GetDescription fills a
 * localized template with current figures and their change at the next level. The static
 * attack-count helper computes uses without an instance.
 */
namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
    using System;

    using Assets.Scripts.Repository;
    using Assets.Scripts.UI;

    using UnityEngine;

    [Serializable]
    public class DecelerationAreaEffectUpgradeStrategy : CommonUpgradeStrategyBase
    {
        /// <summary>
        /// Base number of uses; the level is added on top, so level 3 gives 5.
        /// </summary>
        public const int AttackCount = 2;
        
        public override void InitCurrentValue()
        {
        }

        public override int GetUpgradePrice()
        {
            var level = this.GetCurrentLevel();
            // Doubles per level and is truncated. With start 90, level 0 gives 90 * 2 / 3 = 60 and
            // level 2 gives 90 * 8 / 3 = 240.
            return (int)(this.StartPrice * Math.Pow(2, level + 1) / 3);
        }

        public override int GetCurrentLevel()
        {
            return Repository.GetDecelerationAreaEffectLevel();
        }

        /// <summary>
        /// The speed factor inside the zone at the saved level; 1 at level 0.
        /// </summary>
        public override float GetCurrentValue()
        {
            return StaticParams.DeacelerationAreaEffectParams.Values[this.GetCurrentLevel()];
        }

        public override float GetNextValue()
        {
            // Indexes one past the saved level, so the table needs an entry beyond the current
            // level.
            return StaticParams.DeacelerationAreaEffectParams.Values[this.GetCurrentLevel() + 1];
        }

        public override int GetAttackCount(int? level = null)
        {
            return GetAttackCount_Statick(level);            
        }

        public static int GetAttackCount_Statick(int? level = null)
        {
            // With no level passed, the saved level is used instead.
            if (!level.HasValue)
            {
                return AttackCount + Repository.GetDecelerationAreaEffectLevel();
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
            // No balance check is made here, so the caller must confirm the player can pay.
            Repository.SaveMoney(Repository.GetMoney() - price);
            // The price is read first because GetUpgradePrice reads the saved level; reading it
            // after this save would charge the next level's price.
            Repository.SaveDecelerationAreaEffectLevel(this.GetCurrentLevel() + 1);
        }

        public override string GetDescription()
        {
            int currentLevel = this.GetCurrentLevel();

            // Values holds a speed factor, so a factor of 0.7 shows as a 30 percent decrease. A
            // negative level shows 0.
            float speedDecrease = currentLevel < 0 ? 0 : (1 - StaticParams.DeacelerationAreaEffectParams.Values[currentLevel]) * 100;
            float currentFieldSize = currentLevel < 0 ? 0 : StaticParams.DeacelerationAreaEffectParams.FieldSizes[currentLevel];
            // Dividing by FightTimeScale converts the table time into the time shown to the
            // player.
            float currentEffectTime = currentLevel < 0 ? 0 : StaticParams.DeacelerationAreaEffectParams.EffectTime[currentLevel] / StaticParams.FightTimeScale;
            // Level 0 shows zero uses rather than the base count of 2.
            var attackCount = currentLevel == 0 ? 0 : this.GetAttackCount(currentLevel);

            // At max level there is no next entry to compare, so only current figures fill the
            // max-level template.
            if (currentLevel == this.MaxLevel)
            {
                return string.Format(
                    LocalizationProvider.GetLocalization(this.MaxLevelDescription),
                    speedDecrease.GetGreenText(string.Empty, "%"),
                    currentFieldSize.GetGreenText(),
                    currentEffectTime.GetGreenText(),
                    attackCount.GetGreenText());
            }

            int nextLevel = currentLevel + 1;
            // At level 0 the next count is 2 + 1 = 3 while the shown count is 0, so the change
            // reads +3; after that each level adds 1.
            var nextAttackCount = this.GetAttackCount(nextLevel);

            float speedDecreaseNextLevel = (1 - StaticParams.DeacelerationAreaEffectParams.Values[nextLevel]) * 100;
            float nextFieldSize = StaticParams.DeacelerationAreaEffectParams.FieldSizes[nextLevel];

            currentFieldSize = currentLevel < 0 ? 0 : currentFieldSize;
            currentEffectTime = currentLevel < 0 ? 0 : currentEffectTime;

            float nextEffectTime = StaticParams.DeacelerationAreaEffectParams.EffectTime[nextLevel] / StaticParams.FightTimeScale;

            // Eight template arguments in order: speed decrease and its change, field size and its
            // change, effect time and its change, uses and their change. The minus sign is dropped
            // when the current decrease is zero.
            return string.Format(
                    LocalizationProvider.GetLocalization(this.Description),
                    speedDecrease.GetColorText(speedDecrease == 0 ? string.Empty : "-", "%", "teal"),
                    (speedDecreaseNextLevel - speedDecrease).GetGreenText("-", "%"),
                    currentFieldSize.GetColorText(),
                    (nextFieldSize - currentFieldSize).GetGreenText("+", string.Empty),
                    currentEffectTime.GetColorText(),
                    (nextEffectTime - currentEffectTime).GetGreenText("+", string.Empty),
                    attackCount.GetColorText(),
                    (nextAttackCount - attackCount).GetGreenText("+", string.Empty));            
        }
    }
}
