/*
 * Serializable save snapshot that records each unit by name, with every upgrade strategy's name
 * and level.
 */
using System;

[Serializable]
public struct SaveModel
{
	public UnitModel[] Units;

	[Serializable]
	public struct UnitModel
	{
		public string Name;
		public UpdateStrategyModel[] UpdateStrategies;
	}

	[Serializable]
	public struct UpdateStrategyModel
	{
		public string Name;
		public int Level;
	}
}
