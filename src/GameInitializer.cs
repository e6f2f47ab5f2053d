/*
 * On first launch, stores an upgrade for each unit listed in UnitsToUnlock and then marks the game
 * as initialized. It then checks whether stars were set up and logs any exception from that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Repository;
using Assets.Scripts.UnitUpgradeStrategies.UnitUpgradeStrategies;
using static SaveModel;
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
	public List<GameObject> UnitsToUnlock;

	public List<GameObject> AllGoodUnits;

	public GameInitializer()
	{
		UnitsToUnlock = new List<GameObject>();
	}

	// Use this for initialization
	void Awake ()
	{
		if (!Repository.IsGameInitialized())
		{
			foreach (var unitObject in UnitsToUnlock)
			{
				Repository.SaveUpgrade(unitObject.GetComponent<Unit>());
			}
			Repository.InitGame();

		}
		try
		{
			if (Repository.IsStarsInitialized())
			{
				return;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Subtracts the star cost of each level that the saved strategy of type T has reached: prices
	/// [1,2,3] at level 2 give stars - 3. First throws if the unit or the save lacks the strategy,
	/// and a level above the price array's length throws.
	/// </summary>
	private static int DecreaseStarsByStrategy<T>(Unit unit, KeyValuePair<string, UnitModel> savedUnit, int stars,
		int[] starPrice) where T : UnitUpgradeStrategyBase
	{
		if (starPrice.Any(p => p > 0))
		{
			var strategy = unit.UpgradeStrategies.First(s => s.GetComponent<T>()).GetComponent<T>();
			for (var i = 0; i < savedUnit.Value.UpdateStrategies.First(s => s.Name == strategy.Name).Level; i++)
			{
				stars = stars - starPrice[i];
			}
		}
		return stars;
	}
}
