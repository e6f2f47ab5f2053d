/*
 * Raises a unit's armor by a step per level and prices each armor level in both money and stars.
 * InitInternal copies the unit's start price and sets Price through IncreasePrice. CanUpgrade then
 * checks money and stars against Price and the per-level star table. Calculate adds the whole
 * Level-based bonus to the unit.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class ArmorUpgradeStrategy : UnitUpgradeStrategyBase
{
    public override void Calculate(Unit unit)
    {
        // Adds Level times ArmorIncStep to the current Armor, so calling it twice on the same unit
        // adds the bonus twice.
        unit.Armor = unit.Armor + Level * unit.ArmorIncStep;
    }

    public override string GetPatamsValue(Unit unit)
    {
        if (IsMaxLevel(unit))
        {
            return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.ArmorMaxLevel);
        }

        return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.ArmorMaxLevel) +
                "\n" +
                string.Format("{0}: <color=green>+{1}</color>.",
                                LocalizationProvider.GetLocalization(LocalizationConstants.Armor),
                                System.Math.Round(unit.ArmorIncStep, 2));

    }

    protected override void IncreasePrice(Unit unit)
    {
        // The cast applies before the integer division. For example, start 100, Level 1, koef 1.5
        // and three strategies give 100 * 4 * 1.5 = 600, and 600 / 3 = 200.
        Price = (int) (StartPrice * Math.Pow(2, Level+1)*unit.ArmorPriceIncKoef) / unit.UpgradeStrategies.Length;
    }

    public override bool CanUpgrade(Unit unit, int money, int stars)
    {
        // Stars must reach ArmorStarPrice[Level]. The Level check comes
        // first, so the array is never read at or past max level.
        return  money >= Price 
            &&  Level < unit.ArmorMaxLevel 
            &&  stars >= unit.ArmorStarPrice[Level];
    }

    protected override void InitInternal(Unit unit)
    {
        StartPrice = unit.ArmorStartPrice;
        IncreasePrice(unit);
    }

    public override bool IsMaxLevel(Unit unit)
    {
        return this.Level >= unit.ArmorMaxLevel;
    }

    public override int GetStarPrice(Unit unit)
    {
        // Level is the index with no bounds check, so this is only valid below ArmorMaxLevel.
        return unit.ArmorStarPrice[Level];
    }
}
