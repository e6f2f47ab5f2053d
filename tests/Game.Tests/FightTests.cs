/*
 * Plays whole fights through Player and checks the dumps it prints. The cases are battle start,
 * the tutorial, sending units, healing, victory and defeat rewards, restart, and pausing on focus
 * loss. Tests split the output at "scene " or "scene GameGood" and index the pieces in the order
 * the shows were taken. Player.LastShow reads the final dump.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class FightTests
    {
        [Fact]
        public void StartingABattleFromTheMenuShowsItsDifficultyAndLoadsTheFight()
        {
            using (var player = new Player())
            {
                // A short first run comes before the checked one. The checked run taps TakeReward
                // before StartBattle, because a pending daily reward holds the battle.
                player.Run("wait 1");
                var output = player.Run("wait 1; tap TakeReward; tap StartBattle; wait 3; show; tap Continue; wait 2; show");
                // Element 0 is the text before any header, so element 1 is the dump taken on the
                // loading panel after StartBattle.
                var loading = output.Split("scene ")[1];
                Assert.Contains("Canvas/LoadingPanel/Difficult3 [button] interactable", loading);
                // Element 0 of LastShow is the header line of the last dump.
                Assert.Contains("scene GameGood", Player.LastShow(output)[0]);
            }
        }

        [Fact]
        public void TheFirstFightsTutorialWaitsForClicksAndIsNotShownAgain()
        {
            using (var player = new Player())
            {
                // On fresh prefs the program starts in a fight. Dumps are taken after 15 s, after
                // one click, and after a second click.
                var output = player.Run("wait 3; tap Continue; wait 15; show; mouse down 960 600; mouse up 960 600; wait 10; show; " +
                    "mouse down 960 600; mouse up 960 600; wait 1; show");
                // shows[1] holds the boss tutorial, shows[2] the village tutorial and shows[3] the
                // fight with no tutorial.
                var shows = output.Split("scene GameGood");
                Assert.Contains("BossTutorialPanel(Clone)/Text", shows[1]);
                Assert.Contains("VillageTutorialPanel(Clone)/Text", shows[2]);
                Assert.DoesNotContain("TutorialPanel", shows[3]);
                Assert.Contains("Canvas/ScoreText: ", shows[3]);
                var second = player.Run("wait 1; tap TakeReward; tap StartBattle; wait 3; tap Continue; wait 5; show");
                Assert.DoesNotContain("TutorialPanel", second);
                // The second fight must show no tutorial and a score line ending in " / 30".
                Assert.Contains(Player.LastShow(second), l => l.StartsWith("Canvas/ScoreText: ") && l.EndsWith(" / 30"));
            }
        }

        [Fact]
        public void UnitsAreSentForTheirPriceAndFightTheEnemy()
        {
            using (var player = new Player())
            {
                // The first dump comes after 12 s of waiting. The second comes after two peasants
                // and a spearman are tapped, and the third ten seconds later.
                var output = player.Run(Play.FirstStart + "; wait 12; show; tap UnitPeasant; tap UnitPeasant; tap UnitSpearman; show; wait 10; show");
                var shows = output.Split("scene GameGood");
                Assert.Contains("Canvas/ScoreText: 30 / 30", shows[1]);
                Assert.DoesNotContain("field Peasant", shows[1]);
                // Exactly two player peasants may be on the field, and the spearman tap must leave
                // no Spearman there.
                Assert.Equal(2, shows[2].Split('\n').Count(l => l.StartsWith("field Peasant player")));
                Assert.DoesNotContain("field Spearman", shows[2]);
                // Ten seconds on, a skeleton must be at 0 of 20 health in its Die state, and a
                // player peasant must be below 30/30 health.
                Assert.Contains(shows[3].Split('\n'), l => l.StartsWith("field Skeleton enemy") && l.Contains("health 0/20 Die"));
                Assert.Contains(shows[3].Split('\n'), l => l.StartsWith("field Peasant player") && !l.Contains("health 30/30"));
            }
        }

        [Fact]
        public void AHealerHealsItsWoundedFriends()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                // Unlocks the monk and upgrades its third parameter panel (index 2). In the fight
                // it sends two peasants, then the monk three seconds later, then takes 12 dumps
                // half a second apart.
                var output = player.Run("wait 1; tap TakeReward; wait 1; tap AddMoney; tap Upgrades; wait 1; tap UpgradeMonk; wait 1; tap UnlockButton; wait 0.5; " +
                    "tap UpgradeParamPanel(Clone)[2]/UpgradeButton; show; tap CloseButton; wait 1; tap Back; wait 1; tap StartBattle; wait 3; tap Continue; wait 12; tap UnitPeasant; tap UnitPeasant; wait 3; tap UnitMonk; " +
                    string.Concat(Enumerable.Repeat("wait 0.5; show; ", 12)));
                // For each dump this gives the health of every player peasant. Health is the sixth
                // space-separated token of the line, up to the '/'; for example, "27.5/30" gives
                // 27.5.
                var peasants = output.Split("scene GameGood").Skip(1)
                    .Select(show => show.Split('\n').Where(l => l.StartsWith("field Peasant player"))
                        .Select(l => float.Parse(l.Split(' ')[5].Split('/')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray())
                    .ToArray();
                Assert.Contains("| Regeneration: <color=green>2.04</color> |", output);
                Assert.Contains("field Monk player", output);
                // Passes if, in any pair of consecutive dumps, some peasant has more health than
                // the peasant at the same position in the dump before. Zip pairs peasants by line
                // order and stops at the shorter array.
                Assert.True(Enumerable.Range(1, peasants.Length - 1).Any(k => peasants[k].Zip(peasants[k - 1], (now, before) => now > before).Any(b => b)), output);
            }
        }

        [Fact]
        public void AVictorySavesMoneyStarsAndTheNextLevel()
        {
            using (var player = new Player())
            {
                // Dumps are taken at the end of the fight, after going to the menu, and after
                // continuing and taking the reward.
                var output = player.Run(Play.FirstFightWon + "; show; tap MenuButton; wait 1; show; tap ContinueButton; wait 2; tap TakeReward; wait 1; show");
                // Counting back from the end, the last piece is the final menu dump and the one
                // before it is the story panel. The third from last is the end-of-fight panel.
                var end = output.Split("scene ").Reverse().Skip(2).First().Split('\n');
                Assert.Contains("Canvas/StoryPanel(Clone)/Text: The enemy fell back, but new hordes come out of the forest.", output.Split("scene ").Reverse().Skip(1).First());
                Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Victory", end);
                Assert.Contains("Canvas/EndGamePanel(Clone)/LevelBonus: 135", end);
                Assert.Contains("Canvas/EndGamePanel(Clone)/PerfectVictory: 30", end);
                var score = end.Single(l => l.StartsWith("Canvas/EndGamePanel(Clone)/Score: ")).Split(' ')[1];
                var menu = Player.LastShow(output);
                // The expected money is the end panel's score plus 81.
                Assert.Contains("Canvas/Money: " + (int.Parse(score) + 81), menu);
                Assert.Contains("Canvas/Stars: 3", menu);
                Assert.Contains("Canvas/MainPage/LevelDown [button] interactable", menu);
            }
        }

        [Fact]
        public void AReplayedLevelPaysNoLevelBonusAndKeepsItsStars()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                // LevelDown chooses the level just won, so this victory is a replay.
                var output = player.Run("wait 1; tap TakeReward; tap LevelDown; tap StartBattle; wait 3; tap Continue; wait 3; " + Play.SendUnits(60) +
                    "show; tap MenuButton; wait 2; show");
                Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Victory", output);
                Assert.Contains("Canvas/EndGamePanel(Clone)/LevelBonus: 0", output);
                Assert.Contains("Canvas/Stars: 3", Player.LastShow(output));
            }
        }

        [Fact]
        public void AFallenVillageIsADefeatThatUnlocksNothing()
        {
            using (var player = new Player())
            {
                // 120 seconds with no units sent must end in defeat with an empty village bar, no
                // stars and LevelDown not interactable.
                var output = player.Run(Play.FirstStart + "; wait 120; show; tap MenuButton; wait 2; tap TakeReward; show");
                Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Defeat", output);
                Assert.Contains("Canvas/VillageHealthBar [fill 0.00]", output);
                var menu = Player.LastShow(output);
                Assert.Contains("Canvas/Stars: 0", menu);
                Assert.DoesNotContain("Canvas/MainPage/LevelDown [button] interactable", menu);
            }
        }

        [Fact]
        public void RestartLoadsTheFightAgain()
        {
            using (var player = new Player())
            {
                // Only the last dump is checked. It must be back in the running fight with no end
                // panel left.
                var show = Player.LastShow(player.Run(Play.FirstFightWon + "; tap RestartButton; wait 1; show"));
                Assert.Contains("scene GameGood, timeScale 1.8", show);
                Assert.DoesNotContain(show, l => l.Contains("EndGamePanel"));
            }
        }

        [Fact]
        public void LosingFocusPausesOnceWithTheGameMenuThatGoesOnOrLeaves()
        {
            using (var player = new Player())
            {
                // Focus is lost and regained at once. After Continue, focus is lost again and
                // MenuButton leaves the fight.
                var output = player.Run(Play.FirstStart + "; wait 2; focus false; focus true; wait 1; show; tap ContinueButton; wait 1; show; " +
                    "focus false; tap MenuButton; wait 2; show");
                var shows = output.Split("scene ");
                Assert.StartsWith("GameGood, timeScale 0", shows[1]);
                // The single-match check makes sure the pause menu opened once, not once per focus
                // event.
                Assert.Single(shows[1].Split('\n'), l => l == "Canvas/GameMenuPanel(Clone)/Text: Pause");
                Assert.StartsWith("GameGood, timeScale 1.8", shows[2]);
                Assert.DoesNotContain("GameMenuPanel", shows[2]);
                // Tapping MenuButton from the pause menu leads to the main menu.
                Assert.StartsWith("MainMenu", shows[3]);
            }
        }
    }
}
