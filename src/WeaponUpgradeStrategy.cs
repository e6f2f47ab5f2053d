/*
 * Weapon upgrade for a unit, where each level adds WeaponIncStep to Weapon. Buying a level needs
 * money and also stars, and the star cost is read per level from WeaponStarPrice. Until
 * WeaponMaxLevel, the level text also shows the next level's DPS gain.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;

[Serializable]
public class WeaponUpgradeStrategy : UnitUpgradeStrategyBase
{
	public override void Calculate(Unit unit)
	{
		unit.Weapon += Level * unit.WeaponIncStep;
	}

	public override string GetPatamsValue(Unit unit)
	{
		if (IsMaxLevel(unit))
		{
			return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.WeaponMaxLevel);
		}
		else
		{
			return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.WeaponMaxLevel) +
				   string.Format("\n{0}: <color=green>+{1}</color>.",
					   LocalizationProvider.GetLocalization(LocalizationConstants.Dps),
					   Math.Round(unit.Power * (unit.Weapon + unit.WeaponIncStep) / unit.GetKickRealTime() - unit.GetDamageInfo() / unit.GetKickRealTime(), 2));
		}
	}

	protected override void IncreasePrice(Unit unit)
	{
		// Reads WeaponStartPrice directly, and InitInternal copies the same value into StartPrice.
		// Example: 40, Level 1, koef 1.5 and four strategies give (int)(40·4·1.5) / 4 = 60.
		Price = (int)(unit.WeaponStartPrice * Math.Pow(2, Level + 1) * unit.WeaponPriceIncKoef) / unit.UpgradeStrategies.Length;
	}

	public override bool CanUpgrade(Unit unit, int money, int stars)
	{
		// WeaponStarPrice is indexed by the current level, so it needs one entry per level below
		// the cap. Short-circuiting skips the lookup when money is short or the level is already
		// maxed.
		return money >= Price && Level < unit.WeaponMaxLevel && stars >= unit.WeaponStarPrice[Level];
	}

	protected override void InitInternal(Unit unit)
	{
		StartPrice = unit.WeaponStartPrice;
		IncreasePrice(unit);
	}

	public override bool IsMaxLevel(Unit unit)
	{
		return Level >= unit.WeaponMaxLevel;
	}

	public override int GetStarPrice(Unit unit)
	{
		return unit.WeaponStarPrice[Level];
	}
}
