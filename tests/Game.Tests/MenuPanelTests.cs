/*
 * Checks main menu panels through Player: saved settings and the language of texts opened later,
 * panels opening one after another, and the daily reward. Each test first makes a one-command run,
 * then a second run on the same prefs file. In that run, taps before TakeReward meet the pending
 * daily reward.
 */
using Xunit;

namespace Game.Tests
{
    public class MenuPanelTests
    {
        [Fact]
        public void SettingsSaveTheVolumesAndTheLanguageOfLaterTexts()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // Language index 0 is chosen here. The enemy info panel is opened only after
                // settings close and reopen, so its names come from the saved language.
                var output = player.Run("wait 1; tap TakeReward; tap Settings; wait 1; set MusicSlider 0.9; set FxSlider 0.2; " +
                    "set LanguageDropdown 0; show; tap CloseButton; wait 1; tap Settings; wait 1; show; tap CloseButton; wait 1; tap EnemyInfo; wait 1; show");
                // Element 0 is the text before the first menu dump. Elements 1 to 3 are the dumps
                // in order: settings just set, settings reopened, enemy info.
                var shows = output.Split("scene MainMenu");
                Assert.Contains("music MenuMusic volume 0.90", shows[1]);
                Assert.Contains("SettingsPanel(Clone)/FxSlider [slider 0.20]", shows[2]);
                // The reopened panel must keep the slider values and the chosen language.
                Assert.Contains("SettingsPanel(Clone)/LanguageDropdown [dropdown Русский]", shows[2]);
                Assert.Contains("Canvas/EnemyInfoPanel(Clone)/Zombie/Name: Зомби", shows[3]);
            }
        }

        [Fact]
        public void HistoryEnemyInfoAndMoreGamesOpenAndCloseOneAfterAnother()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // Each panel is closed before the next one opens. The dumps then check that the
                // previous panel is gone.
                var output = player.Run("wait 1; tap TakeReward; tap History; wait 1; show; tap CloseButton; wait 1; tap EnemyInfo; wait 1; show; " +
                    "tap CloseButton; wait 1; tap MoreGames; wait 1; show; tap CloseButton; wait 1; tap Settings; wait 1; show");
                var shows = output.Split("scene MainMenu");
                Assert.Contains("HistoryPanel(Clone)/Text", shows[1]);
                Assert.Contains("EnemyInfoPanel(Clone)/BoneGiant/Description: Health: <color=maroon>120</color>", shows[2]);
                Assert.DoesNotContain("HistoryPanel", shows[2]);
                Assert.Contains("MoreGamesPanel(Clone)/Text", shows[3]);
                Assert.Contains("SettingsPanel(Clone)", shows[4]);
                Assert.DoesNotContain("MoreGamesPanel", shows[4]);
            }
        }

        [Fact]
        public void TheDailyRewardComesOnceADayAndHoldsTheBattleUntilTaken()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // StartBattle is tapped before the reward is taken, then again after it.
                var output = player.Run("wait 1; tap StartBattle; wait 2; show; tap TakeReward; wait 2; show; tap StartBattle; wait 2; show");
                var shows = output.Split("scene MainMenu");
                Assert.Contains("DailyRewardPanel(Clone)/TakeReward [button]", shows[1]);
                // With the reward pending, the reward panel is up and no loading panel appears.
                Assert.DoesNotContain("LoadingPanel", shows[1]);
                Assert.Contains("Canvas/Money: 39", shows[2]);
                // Once the reward is taken, StartBattle opens the loading panel.
                Assert.Contains("LoadingPanel", shows[3]);
                // A new run on the same prefs file must not offer the reward again.
                Assert.DoesNotContain("DailyReward", player.Run("wait 1; show"));
            }
        }
    }
}
