namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>
	/// Callback type that receives a turn-based match together with an auto-launch flag.
	/// </summary>
	public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
