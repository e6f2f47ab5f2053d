/*
 * Implements IMenuSwithcer with every Can check returning true and every Open, Close and Switch
 * method empty, so callers written against the interface run without any menu state being tracked.
 */
namespace Assets.Scripts
{
	public class MultipalerMenuSwithcerStub : IMenuSwithcer
	{
		public bool CanOpenEnemyInfo()
		{
			return true;
		}

		public bool CanOpenHistory()
		{
			return true;
		}

		public bool CanOpenInApp()
		{
			return true;
		}

		public bool CanOpenMoreGames()
		{
			return true;
		}

		public bool CanOpenSettings()
		{
			return true;
		}

		public bool CanStartBattle()
		{
			return true;
		}

		public bool CanSwitchStateToUpgradePanel()
		{
			return true;
		}

		/// <summary>
		/// Closing does nothing, so unlike MenuSwithcer, opening the in-app panel never blocks a
		/// second one.
		/// </summary>
		public void CloseEnemyInfo()
		{
		}

		public void CloseHistory()
		{
		}

		public void CloseInApp()
		{
		}

		public void CloseSettings()
		{
		}

		public void OpenEnemyInfo()
		{
		}

		public void OpenHistory()
		{
		}

		public void OpenInApp()
		{
		}

		public void OpenMainMenu()
		{
		}

		public void OpenMoreGames()
		{
		}

		public void OpenSettings()
		{
		}

		public void OpenUpgradeMenu()
		{
		}

		public void SwitchStateToUpgradePage()
		{
		}

		public void SwitchStateToUpgradePanel()
		{
		}
	}
}
