/// <summary>
/// Four compile-time leaderboard identifier constants, one each for best warriors, fastest victory,
/// time in battles and longest victorious battle. Because const values are copied into callers at
/// compile time, callers must be rebuilt after any change.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_the_best_warriors = "LEADERBOARD_ID_BEST_WARRIORS_PLACEHOLDER";
	public const string leaderboard_the_fastest_victory = "LEADERBOARD_ID_FASTEST_VICTORY_PLACEHOLDER";
	public const string leaderboard_time_in_battles = "LEADERBOARD_ID_TIME_IN_BATTLES_PLACEHOLDER";
	public const string leaderboard_the_longest_victorious_battle = "LEADERBOARD_ID_LONGEST_VICTORIOUS_BATTLE_PLACEHOLDER";
}
