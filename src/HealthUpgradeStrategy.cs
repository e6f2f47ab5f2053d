/*
 * Tracks a health upgrade level with no cap and no effect on the unit. Calculate and IncreasePrice
 * do nothing, so Price is never recomputed here.
 */
using System;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class HealthUpgradeStrategy : UnitUpgradeStrategyBase
{
    public override void Calculate(Unit unit)
    {
    }

    public override string GetPatamsValue(Unit unit)
    {
        return string.Format("{0}", Level);
    }

    protected override void IncreasePrice(Unit unit)
    {
    }

    public override bool CanUpgrade(Unit unit, int money, int stars)
    {
        // Only money is checked: there is no level limit and no star cost.
        return money >= Price;
    }

    protected override void InitInternal(Unit unit)
    {
        IncreasePrice(unit);
    }

    /// <summary>
    /// No level cap, as the summary says.
    /// </summary>
    public override bool IsMaxLevel(Unit unit)
    {
        return false;
    }

    public override int GetStarPrice(Unit unit)
    {
        return 0;
    }
}
