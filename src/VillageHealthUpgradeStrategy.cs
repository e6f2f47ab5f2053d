/*
 * Sets the maximum health of the player's main unit from a level saved in the Repository, growing
 * it by 30 percent per level, compounded. InitCurrentValue applies the current value. After
 * Upgrade saves a new level, the unit keeps its old maximum until InitCurrentValue runs again.
 * GetDescription shows the current health and the gain at the next level.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;

public class VillageHealthUpgradeStrategy : CommonUpgradeStrategyBase
{
    public override void InitCurrentValue()
    {
        GameScope.GetPlayerMainUnit().SetMaxHealth(GetCurrentValue());
    }

    public override float GetCurrentValue()
    {
        int currentLevel = GetCurrentLevel();
        return GetVillageHealth(StaticParams.VillageStartHealth, currentLevel);
    }

    private static float GetVillageHealth(float health, int level)
    {
        // Compounds per level: a base of 100 gives 130 at level 1 and 169 at level 2. Level 0 or
        // below returns the base unchanged.
        for (int i = 1; i <= level; i++)
        {
            health *= 1.3f;
        }
        return health;
    }

    public override float GetNextValue()
    {
        int nextLevel = GetCurrentLevel() + 1;
        return GetVillageHealth(StaticParams.VillageStartHealth, nextLevel);
    }

    public override int GetUpgradePrice()
    {
        var level = GetCurrentLevel();
        // Doubling price from the current level: start 150 at level 0 gives 150 * 2 / 3 = 100.
        return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
    }

    public override int GetCurrentLevel()
    {
        return Repository.GetVillageHealthLevel();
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
        var level = GetCurrentLevel();
        return level < MaxLevel;
    }

    public override void Upgrade()
    {
        int price = GetUpgradePrice();
        // The current-level price is deducted with no balance check before the level is saved.
        Repository.SaveMoney(Repository.GetMoney() - price);
        Repository.SaveVillageHealthLevel(GetCurrentLevel() + 1);
    }

    public override string GetDescription()
    {
        int currentLevel = GetCurrentLevel();
        float durabilityIncrease = GetVillageHealth(StaticParams.VillageStartHealth, currentLevel);

        // At max level only the current health fills the template.
        if (GetCurrentLevel() == MaxLevel)
        {
            return string.Format(
                    LocalizationProvider.GetLocalization(MaxLevelDescription),
                    durabilityIncrease.GetColorText());
        }

        int nextLevel = GetCurrentLevel() + 1;
        float durabilityIncreaseNextLevel = GetVillageHealth(StaticParams.VillageStartHealth, nextLevel);

        // Two arguments: the current health and its gain at the next level.
        return string.Format(
                LocalizationProvider.GetLocalization(Description),
                durabilityIncrease.GetColorText(),
                (durabilityIncreaseNextLevel - durabilityIncrease).GetGreenText("+", string.Empty));
    }
}
