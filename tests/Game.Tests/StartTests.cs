/*
 * Checks the start-up flow across successive runs of one Player: the first start, the level saved
 * by the first fight, the level chooser's bounds and stars, and quitting by Escape or by the Quit
 * button. Each later assert relies on state that an earlier Run on the same Player left saved.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheFirstStartGoesStraightToTheFightsLoadingPanel()
        {
            using (var player = new Player())
            {
                var output = player.Run("wait 3; show");
                Assert.Contains("Signed in as the local player", output);
                // LastShow yields the lines of the last show dump, which is why the asserts below
                // test lines one by one.
                var show = Player.LastShow(output);
                Assert.Contains("Canvas/LoadingPanel/ContinueButton/Continue [button] interactable", show);
                Assert.DoesNotContain(show, l => l.Contains("DailyRewardPanel"));
            }
        }

        [Fact]
        public void ASecondRunShowsTheMenuWithTheLevelSavedByTheFirstFight()
        {
            using (var player = new Player())
            {
                // This run only plays through the first start's loading panel, so that the next
                // run is a second start.
                player.Run("wait 3; tap Continue; wait 2");
                var show = Player.LastShow(player.Run("wait 1; show"));
                Assert.Contains("scene MainMenu, timeScale 1", show);
                Assert.Contains("Canvas/Money: 0", show);
                Assert.Contains("Canvas/Stars: 0", show);
                // The Chit panel prints the saved level's tuning values, 6 and 1.5 here.
                Assert.Contains("Canvas/Chit/LevelPointBySec/Text: 6", show);
                Assert.Contains("Canvas/Chit/LevelFuncShift/Text: 1.5", show);
            }
        }

        [Fact]
        public void LevelChoiceMovesWithinTheSavedMaxLevelAndPaintsItsStars()
        {
            using (var player = new Player())
            {
                var output = player.Run(Play.FirstFightWon + "; tap MenuButton; wait 1; tap ContinueButton; wait 2; tap TakeReward; " +
                    "tap LevelUp; show; tap LevelDown; show");
                // The last two dumps follow LevelUp, which cannot go past the saved maximum and
                // paints no stars there, and LevelDown, which reaches level zero with its gold
                // stars and hides LevelDown.
                var shows = output.Split("scene MainMenu");
                var atMax = shows[shows.Length - 2];
                Assert.DoesNotContain("Star1", atMax);
                Assert.Contains("Canvas/MainPage/LevelDown [button]", atMax);
                var atZero = shows[shows.Length - 1];
                Assert.Contains("Canvas/MainPage/Star3 [image GoldStar]", atZero);
                Assert.DoesNotContain("Canvas/MainPage/LevelDown [button]", atZero);
            }
        }

        [Fact]
        public void EscapeOnTheMainPageAndTheQuitButtonEndTheProgram()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // After quitting, show prints no scene line, so no "scene" anywhere proves that
                // the program has ended.
                var output = player.Run("wait 1; key Escape; show");
                Assert.Contains("Application.Quit", output);
                Assert.DoesNotContain("scene", output);
                // The Quit button must end the program in the same way after the reward is taken.
                Assert.DoesNotContain("scene", player.Run("wait 1; tap TakeReward; tap Quit; show"));
            }
        }
    }
}
