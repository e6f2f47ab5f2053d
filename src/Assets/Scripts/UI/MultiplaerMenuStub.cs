/*
 * Gives code that works through IMenu an object to call where no menu exists, with one shared
 * instance, so a value that one caller sets on it is the value every other caller reads.
 */
namespace Assets.Scripts.UI
{
    /// <summary>
    /// IMenu for scenes without a Menu, as MultipalerMenuSwithcerStub is for IMenuSwithcer: it
    /// keeps only UpgradePanelOpened, and every other call does nothing.
    /// </summary>
    public class MultiplaerMenuStub : IMenu
    {
        private static MultiplaerMenuStub _instance;

        public static MultiplaerMenuStub GetInstance()
        {
            // The ?? assignment builds the object only while _instance is still null, and
            // _instance is assigned nowhere else, so every later call returns that same object for
            // the rest of the run.
            return _instance ?? (_instance = new MultiplaerMenuStub());
        }

        /// <summary>
        /// Starts false; the stub only stores the value and hands it back, so a read gives whatever
        /// a caller last set, and nothing else changes with it.
        /// </summary>
        public bool UpgradePanelOpened { get; set; }

        public void CloseApplication()
        {
        }

        public void OpenMoreGames()
        {
        }

        public void OpenSettings()
        {
        }

        public void DecreaseLevel()
        {
        }

        public void IncreaseLevel()
        {
        }

        public void OpenInApp()
        {
        }

        public void MainMenu()
        {
        }

        public void SubMenu()
        {
        }

        public void ShowLeaderboard()
        {
        }

        public void SelectBad()
        {
        }

        public void SelectGood()
        {
        }

        public void ExecuteUpgrade()
        {
        }

        public void OpenEnemyInfo()
        {
        }

        public void UpdateMusicVolume()
        {
        }

        public void OpenHistory()
        {
        }

        public void SetDailyRewardHidden()
        {
        }

        public void ShowScoreIncUpgradePanel()
        {
        }

        public void StartBattle()
        {
        }

        public void HideLoading()
        {
        }

        public void StatFadeInAfterLoadLevel()
        {
        }
    }
}
