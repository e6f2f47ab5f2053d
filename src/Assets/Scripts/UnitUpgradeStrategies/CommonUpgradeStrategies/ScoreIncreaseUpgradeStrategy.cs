/*
 * Shortens the interval between score gains as a level saved in the Repository rises. It also
 * exposes per-level values read from arrays. InitCurrentValue pushes the current interval into
 * GameScope. GetDescription converts the interval into gains per minute and pairs it with the
 * MaxMoneyByLevel entries for the current and next level. MaxMoneyByLevel must therefore be
 * filled, with an entry for every level up to MaxLevel, before a description is built.
 */
namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
    using System;

    using Assets.Scripts.Repository;
    using Assets.Scripts.UI;

    using UnityEngine;

    [Serializable]
    public class ScoreIncreaseUpgradeStrategy : CommonUpgradeStrategyBase
    {
        [HideInInspector]
        public int[] MoneyByAds = { 10, 20, 30, 45, 60, 80, 120, 180, 280, 400,600 };
        /// <summary>
        /// Not initialized here; it must be set before GetDescription or GetMaxMoneyValue reads it.
        /// </summary>
        public int[] MaxMoneyByLevel;

        public override void InitCurrentValue()
        {
            this.GameScope.SetScoreIncreaseTime(this.GetCurrentValue());
        }

        public override float GetCurrentValue()
        {
            int currentLevel = this.GetCurrentLevel();
            return GetScoreIncreaseTime(StaticParams.ScoreIncreaseTime, currentLevel);
        }

        public int GetScoreByAds()
        { 
            int currentLevel = this.GetCurrentLevel();
            return this.MoneyByAds[currentLevel];
        }

        private static float GetScoreIncreaseTime(float scoreIncreaseTime, int level)
        {
            // Each level removes 9.5 percent of the base interval, linearly rather than
            // compounding. A base of 10 at level 2 gives 10 - 1.9 = 8.1. The result is positive
            // only below level 11.
            return scoreIncreaseTime - scoreIncreaseTime * level * 0.095f;
        }

        public override float GetNextValue()
        {
            int nextLevel = this.GetCurrentLevel() + 1;
            return GetScoreIncreaseTime(StaticParams.ScoreIncreaseTime, nextLevel);
        }

        public override int GetUpgradePrice()
        {
            var level = this.GetCurrentLevel();
            return (int)(this.StartPrice * Math.Pow(2, level + 1) / 3);
        }

        public override int GetCurrentLevel()
        {
            return Repository.GetScoreIncreaseLevel();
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
            Repository.SaveMoney(Repository.GetMoney() - price);
            Repository.SaveScoreIncreaseLevel(this.GetCurrentLevel() + 1);
        }

        /// <summary>
        /// Indexes a caller-supplied array by the saved level.
        /// </summary>
        public int GetMaxMoneyValue(int[] maxMoneyByLevel)
        {
            return maxMoneyByLevel[this.GetCurrentLevel()];
        }
        public int GetMaxPotatoBufferValue(int[]potatoBufferUnitByLevel)
        {
            return potatoBufferUnitByLevel[this.GetCurrentLevel()];
        }
        /// <summary>
        /// Takes an explicit level, so GetDescription can read the next level's entry.
        /// </summary>
        private int GetMaxMoneyValue(int[] maxMoneyByLevel, int level)
        {
            return maxMoneyByLevel[level];
        }

        public override string GetDescription()
        {

            int currentLevel = this.GetCurrentLevel();
            int currentMaxMoneyValue = this.GetMaxMoneyValue(this.MaxMoneyByLevel, currentLevel);
            float currentScoreDecrement = this.GetCurrentValue();
            // FightTimeScale divided by the interval, times 60, gives gains per minute; scale 1
            // and interval 8.1 give about 7.4.
            float currentScoreByMinute = StaticParams.FightTimeScale / currentScoreDecrement * 60;

            // At max level there is no next entry, so only current figures are shown.
            if (this.GetCurrentLevel() == this.MaxLevel)
            {
                return string.Format(
                        LocalizationProvider.GetLocalization(this.MaxLevelDescription),
                        currentScoreByMinute.GetColorText(),
                        currentMaxMoneyValue.GetGreenText());
            }

            int nextMaxMoneyValue = this.GetMaxMoneyValue(this.MaxMoneyByLevel, currentLevel + 1);
            float nextScoreDecrement = this.GetNextValue();
            float nextScoreByMinute = StaticParams.FightTimeScale / nextScoreDecrement * 60;

            // Four arguments: rate per minute and its change, then the money cap and its change.
            return string.Format(
                    LocalizationProvider.GetLocalization(this.Description),
                    currentScoreByMinute.GetColorText(),
                    (nextScoreByMinute - currentScoreByMinute).GetGreenText("+", string.Empty),
                    currentMaxMoneyValue.GetColorText(),
                    (nextMaxMoneyValue - currentMaxMoneyValue).GetGreenText("+", string.Empty));            
        }
    }
}
