/*
 * Internal platform hooks for the Play Games client: it builds the platform configuration and the
 * token client, and passes a raw API client pointer to fetch player stats and set popup gravity.
 * ReportProgress takes an id, a progress value and a completion callback.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
		TokenClient CreateTokenClient(bool reset);
		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
	}

	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
