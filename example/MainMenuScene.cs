/*
 * Builds the main menu scene. The canvas holds a main page and an upgrade page that MenuSwithcer
 * switches between through the canvas animator. Menu and GameInitializer sit on their own objects,
 * and a Chit panel edits the level parameters. Menu receives the buttons it toggles, the star
 * images, the panel prefabs it opens, and a loading panel with difficulty and continue buttons.
 * MaxMoneyByLevel is defined here and read by both fight scenes.
 */
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The scene MainMenu as its Unity scene would hold it.</summary>
    internal static class MainMenuScene
    {
        /// <summary>
        /// Eleven entries, indexed by level 0 to 10. The same array goes to the upgrade buttons
        /// here, to GameGood's scope and to the two-player scene.
        /// </summary>
        public static readonly int[] MaxMoneyByLevel = { 30, 45, 60, 80, 100, 130, 160, 200, 250, 300, 400 };

        public static void Build()
        {
            var canvas = Kit.Canvas();
            var mainPage = Kit.Ui("MainPage", canvas.transform);
            // The upgrade page starts inactive; the UpgradePage animator state turns it on and
            // hides the main page.
            var upgradePage = Kit.Ui("UpgradePage", canvas.transform).Inactive();
            // MenuSwithcer's Scene animator turns the pages.
            Kit.Animate(canvas.gameObject, true,
                Kit.State("MainPage", Kit.Clip("MainPage", 0.3f).Showing("MainPage", true).Showing("UpgradePage", false), ("MainMenuAnimationState", 0)),
                Kit.State("UpgradePage", Kit.Clip("UpgradePage", 0.3f).Showing("MainPage", false).Showing("UpgradePage", true), ("MainMenuAnimationState", 1)));

            var camera = Kit.Obj("Main Camera", null, 0, 0).Tagged("MainCamera");
            camera.Add<Camera>();
            // The switcher drives the canvas's animator through its Scene field.
            var switcher = camera.Add<MenuSwithcer>();
            switcher.Scene = canvas.gameObject;

            // The returned counters are kept so the AddMoney button can refresh the money display.
            var money = Panels.Counters(canvas);

            // Menu.Awake sets the single-player mode before GameInitializer.Awake unlocks the first units.
            var menuObject = Kit.Obj("Menu").Tagged("Menu");
            Kit.Music(menuObject, "MenuMusic");
            menuObject.Add<ScreenFader>();
            var menu = menuObject.Add<Menu>();
            menu.Canvas = canvas;
            // The sprites are named, so Show reports them by name when Menu puts one on a star
            // image.
            menu.GoldStar = new Sprite { name = "GoldStar" };
            menu.SilverStar = new Sprite { name = "SilverStar" };

            var initializer = Kit.Obj("GameInitializer").Add<GameInitializer>();
            // Only the first two player units are listed for unlocking; AllGoodUnits gets the
            // whole list.
            initializer.UnitsToUnlock.Add(Units.Player[0]);
            initializer.UnitsToUnlock.Add(Units.Player[1]);
            initializer.AllGoodUnits = Units.Player;

            var page = mainPage.transform;
            Kit.Button("StartBattle", page, "Battle", menu.StartBattle);
            menu.LevelUpButton = Kit.Button("LevelUp", page, "Up", menu.IncreaseLevel).gameObject;
            menu.LevelDownButton = Kit.Button("LevelDown", page, "Down", menu.DecreaseLevel).gameObject;
            menu.Stars = new[] { Kit.Picture("Star1", page), Kit.Picture("Star2", page), Kit.Picture("Star3", page) };
            menu.IsLevelPerfect = Kit.Ui("Perfect", page);
            menu.IsLevelNotPerfect = Kit.Ui("NotPerfect", page);
            var levelParams = Kit.Ui("Chit", canvas.transform).Add<Chit>();
            // Each field is shared: Menu and Chit get the same InputField.
            menu.LevelPointBySecInput = levelParams.LevelPointBySecInput = Kit.Field("LevelPointBySec", levelParams.transform);
            menu.LevelFuncShiftInput = levelParams.LevelFuncShiftInput = Kit.Field("LevelFuncShift", levelParams.transform);
            menu.LevelFuncLengthtInput = levelParams.LevelFuncLengthtInput = Kit.Field("LevelFuncLength", levelParams.transform);
            // Two actions in order: first add the money, then redraw the counter.
            Kit.Button("AddMoney", levelParams.transform, "+100000", levelParams.AddMoney, money.UpdateMoney);
            Kit.Button("SaveLevelPointBySec", levelParams.transform, "Save", levelParams.SetLevelPointBySec);
            Kit.Button("SaveLevelFuncShift", levelParams.transform, "Save", levelParams.SetLevelFuncShift);
            Kit.Button("SaveLevelFuncLength", levelParams.transform, "Save", levelParams.SetLevelFuncLength);
            Kit.Button("Settings", page, "Settings", menu.OpenSettings);
            Kit.Button("History", page, "History", menu.OpenHistory);
            Kit.Button("EnemyInfo", page, "Enemies", menu.OpenEnemyInfo);
            Kit.Button("MoreGames", page, "More games", menu.OpenMoreGames);
            Kit.Button("Shop", page, "Shop", menu.OpenInApp);
            menu.LeaderboardsButton = Kit.Button("Leaderboards", page, "Leaderboards", menu.ShowLeaderboard).gameObject;
            Kit.Button("Upgrades", page, "Upgrades", switcher.OpenUpgradeMenu);
            Kit.Button("Multiplayer", page, "Two players", menu.MultiplaerBattle);
            Kit.Button("Quit", page, "Quit", menu.CloseApplication);

            Kit.Button("Back", upgradePage.transform, "Back", switcher.OpenMainMenu);
            menu.ScoreIncUpgradePanel = Panels.UpgradeButtons(upgradePage.transform, MaxMoneyByLevel);

            // Built once and passed into the DailyReward prefab's builder.
            var scoreIncTextEffect = Engine.Prefab(Panels.ScoreIncTextEffect);
            menu.SettingsPanel = Engine.Prefab(Panels.Settings);
            menu.HistoryPanel = Engine.Prefab(() => Panels.InfoPanel("HistoryPanel", "The village has stood by the forest for three hundred years."));
            menu.EnemyInfoPanel = Engine.Prefab(Panels.EnemyInfo);
            menu.MoreGamesPanel = Engine.Prefab(() => Panels.InfoPanel("MoreGamesPanel", "More games are coming."));
            menu.InApp = switcher.InApp = Engine.Prefab(Panels.InApp);
            menu.DailyRewardPanel = Engine.Prefab(() => Panels.DailyReward(scoreIncTextEffect));

            var loading = Kit.Ui("LoadingPanel", canvas.transform).Inactive();
            Kit.Animate(loading, true,
                Kit.State("Shown", null, ("State", 0)),
                Kit.State("Hide", Kit.Clip("Hide", 0.2f).Showing("", false), ("State", 1)));
            var difficulty = loading.Add<LoadPanelController>();
            // The three difficulty buttons get no click action here.
            difficulty.DifficultButtons = new[]
            {
                Kit.Button("Difficult1", loading.transform, null),
                Kit.Button("Difficult2", loading.transform, null),
                Kit.Button("Difficult3", loading.transform, null)
            };
            menu.LoadingPanel = loading;
            // Not a button itself but a holder; its animator's state 1 ("Loaded") shows the
            // Continue child and state 0 hides it.
            menu.ContinueButton = Kit.Ui("ContinueButton", loading.transform);
            Kit.Animate(menu.ContinueButton, true,
                Kit.State("Loading", Kit.Clip("Loading", 0.1f).Showing("Continue", false), ("State", 0)),
                Kit.State("Loaded", Kit.Clip("Loaded", 0.1f).Showing("Continue", true), ("State", 1)));
            // Starts inactive. A click first hides the loading panel and then starts the fade-in.
            Kit.Button("Continue", menu.ContinueButton.transform, "Continue", menu.HideLoading, menu.StatFadeInAfterLoadLevel)
                .gameObject.Inactive();
        }
    }
}
