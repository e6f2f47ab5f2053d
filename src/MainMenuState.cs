/// <summary>
/// Eight main-menu screens, with MainPage as zero and the default.
/// </summary>
internal enum MainMenuState
{
	MainPage = 0,
	UpgradePage = 1,
	UpgradePanel = 2,
	SettingsMenu = 3,
	InAppMenu = 4,
	History = 5,
	EnemyInfo = 6,
	MoreGames = 7
}
