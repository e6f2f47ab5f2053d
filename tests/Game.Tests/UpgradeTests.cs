/*
 * Checks unit unlocking, stat upgrades, common upgrades and potato bags against the money and
 * stars they cost, and checks that what is bought stays in later runs and in fights. Each test
 * first wins the first fight or makes a short run, so the next run opens on the menu; it then taps
 * through the upgrade panels and compares show dumps split on "scene MainMenu". AddMoney supplies
 * 100000 where a test needs more than the player has. Player.Number reads the number after a
 * label, so money is compared as a difference between two dumps.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class UpgradeTests
    {
        /// <summary>
        /// The rows are addressed by appending an index, as Row + "[0]".
        /// </summary>
        private const string Row = "Canvas/UpgradePanel(Clone)/Panel/Viewport/Content/UpgradeParamPanel(Clone)";

        [Fact]
        public void UnlockingAUnitNeedsItsMoneyAndStarsAndIsKept()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                // OpenScoreIncButton must replace the unit panel with the common upgrade panel.
                // The first unlock try has too little money, so it warns on the price and opens
                // the shop; after AddMoney the second try succeeds.
                var output = player.Run("wait 1; tap TakeReward; wait 1; tap Upgrades; wait 1; tap UpgradeMonk; wait 1; tap OpenScoreIncButton; wait 2; show; tap CloseButton; wait 1; " +
                    "tap UpgradeMonk; wait 1; tap UnlockButton; wait 0.2; show; tap InApp(Clone)/CloseButton; wait 1; tap AddMoney; tap UnlockButton; wait 0.2; show");
                var shows = output.Split("scene MainMenu").Skip(1).ToArray();
                Assert.Contains("Canvas/CommonUpgradePanel(Clone)/UpgradeName: Potatoes", shows[0]);
                Assert.DoesNotContain("Canvas/UpgradePanel(Clone)", shows[0]);
                Assert.Contains("UnlockPanel/UnlockPrice/Warning: !", shows[1]);
                Assert.DoesNotContain("UnlockPanel/UnlockLevel/Warning", shows[1]);
                Assert.Contains("Canvas/InApp(Clone)/CloseButton", shows[1]);
                // The balance rises by AddMoney's 100000 and falls by the unlock's 300; for
                // example, 500 before gives 100200 after.
                Assert.Equal(Player.Number(shows[1], "Canvas/Money: ") + 100000 - 300, Player.Number(shows[2], "Canvas/Money: "));
                Assert.Contains("Canvas/Stars: 2", shows[2]);
                Assert.Contains(Row + "[0]/Name: Mind", shows[2]);
                Assert.DoesNotContain("UnlockButton", shows[2]);
                var again = player.Run("wait 1; tap Upgrades; wait 1; tap UpgradeMonk; wait 1; show");
                // A new run must show the unlocked unit's first row at level 0 of 10.
                Assert.Contains(Row + "[0]/Params: Level 0 of 10", again);
            }
        }

        [Fact]
        public void UpgradingAStatSpendsMoneyAndStarsUpToItsMaxLevelAndTheFightUsesIt()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                // The taps are row 0 once, row 1 three times, row 2 twice and row 5 four times;
                // row 5's maximum is 3, so its fourth tap must be refused.
                var output = player.Run("wait 1; tap TakeReward; tap AddMoney; tap Upgrades; wait 1; tap UpgradePeasant; wait 1; show; " +
                    "tap UpgradeParamPanel(Clone)[0]/UpgradeButton; tap UpgradeParamPanel(Clone)[1]/UpgradeButton; tap UpgradeParamPanel(Clone)[1]/UpgradeButton; " +
                    "tap UpgradeParamPanel(Clone)[2]/UpgradeButton; tap UpgradeParamPanel(Clone)[2]/UpgradeButton; tap UpgradeParamPanel(Clone)[1]/UpgradeButton; " +
                    "tap UpgradeParamPanel(Clone)[5]/UpgradeButton; tap UpgradeParamPanel(Clone)[5]/UpgradeButton; tap UpgradeParamPanel(Clone)[5]/UpgradeButton; " +
                    "tap UpgradeParamPanel(Clone)[5]/UpgradeButton; show");
                var before = output.Split("scene MainMenu")[1];
                // Before buying, row 0 costs 16 and Health shows 30.
                Assert.Contains(Row + "[0]/Price: 16", before);
                Assert.Contains("Canvas/UpgradePanel(Clone)/Text: Health: <color=green>30</color>", before);
                var after = Player.LastShow(output);
                Assert.Contains("tap: UpgradeParamPanel(Clone)[5]/UpgradeButton is not interactable", output);
                // Weapon is bought with exactly the one star that its row asks.
                Assert.Contains("Canvas/Stars: 0", after);
                // One level of row 0 adds +3 Health, so the panel and the fight below both show
                // 33.
                Assert.Contains(after, l => l.StartsWith(Row + "[0]/Params: Level 1 of 10 | Health: <color=green>+3</color>"));
                Assert.Contains(after, l => l.StartsWith(Row + "[1]/Params: Level 3 of 5 |"));
                Assert.Contains(after, l => l.StartsWith(Row + "[2]/Params: Level 2 of 5 |"));
                Assert.Contains(Row + "[1]/Stars: 2", after);
                Assert.Contains(Row + "[5]/Params: Level 3 of 3", after);
                Assert.Contains(after, l => l.StartsWith("Canvas/UpgradePanel(Clone)/Text: Health: <color=green>33</color>"));
                var fight = player.Run("wait 1; tap StartBattle; wait 3; tap Continue; wait 8; tap UnitPeasant; wait 0.1; show");
                // The fight must use the upgraded 33 health on a newly sent Peasant.
                Assert.Contains(Player.LastShow(fight), l => l.StartsWith("field Peasant player") && l.Contains("health 33/33"));
            }
        }

        [Fact]
        public void CommonUpgradesRaiseTheirLevelAndTheFightUsesThem()
        {
            using (var player = new Player())
            {
                player.Run(Play.FirstFightWon);
                // One ScoreIncrease level, one DecelerationAreaEffect level and three
                // VillageHealth levels are bought before the fight.
                var output = player.Run("wait 1; tap TakeReward; tap AddMoney; tap Upgrades; wait 1; tap ScoreIncrease; wait 1; show; tap UpgradeButton; show; " +
                    "tap CloseButton; wait 1; tap DecelerationAreaEffect; wait 1; tap UpgradeButton; show; " +
                    "tap CloseButton; wait 1; tap VillageHealth; wait 1; tap UpgradeButton; tap UpgradeButton; tap UpgradeButton");
                var shows = output.Split("scene MainMenu");
                Assert.Contains("Canvas/CommonUpgradePanel(Clone)/ParamsValue: Level 0 of 10", shows[1]);
                Assert.Contains("Canvas/CommonUpgradePanel(Clone)/Price: 200", shows[1]);
                // Before buying, ScoreIncrease is at level 0 of 10 at a price of 200 and previews
                // +15 on 30.
                Assert.Contains("Store: <color=green>30</color> (<color=green>+15</color>)", shows[1]);
                Assert.Contains("Canvas/CommonUpgradePanel(Clone)/ParamsValue: Level 1 of 10", shows[2]);
                // The only money spent between these dumps is the 200 shown as the price.
                Assert.Equal(Player.Number(shows[1], "Canvas/Money: ") - 200, Player.Number(shows[2], "Canvas/Money: "));
                Assert.Contains("Enemies slower by <color=teal>-30%</color> (<color=green>-8%</color>)", shows[3]);
                var fight = Player.LastShow(player.Run("wait 1; tap StartBattle; wait 3; tap Continue; wait 15; show; wait 15; show"));
                // Skeletons strike the village from about 14 s: at 30 s, 659.1 of walls keep about 0.7 of it, 300 about 0.4.
                Assert.True(float.Parse(fight.Single(l => l.StartsWith("Canvas/VillageHealthBar [fill ")).Substring(30, 4), System.Globalization.CultureInfo.InvariantCulture) > 0.55f, string.Join("\n", fight));
                // The score target ends in 45, which is 30 plus the +15 from one ScoreIncrease
                // level.
                Assert.Contains(fight, l => l.StartsWith("Canvas/ScoreText: ") && l.EndsWith(" / 45"));
                Assert.Contains("Canvas/ButtonsPanel/Deceleration/Count: 3", fight);
                Assert.DoesNotContain(fight, l => l.StartsWith("Canvas/ButtonsPanel/PlayerRage"));
            }
        }

        [Fact]
        public void PotatoBagsAreBoughtUpToTwo()
        {
            using (var player = new Player())
            {
                player.Run("wait 1");
                // Potatoes cost 100 a bag with at most 2 bags, so the third tap must buy nothing
                // and leave the button not interactable.
                var output = player.Run("wait 1; tap TakeReward; tap AddMoney; tap Upgrades; wait 1; tap BuyPotatoes; wait 1; show; " +
                    "tap UpgradeButton; tap UpgradeButton; tap UpgradeButton; show");
                var shows = output.Split("scene MainMenu");
                Assert.Contains("Canvas/CommonUpgradePanel(Clone)/Price: 100", shows[1]);
                Assert.Contains("ParamsValue: Bags: <color=green>0</color> of <color=teal>2</color>", shows[1]);
                Assert.Contains("ParamsValue: Bags: <color=green>2</color> of <color=teal>2</color>", shows[2]);
                Assert.Contains("Canvas/CommonUpgradePanel(Clone)/UpgradeButton [button] not interactable", shows[2]);
                // Two bought bags at 100 each make a drop of exactly 200, confirming that the
                // third tap charged nothing.
                Assert.Equal(Player.Number(shows[1], "Canvas/Money: ") - 200, Player.Number(shows[2], "Canvas/Money: "));
                // A new run must still show 2 bags.
                Assert.Contains("Bags: <color=green>2</color>", player.Run("wait 1; tap Upgrades; wait 1; tap BuyPotatoes; wait 1; show"));
            }
        }
    }
}
