/*
 * Adds a fixed Increase to a unit's ClipSize per level and prices these upgrades in money only.
 * The internal static Calculate applies the same rule to plain numbers.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class CreateQueueUpgradeStrategy : UnitUpgradeStrategyBase
{
    /// <summary>
    /// Amount added to ClipSize per level, also shown as the per-level gain.
    /// </summary>
    public int Increase = 1;

    public override void Calculate(Unit unit)
    {
        unit.ClipSize = unit.ClipSize + Level * Increase;
    }

    internal static int Calculate(int clipSize, int level, int increase)
    {
        return clipSize + level * increase;
    }

    public override string GetPatamsValue(Unit unit)
    {
        if (IsMaxLevel(unit))
        {
            return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.CreateUnitMaxLevel); 
        }

        return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.CreateUnitMaxLevel) +
                string.Format("\n{0}: <color=green>+{1}</color>.", LocalizationProvider.GetLocalization(LocalizationConstants.Queue), Increase);
    }

    protected override void IncreasePrice(Unit unit)
    {
        // Here the exponent also grows by CreateUnitPriceIncKoef times (Level - 1), and the base
        // is read from the unit rather than from StartPrice. For example, start 100, koef 0.5,
        // Level 1 and two strategies give 100 * 2^2 = 400, and 400 / 2 = 200.
        Price = (int)(unit.CreateUnitnStartPrice * Math.Pow(2, Level + 1 + unit.CreateUnitPriceIncKoef*(Level-1))) / unit.UpgradeStrategies.Length;
    }

    public override bool CanUpgrade(Unit unit, int money, int stars)
    {
        return money >= Price && Level < unit.CreateUnitMaxLevel;
    }

    protected override void InitInternal(Unit unit)
    {
        StartPrice = unit.CreateUnitnStartPrice;
        IncreasePrice(unit);
    }

    public override bool IsMaxLevel(Unit unit)
    {
        return this.Level >= unit.CreateUnitMaxLevel;
    }

    public override int GetStarPrice(Unit unit)
    {
        return 0;
    }
}
