/*
 * Cuts a unit's cooldown by a fraction of itself per level and prices cooldown upgrades in money
 * only. The static Calculate overload gives the same reduction from plain numbers.
 */
using UnityEngine;
using System;
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class CooldownUpgradeStrategy : UnitUpgradeStrategyBase
{
    public override void Calculate(Unit unit)
    {
        // The reduction is linear in Level: a step of 0.05 at level 3 leaves 85 percent of the
        // cooldown. Level times step reaching 1 would bring it to zero or below.
        unit.CooldownTime -= unit.CooldownTime * (Level * unit.CooldownIncStep);
    }

    public static float Calculate(float cooldownTime, int level, float cooldownKoef)
    {
        return cooldownTime - cooldownTime * (level * cooldownKoef);
    }

    public override string GetPatamsValue(Unit unit)
    {
        if (IsMaxLevel(unit))
        {
            return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.CooldownMaxLevel);
        }

        return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.CooldownMaxLevel) +
                string.Format("\nCooldown: <color=green>-{0}</color>.", System.Math.Round(((unit.CooldownIncStep * unit.CooldownMaxTime)/StaticParams.FightTimeScale), 2));
    }

    protected override void IncreasePrice(Unit unit)
    {
        // Doubling per level; the cast comes before the integer division by the number of
        // strategies.
        Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.PowerPriceIncKoef) / unit.UpgradeStrategies.Length;
    }

    public override bool CanUpgrade(Unit unit, int money, int stars)
    {
        // No star cost: only money and the level cap are checked.
        return money >= Price && Level < unit.CooldownMaxLevel;
    }

    protected override void InitInternal(Unit unit)
    {
        StartPrice = unit.CooldownStartPrice;
        IncreasePrice(unit);
    }

    public override bool IsMaxLevel(Unit unit)
    {
        return this.Level >= unit.CooldownMaxLevel;
    }

    public override int GetStarPrice(Unit unit)
    {
        return 0;
    }
}
