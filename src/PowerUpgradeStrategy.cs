/*
 * Power upgrade for a unit, where each level adds PowerIncStep to Power and HealthIncStep to max
 * health. Only money buys it, since the star price is zero. Until PowerMaxLevel, the level text
 * also shows the gain in health and DPS from the next step.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class PowerUpgradeStrategy : UnitUpgradeStrategyBase
{
	
	public override void Calculate(Unit unit)
	{
		// Each call adds Level steps again, so running it twice on one unit counts the upgrade
		// twice.
		unit.Power += Level * unit.PowerIncStep;
		unit.SetMaxHealth(unit.Health + Level * unit.HealthIncStep);
	}

	public override string GetPatamsValue(Unit unit)
	{
		if (IsMaxLevel(unit))
		{
			return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.PowerMaxLevel);
		}
		else
		{
			// The DPS gain is next-step power times Weapon over kick time, minus GetDamageInfo
			// over kick time. For a Healer only the first term is negated.
			return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.PowerMaxLevel) +
				string.Format("\n{0}: <color=green>+{1}</color>\n{2}: <color=green>+{3}</color>",
			             LocalizationProvider.GetLocalization(LocalizationConstants.Health),
			             unit.HealthIncStep,
			             LocalizationProvider.GetLocalization(LocalizationConstants.Dps),
			             Math.Round((unit.Power + unit.PowerIncStep) * unit.Weapon * (unit is Healer ? -1 : 1) / 
				                       unit.GetKickRealTime() - unit.GetDamageInfo() / unit.GetKickRealTime(), 2));
		}
	}

	protected override void IncreasePrice(Unit unit)
	{
		// Example: StartPrice 100, Level 2, koef 1 and three strategies give (int)(100·8) / 3 =
		// 266 after integer division.
		Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.PowerPriceIncKoef) / unit.UpgradeStrategies.Length;
	}

	public override bool CanUpgrade(Unit unit, int money, int stars)
	{
		return money >= Price && Level < unit.PowerMaxLevel;
	}

	protected override void InitInternal(Unit unit)
	{
		StartPrice = unit.PowerStartPrice;
		IncreasePrice(unit);
	}

	public override bool IsMaxLevel(Unit unit)
	{
		return Level >= unit.PowerMaxLevel;
	}

	public override int GetStarPrice(Unit unit)
	{
		return 0;
	}
}
