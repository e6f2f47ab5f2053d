/*
 * Drives the game through Player with typed command scripts and checks the text dumps each `show`
 * prints, for potato bags, the three area effects and the rewarded ad. Every Run of one Player
 * gets the same PLAYERPREFS_FILE, so a test that runs Play.FirstFightWon and then Equip goes on
 * from what the earlier run saved. Shows cuts the output at each fight-scene header, so the N-th
 * element is the N-th dump taken in the fight. Score and Fighter then pick single lines out of one
 * such dump.
 */
using System.Globalization;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class AbilityTests
    {
        /// <summary>After the first fight: money from the cheat panel, two potato bags and the three area effects at level 1.</summary>
        private const string Equip = "wait 1; tap TakeReward; tap AddMoney; tap Upgrades; wait 1; tap BuyPotatoes; wait 1; tap UpgradeButton; tap UpgradeButton; tap CloseButton; wait 1; " +
            "tap DecelerationAreaEffect; wait 1; tap UpgradeButton; tap CloseButton; wait 1; tap PlayerRageAreaEffect; wait 1; tap UpgradeButton; tap CloseButton; wait 1; " +
            "tap DiscordAreaEffect; wait 1; tap UpgradeButton; tap CloseButton; wait 1";

        /// <summary>
        /// Starts a battle, passes the loading panel with Continue and waits nine seconds, so the
        /// fight is under way. It takes no show, so callers append their own taps and shows.
        /// </summary>
        private const string ToTheFight = "wait 1; tap StartBattle; wait 3; tap Continue; wait 9";

        /// <summary>
        /// Splitting on the header leaves the text before the first fight show as element 0, which
        /// Skip(1) drops. Each element then starts just after "scene GameGood", so shows[0] is the
        /// first fight dump. A dump taken in another scene stays joined to the element before it.
        /// </summary>
        private static string[] Shows(string output)
        {
            return output.Split("scene GameGood").Skip(1).ToArray();
        }

        [Fact]
        public void APotatoBagIsSpentAtOnceAndItsPotatoesCome()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                player.Run(Equip);
                // Two peasants are bought before the first show, and the second show comes one
                // second after tapping PotatoBag. The bag count and the score can then be compared
                // on either side of the tap.
                var output = player.Run(ToTheFight + "; tap UnitPeasant; tap UnitPeasant; wait 0.1; show; tap PotatoBag; wait 1; show");
                var shows = Shows(output);
                Assert.Contains("Canvas/ButtonsPanel/PotatoBag/Count: 2", shows[0]);
                Assert.Contains("Canvas/ButtonsPanel/PotatoBag/Count: 1", shows[1]);
                // Requires the score to rise by at least 10. If it doesn't, the whole output is
                // the failure message.
                Assert.True(Score(shows[1]) >= Score(shows[0]) + 10, output);
                // A fresh run after the fight reads the saved bag count in the shop. One of the
                // two bags was spent, so the shop shows one.
                Assert.Contains("Bags: <color=green>1</color>", player.Run("wait 1; tap Upgrades; wait 1; tap BuyPotatoes; wait 1; show"));
            }
        }

        /// <summary>
        /// Reads the first "Canvas/ScoreText: " line and parses the first space-separated token
        /// after the prefix. For example, "Canvas/ScoreText: 30 / 30" gives 30. It throws if the
        /// dump has no such line or the token is not an integer.
        /// </summary>
        private static int Score(string show)
        {
            var line = show.Split('\n').First(l => l.StartsWith("Canvas/ScoreText: "));
            return int.Parse(line.Substring("Canvas/ScoreText: ".Length).Split(' ')[0]);
        }

        [Fact]
        public void EachAreaEffectActsOnItsStripForItsTimeAndCountsDown()
        {
            using (var player = new Player())
            {
                // The output before Equip is kept so the test can check that the Deceleration
                // button is not on the panel yet.
                var locked = player.Run(Play.FirstFightWon);
                Assert.DoesNotContain("ButtonsPanel/Deceleration", locked);
                player.Run(Equip);
                using (var fight = new Session(player))
                {
                    fight.Type(ToTheFight + "; tap UnitPeasant; tap UnitPeasant");
                    string show = null;
                    // Takes a dump every 0.2 s until a player peasant is in its Fight state. The
                    // lambda stores each dump in show, so the line below reads the same dump that
                    // ended the loop.
                    Assert.True(Session.Until(() => Fighter(show = fight.Show("wait 0.2")) != null, () => { }));
                    // The rage strip is laid on a peasant that fights; the camera looks at x = 0.
                    var x = float.Parse(Fighter(show).Split(' ')[3].Substring(2), CultureInfo.InvariantCulture);
                    // Turns the world x into a screen pixel for a camera at x = 0 with half-height
                    // 5 on a 1920x1080 screen, so the half-width is 5*1920/1080 ≈ 8.89. For
                    // example, x = 4.44 gives 4.44/8.89 = 0.5, then (0.5+1)/2 = 0.75, then 1440
                    // px; x = 0 gives 960.
                    var screenX = (int)((x / (5 * 1920 / 1080f) + 1) / 2 * 1920);
                    // The effect is dropped under the fighting peasant, and three dumps are taken
                    // 0.2 s apart. The check two lines down passes if any one of them has the
                    // raged fight line.
                    var rage = new[] { fight.Show("tap PlayerRage; mouse down " + screenX + " 600; mouse up " + screenX + " 600"), fight.Show("wait 0.2"), fight.Show("wait 0.2") };
                    Assert.Contains("effect PlayerRage on the field", rage[0]);
                    Assert.Contains("Canvas/ButtonsPanel/PlayerRage/Count: 1", rage[0]);
                    // Looks through the lines of all three dumps for a player peasant line ending
                    // in "Fight anim 1.20".
                    Assert.Contains(rage.SelectMany(s => s.Split('\n')), l => l.StartsWith("field Peasant player") && l.EndsWith("Fight anim 1.20"));
                    // Six seconds later no PlayerRage effect may remain on the field.
                    Assert.DoesNotContain("effect PlayerRage", fight.Show("wait 6"));
                    var deceleration = fight.Show("tap Deceleration; mouse down 960 600; mouse up 960 600; wait 1");
                    Assert.Contains("effect Deceleration on the field", deceleration);
                    Assert.Contains("Canvas/ButtonsPanel/Deceleration/Count: 2", deceleration);
                    // Checks only the start of the fill value shown on the Deceleration button one
                    // second after use.
                    Assert.Contains("Canvas/ButtonsPanel/Deceleration [fill 0.8", deceleration);
                    Assert.DoesNotContain("effect Deceleration", fight.Show("wait 5"));
                    var discord = fight.Show("tap Discord; mouse down 1200 600; mouse up 1200 600");
                    Assert.Contains("effect Discord on the field", discord);
                    // Right after use the Discord button must not be interactable.
                    Assert.Contains("Canvas/ButtonsPanel/Discord [button] not interactable", discord);
                    Assert.DoesNotContain("effect Discord", fight.Show("wait 6"));
                }
            }
        }

        [Fact]
        public void DiscordOnALoneEnemyLetsTheFightGoOn()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                player.Run(Equip);
                // Two level points a second bring one skeleton, which stands alone at the village from about 23 s.
                var output = player.Run("wait 1; set LevelPointBySec 2; tap SaveLevelPointBySec; tap StartBattle; wait 3; tap Continue; wait 24; " +
                    "tap Discord; mouse down 42 600; mouse up 42 600; wait 4; show");
                // The drop at 42 px is near the left edge; by the mapping above that is about
                // world x = -8.5. The last dump must then hold exactly two enemy skeleton lines.
                Assert.Contains("effect Discord on the field", output);
                Assert.Equal(2, Player.LastShow(output).Count(l => l.StartsWith("field Skeleton enemy")));
            }
        }

        /// <summary>
        /// Returns the first player peasant line containing " Fight ", or null when no peasant is
        /// fighting. The null is what keeps the polling loop above going.
        /// </summary>
        private static string Fighter(string show)
        {
            return show.Split('\n').FirstOrDefault(l => l.StartsWith("field Peasant player") && l.Contains(" Fight "));
        }

        [Fact]
        public void TheRewardedAdPaysPotatoesOnceAnHour()
        {
            using (var player = new Player())
            {
                // There is no first-fight script here: the ad is taken in the first fight after
                // two peasants are bought. Shows are taken before the ad, one second after it and
                // ten seconds later.
                var output = player.Run(Play.FirstStart + "; tap UnitPeasant; tap UnitPeasant; show; tap AdButton; wait 1; show; wait 10; show");
                var shows = Shows(output);
                Assert.Contains("Canvas/Ads/AdButton [button] interactable", shows[0]);
                Assert.Contains("Ad shown: rewardedVideo", output);
                // The split removed "scene GameGood", so the dump starts at its time-scale text.
                Assert.StartsWith(", timeScale 1.8", shows[1]);
                Assert.True(Score(shows[0]) < 10, output);
                // Before the ad the score is under 10; after it the score is exactly 30.
                Assert.Equal(30, Score(shows[1]));
                Assert.DoesNotContain("AdButton", shows[1]);
                Assert.DoesNotContain("AdButton", shows[2]);
                // A later run in a new fight must still show no AdButton, as the ad pays only once
                // an hour.
                Assert.DoesNotContain("AdButton", player.Run("wait 1; tap TakeReward; tap StartBattle; wait 3; tap Continue; wait 5; show"));
            }
        }
    }
}
