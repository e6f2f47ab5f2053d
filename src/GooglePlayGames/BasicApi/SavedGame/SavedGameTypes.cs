/*
 * Contracts for cloud saved games: a client that opens a named save with automatic or manual
 * conflict handling, reads data, commits updates, lists saves, deletes a save and shows a
 * selection UI. Results arrive asynchronously through callbacks that carry a request status and a
 * payload.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// Receives both conflicting versions, each as metadata plus bytes, along with a resolver whose
	/// ChooseMetadata takes the chosen metadata.
	/// </summary>
	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

	/// <summary>
	/// UseLongestPlaytime is zero, so it is the default strategy value.
	/// </summary>
	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime = 0,
		UseOriginal = 1,
		UseUnmerged = 2
	}

	public interface IConflictResolver
	{
		void ChooseMetadata(ISavedGameMetadata chosenMetadata);
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
		void Delete(ISavedGameMetadata metadata);
	}

	/// <summary>
	/// Only descriptive metadata lives here; the save bytes are read through ReadBinaryData and
	/// written through CommitUpdate.
	/// </summary>
	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		string CoverImageURL { get; }
		TimeSpan TotalTimePlayed { get; }
		DateTime LastModifiedTimestamp { get; }
	}
}
