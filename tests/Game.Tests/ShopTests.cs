/*
 * Drives the game through scripted Player runs to check the in-app shop, a purchase reported
 * straight into the purchasing layer, leaderboard scores after fights, and the leaderboard button
 * when sign-in fails. Each test owns one Player, and its Run calls share saved state, so an early
 * short run makes the asserted run a later start. Run returns plain text, which the asserts split
 * on "scene MainMenu" or "Leaderboards:" so that each printed dump is checked on its own. The
 * purchase test instead starts the host in this process, on the player's prefs file, and captures
 * Console output. Board reads the last printed value of one leaderboard.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Example;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit does not run tests that share this collection name in parallel with each other, which
    /// matters because the purchase test swaps Console.Out and sets an environment variable for the
    /// whole process.
    /// </summary>
    [Collection("In this process")]
    public class ShopTests
    {
        [Fact]
        public void TheShopOpensOnceShowsItsPricesAndBuyingIsUnpaid()
        {
            using (var player = new Player())
            {
                // A first short run is made so that the asserted run is a second start, which
                // opens on the main menu rather than the first start's fight loading panel.
                player.Run("wait 1");
                // Shop is tapped twice in a row before the first show, to check that the second
                // tap does not open another panel; after the unpaid buy the panel is closed,
                // shown, then opened again.
                var output = player.Run("wait 1; tap TakeReward; wait 1; tap Shop; wait 1; tap Shop; wait 1; show; tap Product50000/Buy; wait 1; " +
                    "tap InApp(Clone)/CloseButton; wait 1; show; tap Shop; wait 1; show");
                Assert.Contains("Store initialised with gp_money_15000, gp_money_50000, gp_money_180000, gp_money_900000, gp_no_ads", output);
                Assert.Contains("Store: gp_money_50000 was not paid", output);
                // Text before the first dump lands in shows[0], so shows[1], shows[2] and shows[3]
                // are the three show dumps in script order.
                var shows = output.Split("scene MainMenu");
                // Exactly one CloseButton line proves that the second Shop tap did not stack a
                // second InApp panel.
                Assert.Single(shows[1].Split('\n'), l => l == "Canvas/InApp(Clone)/CloseButton [button] interactable");
                Assert.Contains("Canvas/InApp(Clone)/ProductNoAds/Price: $0.01", shows[1]);
                // TakeReward leaves 39 on this path (the cheat panel test reads 100039 after
                // AddMoney), so an unchanged 39 shows that the unpaid purchase credited nothing.
                Assert.Contains("Canvas/Money: 39", shows[2]);
                Assert.DoesNotContain("InApp", shows[2]);
                Assert.Contains("Canvas/InApp(Clone)/Product900000/Price: $0.01", shows[3]);
            }
        }

        /// <summary>In this process: only a test's own call makes the store stand-in report a purchase.</summary>
        [Fact]
        public void AReportedPurchaseIsRefusedByTheKeylessValidator()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // Set before Host.Start so that the in-process host uses the same prefs file that
                // the Player's first run left behind.
                Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", player.PrefsFile);
                var log = new StringWriter();
                var console = Console.Out;
                // All host output goes to log, and the finally block puts the old writer back even
                // when an assert or the host throws.
                Console.SetOut(log);
                try
                {
                    Host.Start("MainMenu", false);
                    // The menu steps go one by one through Host.Execute, in the same command
                    // syntax that Player.Run takes as one script.
                    foreach (var line in "wait 1;tap TakeReward;wait 1;tap Shop;wait 1".Split(';'))
                    {
                        Host.Execute(line, log);
                    }
                    // The purchase is reported as Complete, yet the money checked below stays 39,
                    // so the credit is refused after processing rather than by this call.
                    Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.ReportPurchaseForTest(InAppManager.pMoney900000, "{\"Store\":\"GooglePlay\"}"));
                    Host.Execute("wait 1", log);
                    Host.Execute("show", log);
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Only the dump after the last "scene MainMenu" is read, which is the show that
                // follows the reported purchase.
                Assert.Contains("Canvas/Money: 39", log.ToString().Split("scene MainMenu").Last());
            }
        }

        [Fact]
        public void AFightsScoresAreReportedAndTheTimeInFightsIsKept()
        {
            using (var player = new Player())
            {
                // After one won fight, the three time boards must all hold that single fight's
                // time, and the high score must be positive.
                var first = player.Run(Play.FirstFightWon + "; tap MenuButton; wait 1; tap ContinueButton; wait 2; tap TakeReward; tap Leaderboards");
                var time = Board(first, "YOUR_TIME_IN_FIGHTS_LEADERBOARD_ID");
                Assert.Equal(time, Board(first, "YOUR_FASTEST_LEADERBOARD_ID"));
                Assert.Equal(time, Board(first, "YOUR_LONGEST_LEADERBOARD_ID"));
                Assert.True(Board(first, "YOUR_HIGH_SCORE_LEADERBOARD_ID") > 0);
                // Two more wins in one run, the second slower: the time in fights adds up, the fastest board keeps the first.
                var prints = player.Run("wait 1; tap LevelDown; tap StartBattle; wait 3; tap Continue; " + Play.SendUnits(60) + "tap MenuButton; wait 2; tap Leaderboards; " +
                    "tap LevelDown; tap StartBattle; wait 3; tap Continue; wait 20; " + Play.SendUnits(60) + "tap MenuButton; wait 2; tap Leaderboards").Split("Leaderboards:");
                // The time in fights board is cumulative, so each new value minus the earlier ones
                // gives one fight's length; for example, with time 50, 90 after the next win and
                // 150 after the last, fast is 40 and slow is 150 − 50 − 40 = 60.
                var fast = Board(prints[1], "YOUR_TIME_IN_FIGHTS_LEADERBOARD_ID") - time;
                var slow = Board(prints[2], "YOUR_TIME_IN_FIGHTS_LEADERBOARD_ID") - time - fast;
                // The extra "wait 20" before the second fight's units makes it longer.
                Assert.True(fast < slow, prints[2]);
                // The ±5 range allows for small timing differences between the measured fights and
                // the board values.
                Assert.InRange(Board(prints[2], "YOUR_FASTEST_LEADERBOARD_ID"), fast - 5, fast + 5);
                Assert.InRange(Board(prints[2], "YOUR_LONGEST_LEADERBOARD_ID"), slow - 5, slow + 5);
            }
        }

        /// <summary>
        /// Takes the last matching line, so a board printed more than once yields its newest value;
        /// Last throws when no line matches.
        /// </summary>
        private static long Board(string output, string board)
        {
            var line = output.Split('\n').Last(l => l.StartsWith("  " + board + ": "));
            // The value starts after two spaces, the name and ": ", which is board.Length + 4; for
            // "  X: 42", that is Substring(5), giving "42".
            return long.Parse(line.Substring(board.Length + 4));
        }

        [Fact]
        public void WithoutSignInTheLeaderboardButtonIsHidden()
        {
            using (var player = new Player())
            {
                // Set before the runs so that sign-in fails as offline; the show must then list no
                // Leaderboards element at all.
                player.Environment["PLAY_GAMES_OFFLINE"] = "1";
                player.Run("wait 1");
                var output = player.Run("wait 1; show");
                Assert.Contains("Sign-in failed: offline", output);
                Assert.DoesNotContain("Leaderboards", output);
            }
        }
    }
}
