/*
 * Abstract per-unit upgrade that holds the current Level, while subclasses supply level caps,
 * money and star prices, and stat effects against a Unit. Init sets the level first and then lets
 * the subclass set up its prices.
 */
using UnityEngine;

namespace Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies
{
	[System.Serializable]
	public abstract class UnitUpgradeStrategyBase : UpgradeStrategyBase
	{
		public int Level;

		public abstract void Calculate(Unit unit);

		public abstract string GetPatamsValue(Unit unit);
		
		protected abstract void IncreasePrice(Unit unit);

		public abstract bool CanUpgrade(Unit unit, int money, int stars);

		protected abstract void InitInternal(Unit unit);

		public abstract bool IsMaxLevel(Unit unit);
		
		public abstract int GetStarPrice(Unit selectedUnit);

		public void Upgrade(Unit unit)
		{
			// The increment runs before IncreasePrice, so the new price is computed from the
			// raised level.
			Level++;
                       IncreasePrice(unit);
		}

		public void Init(int level, Unit unit)
		{
			Level = level;
			InitInternal(unit);
		}
	}
}
