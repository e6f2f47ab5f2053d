/*
 * Contract for moving between menus, where boolean Can queries report whether a move is allowed
 * and Open, Close and Switch methods perform it. Enemy info, history, in-app and settings can also
 * be closed.
 */
namespace Assets.Scripts
{
	public interface IMenuSwithcer
	{
		bool CanOpenEnemyInfo();
		bool CanOpenHistory();
		bool CanOpenInApp();
		bool CanOpenMoreGames();
		bool CanOpenSettings();
		bool CanStartBattle();
		bool CanSwitchStateToUpgradePanel();
		void CloseEnemyInfo();
		void CloseHistory();
		void CloseInApp();
		void CloseSettings();
		void OpenEnemyInfo();
		void OpenHistory();
		void OpenInApp();
		void OpenMainMenu();
		void OpenMoreGames();
		void OpenSettings();
		void OpenUpgradeMenu();
		void SwitchStateToUpgradePage();
		void SwitchStateToUpgradePanel();
	}
}
