/*
 * Speeds up a unit's fight animation by a multiplier that grows by DexterityIncStep per level, and
 * prices these upgrades in money only. Calculate hands the multiplier to the unit. GetPatamsValue
 * asks the unit for attack speed and damage or healing rate at the next multiplier to show the
 * gain.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

internal class DexterityUpgradeStrategy : UnitUpgradeStrategyBase
{
    public override void Calculate(Unit unit)
    {
        unit.SetFightAnimationSpeed(GetDexterityCurrentLevel(unit));
    }

    private float GetDexterityCurrentLevel(Unit unit)
    {
        // Level 0 gives 1, the unchanged speed; a step of 0.1 at level 3 gives 1.3.
        return 1 + Level * unit.DexterityIncStep;
    }

    private float GetDexterityNextLevel(Unit unit)
    {
        return 1 + (Level + 1) * unit.DexterityIncStep;
    }

    public override string GetPatamsValue(Unit unit)
    {
        if (IsMaxLevel(unit))
        {
            return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.DexterityMaxLevel);
        }

        return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf),  Level, unit.DexterityMaxLevel) + 
                string.Format("\n{0}: <color=green>+{1}</color>",
                                LocalizationProvider.GetLocalization(LocalizationConstants.Hit_min),
                                System.Math.Round(unit.GetAttackSpeed(GetDexterityNextLevel(unit)) - unit.GetAttackSpeed(), 2)) +
                string.Format("\n{0}: <color=green>+{1}</color>", 
                                LocalizationProvider.GetLocalization(unit is Healer ? LocalizationConstants.HealingInSecOneLine : LocalizationConstants.Dps),
                                System.Math.Round(Math.Abs(unit.GetDamagePerRealSecond(GetDexterityNextLevel(unit)) - unit.GetDamagePerSecond()), 2));
    }

    protected override void IncreasePrice(Unit unit)
    {
        // Doubling per level, scaled by the unit's factor, then split by integer division across
        // its strategies.
        Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.DexterityPriceIncKoef) / unit.UpgradeStrategies.Length;
    }

    public override bool CanUpgrade(Unit unit, int money, int stars)
    {
        return money >= Price && Level < unit.DexterityMaxLevel;
    }

    protected override void InitInternal(Unit unit)
    {
        StartPrice = unit.DexterityStartPrice;
        IncreasePrice(unit);
    }

    public override bool IsMaxLevel(Unit unit)
    {
        return this.Level >= unit.DexterityMaxLevel;
    }

    public override int GetStarPrice(Unit unit)
    {
        return 0;
    }
}
