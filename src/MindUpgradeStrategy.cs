/*
 * Raises a unit's Mind by a fixed step per level and prices these upgrades in money only, showing
 * the gain as healing per second.
 */
using UnityEngine;
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class MindUpgradeStrategy : UnitUpgradeStrategyBase
{
    public override void Calculate(Unit unit)
    {
        // Adds the whole Level-based bonus to the current Mind, so calling it twice adds it twice.
        unit.Mind = unit.Mind + Level * unit.MindIncStep;
    }

    public override string GetPatamsValue(Unit unit)
    {
        if (IsMaxLevel(unit))
        {
            return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.MindMaxLevel);
        }
        return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.MindMaxLevel) +
               string.Format("\n{0}: <color=green>+{1}</color>.", 
                                LocalizationProvider.GetLocalization(LocalizationConstants.HealingInSecOneLine),
                                System.Math.Round(unit.MindIncStep / unit.GetKickRealTime(), 2));
    }

    protected override void IncreasePrice(Unit unit)
    {
        // Doubling per level, scaled by MindPriceIncKoef, then integer-divided by the number of
        // strategies.
        Price = (int) (StartPrice * Math.Pow(2, Level + 1) * unit.MindPriceIncKoef) / unit.UpgradeStrategies.Length;
    }

    public override bool CanUpgrade(Unit unit, int money, int stars)
    {
        return  money >= Price && Level < unit.MindMaxLevel;
    }

    protected override void InitInternal(Unit unit)
    {
        StartPrice = unit.MindStartPrice;
        IncreasePrice(unit);
    }

    public override bool IsMaxLevel(Unit unit)
    {
        return this.Level >= unit.MindMaxLevel;
    }

    public override int GetStarPrice(Unit unit)
    {
        return 0;
    }
}
