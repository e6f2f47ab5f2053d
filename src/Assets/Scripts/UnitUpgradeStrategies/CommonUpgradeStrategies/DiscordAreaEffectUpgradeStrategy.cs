/*
 * Prices, buys and describes levels of a discord area effect, with the level kept in the
 * Repository. It has no strength table, so its value and its description come from FieldSizes and
 * EffectTime in StaticParams.DiscordAreaEffectParams. Its use count equals the level itself.
 * Upgrade charges the current-level price before saving the incremented level.
 */
namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
    using System;

    using Assets.Scripts.Repository;
    using Assets.Scripts.UI;

    using UnityEngine;

    [Serializable]
    public class DiscordAreaEffectUpgradeStrategy : CommonUpgradeStrategyBase
    {
        /// <summary>
        /// The static helper returns the level without adding this constant; since it is 0, the
        /// result is the same.
        /// </summary>
        public const int AttackCount = 0;
        
        public override void InitCurrentValue()
        {
        }

        public override int GetUpgradePrice()
        {
            var level = this.GetCurrentLevel();
            // Same doubling formula as the other common strategies: start 90 at level 1 gives 90 *
            // 4 / 3 = 120.
            return (int)(this.StartPrice * Math.Pow(2, level + 1) / 3);
        }

        public override int GetCurrentLevel()
        {
            return Repository.GetDiscordAreaEffectLevel();
        }

        /// <summary>
        /// Discord has no strength table, so its value is the width of the zone at the saved level.
        /// </summary>
        public override float GetCurrentValue()
        {
            return StaticParams.DiscordAreaEffectParams.FieldSizes[this.GetCurrentLevel()];
        }

        public override float GetNextValue()
        {
            return StaticParams.DiscordAreaEffectParams.FieldSizes[this.GetCurrentLevel() + 1];
        }

        public override int GetAttackCount(int? level = null)
        {
            return GetAttackCount_Statick(level);            
        }

        public static int GetAttackCount_Statick(int? level = null)
        {
            if (!level.HasValue)
            {
                // With no level passed, the saved level is the use count, so level 4 gives 4 uses.
                return Repository.GetDiscordAreaEffectLevel();
            }

            return level.Value;
        }

        public override bool IsNotMaxLevel()
        {
            var level = this.GetCurrentLevel();
            return level < this.MaxLevel;
        }

        public override void Upgrade()
        {
            int price = this.GetUpgradePrice();
            // The price is taken before the level is saved, so it is the current-level price; the
            // balance is not checked here.
            Repository.SaveMoney(Repository.GetMoney() - price);
            Repository.SaveDiscordAreaEffectLevel(this.GetCurrentLevel() + 1);
        }

        public override string GetDescription()
        {
            int currentLevel = this.GetCurrentLevel();

            // Level 0 shows zero uses.
            var attackCount = currentLevel == 0 ? 0 : this.GetAttackCount(currentLevel);

            // The max-level template takes three values: field size, scaled effect time and uses,
            // all in the default color.
            if (this.GetCurrentLevel() == this.MaxLevel)
            {
                return string.Format(
                    LocalizationProvider.GetLocalization(this.MaxLevelDescription),
                    StaticParams.DiscordAreaEffectParams.FieldSizes[currentLevel].GetColorText(),
                    (StaticParams.DiscordAreaEffectParams.EffectTime[currentLevel] / StaticParams.FightTimeScale).GetColorText(),
                    attackCount.GetColorText());
            }

            int nextLevel = this.GetCurrentLevel() + 1;
            // Uses equal the level, so the change always shows as +1, including from level 0 to 1.
            var nextAttackCount = this.GetAttackCount(nextLevel);

            float currentFieldSize = currentLevel < 0 ? 0 : StaticParams.DiscordAreaEffectParams.FieldSizes[currentLevel];
            // Effect time is divided by FightTimeScale for display; a negative level shows 0.
            float currentEffectTime = currentLevel < 0 ? 0 : StaticParams.DiscordAreaEffectParams.EffectTime[currentLevel] / StaticParams.FightTimeScale;

            float nextFieldSize = StaticParams.DiscordAreaEffectParams.FieldSizes[nextLevel];
            float nextEffectTime = StaticParams.DiscordAreaEffectParams.EffectTime[nextLevel] / StaticParams.FightTimeScale;

            // Six template arguments in order: field size, time and uses, each followed by its
            // change to the next level.
            return string.Format(
                    LocalizationProvider.GetLocalization(this.Description),
                    currentFieldSize.GetColorText(),
                    (nextFieldSize - currentFieldSize).GetGreenText("+", string.Empty),
                    currentEffectTime.GetColorText(),
                    (nextEffectTime - currentEffectTime).GetGreenText("+", string.Empty),
                    attackCount.GetColorText(),
                    (nextAttackCount - attackCount).GetGreenText("+", string.Empty));            
        }
    }
}
