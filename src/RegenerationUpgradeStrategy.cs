/*
 * Regeneration upgrade for a unit: Calculate scales Regeneration by RegenerationKoef per level,
 * two percent at its initial value. Money alone buys levels up to RegenerationMaxLevel, since the
 * star price is zero, and the price doubles with each level.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class RegenerationUpgradeStrategy : UnitUpgradeStrategyBase
{

	public float RegenerationKoef=0.02f;
	
	public override void Calculate(Unit unit)
	{
		// Example: Regeneration 5, Level 3 and koef 0.02 give 5 + 5·3·0.02 = 5.3, and a repeated
		// call compounds on that result.
		unit.Regeneration = unit.Regeneration + unit.Regeneration * Level * RegenerationKoef;
	}

	public override string GetPatamsValue(Unit unit)
	{
		if (IsMaxLevel(unit))
		{
			return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.RegenerationMaxLevel);
		}
		else
		{
			return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.RegenerationMaxLevel) +
				string.Format("\n{0}: <color=green>+{1}</color>.",
					LocalizationProvider.GetLocalization(LocalizationConstants.Regeneration),
					Math.Round(unit.RegenerationIncStep, 2));
		}
	}

	protected override void IncreasePrice(Unit unit)
	{
		// Example: StartPrice 50, Level 0, koef 1 and two strategies give (int)(50·2) / 2 = 50.
		Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.RegenerationPriceIncKoef) / unit.UpgradeStrategies.Length;
	}

	public override bool CanUpgrade(Unit unit, int money, int stars)
	{
		return money >= Price && Level < unit.RegenerationMaxLevel;
	}

	protected override void InitInternal(Unit unit)
	{
		StartPrice = unit.RegenerationStartPrice;
		IncreasePrice(unit);
	}

	public override bool IsMaxLevel(Unit unit)
	{
		return Level >= unit.RegenerationMaxLevel;
	}

	public override int GetStarPrice(Unit unit)
	{
		return 0;
	}
}
