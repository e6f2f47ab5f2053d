/*
 * Checks test-mode fights and the cheat panel by counting enemy skeleton lines in show dumps. Run
 * is given a scene and a mode after the script, and Count matches lines by prefix, so the tests
 * assert on how many enemies are on the field at given times.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class TestModeTests
    {
        private static int Count(string show, string prefix)
        {
            // Counts whole lines that start with the prefix; an empty dump gives 0.
            return show.Split('\n').Count(l => l.StartsWith(prefix));
        }

        [Fact]
        public void ATestModeFightUsesTheProbabilityStrategyAndTheTestButton()
        {
            using (var player = new Player())
            {
                // The two extra arguments start the run in the GameGood scene in test mode.
                var output = player.Run(Play.Tutorial + "; wait 2; show; tap TestButton; tap TestButton; wait 0.5; show", "GameGood", "test");
                var shows = output.Split("scene GameGood").Skip(1).ToArray();
                Assert.Equal(5, Count(shows[0], "field Skeleton enemy"));
                Assert.Contains("Canvas/ButtonsPanel/Deceleration/Count: 2", shows[0]);
                Assert.Contains("CreateTestUnit 1", output);
                Assert.Contains("CreateTestUnit 2", output);
                // Two TestButton taps log CreateTestUnit 1 and 2 and raise the skeletons from 5 to
                // 7 within half a second.
                Assert.Equal(7, Count(shows[1], "field Skeleton enemy"));
            }
        }

        [Fact]
        public void TheCheatPanelAddsMoneyAndSavesTheSelectedLevelsTuning()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // AddMoney adds 100000 to the 39 left by TakeReward; each set is followed by its
                // Save tap, which stores the value for the selected level.
                var output = player.Run("wait 1; tap TakeReward; wait 1; tap AddMoney; set LevelPointBySec 40; tap SaveLevelPointBySec; set LevelFuncShift 0; tap SaveLevelFuncShift; " +
                    "set LevelFuncLength 3.5; tap SaveLevelFuncLength; show");
                Assert.Contains("Canvas/Money: 100039", output);
                var again = player.Run("wait 1; show; tap StartBattle; wait 3; tap Continue; " + Play.Tutorial + "; wait 10; show");
                // Splitting on "scene " makes element 1 the first dump, the menu shown before
                // StartBattle.
                var menu = again.Split("scene ")[1];
                Assert.Contains("Canvas/Chit/LevelPointBySec/Text: 40", menu);
                Assert.Contains("Canvas/Chit/LevelFuncShift/Text: 1.5", menu);
                Assert.Contains("Canvas/Chit/LevelFuncLength/Text: 3.5", menu);
                // LastShow gives lines, so Aggregate joins them back into one text for Count; at
                // least 8 skeletons are expected with the saved 40 points per second.
                Assert.True(Count(Player.LastShow(again).Aggregate((a, b) => a + "\n" + b), "field Skeleton enemy") >= 8, again);
            }
        }
    }
}
