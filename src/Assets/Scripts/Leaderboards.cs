/*
 * Supplies leaderboard id strings and reports the player's accumulated fight time through Unity's
 * Social API.
 */
using Assets.Scripts.Repository;
using UnityEngine;

namespace Assets.Scripts
{
	public class Leaderboards
	{
		public static string GetHighScore()
		{
			return "YOUR_HIGH_SCORE_LEADERBOARD_ID";
		}

		public static string GetFastest()
		{
			return "YOUR_FASTEST_LEADERBOARD_ID";
		}

		public static string GetLongest()
		{
			return "YOUR_LONGEST_LEADERBOARD_ID";
		}

		public static string GetTimeInFights()
		{
			return "YOUR_TIME_IN_FIGHTS_LEADERBOARD_ID";
		}

		public static void ReportTimeInFights()
		{
			// Adds the whole time since the current level loaded, so calling this more than once
			// per level counts that time again.
			var timeInFight = Time.timeSinceLevelLoad;
			var repositoryTimeInFights = Repository.Repository.GetTimeInFights();
			var timeInFights = repositoryTimeInFights + timeInFight;
			Repository.Repository.SetTimeInFights(timeInFights);
			// Reported in milliseconds, so 12.5 stored seconds becomes 12500; the callback's
			// result is ignored.
			Social.ReportScore((long)(timeInFights*1000), GetTimeInFights(), (bool b) => { });	
		}
	}
}
