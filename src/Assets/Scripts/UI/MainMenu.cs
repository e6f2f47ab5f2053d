using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI
{
	/// <summary>
	/// UpgradePanelOpened is the only state here that callers can read and set.
	/// </summary>
	public interface IMenu
	{
		void CloseApplication();
		void OpenMoreGames();
		void OpenSettings();
		void DecreaseLevel();
		void IncreaseLevel();
		void OpenInApp();
		void MainMenu();
		void SubMenu();
		void ShowLeaderboard();
		void SelectBad();
		void SelectGood();
		bool UpgradePanelOpened { get; set; }
		void ExecuteUpgrade();
		void OpenEnemyInfo();
		void UpdateMusicVolume();
		void OpenHistory();
		void SetDailyRewardHidden();
		void ShowScoreIncUpgradePanel();
		void StartBattle();
		void HideLoading();
		void StatFadeInAfterLoadLevel();
	}

	/// <summary>
	/// Undefined is 0, so an unset Difficult is Undefined, not Min.
	/// </summary>
	public enum Difficult
	{
		Undefined = 0,
		Min = 1,
		Mediom = 2,
		Max = 3,
		/// <summary>
		/// The boss fight on the frontier level: a win there saves and pays the full stars, as Max.
		/// </summary>
		Boss = 3
	}
}
