using Xunit;

namespace Game.Tests
{
    /// <summary>Two copies of the program, each with its own PlayerPrefs, meet in the loopback room.</summary>
    public class TwoPlayerTests
    {
        [Fact]
        public void TwoCopiesPlayAFightToAWinnerAndALoser()
        {
            using (var player = new Player())
            using (var other = new Player())
            {
                player.Run("wait 1");
                // B writes a decimal comma: the messages still carry the same numbers.
                other.Environment["LC_ALL"] = "de_DE.UTF-8";
                using (var a = new Session(player, "Multiplaer"))
                using (var b = new Session(other, "Multiplaer", a.Port))
                {
                    a.Type("wait 0.5; tap Tier0; wait 0.5; tap UpgradePeasant; wait 0.5; tap UpgradeParamPanel(Clone)[0]/UpgradeButton; tap CloseButton; wait 0.5; tap QuickGame");
                    b.Type("wait 0.5; tap Tier0; wait 0.5; tap QuickGame");
                    Assert.True(Session.Until(() => a.Output.Contains("Canvas/EndGamePanel(Clone)/Text") && b.Output.Contains("Canvas/EndGamePanel(Clone)/Text"),
                        () => { a.Type("wait 0.5; tap UnitPeasant; show"); b.Type("wait 0.5; " + (b.Output.Contains("field Peasant player") ? "" : "tap UnitPeasant; ") + "show"); }), a.Output + "\n----\n" + b.Output);
                    var victory = a.Show("wait 0.1");
                    Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Victory", victory);
                    // B's first peasant fell to A's: A is paid for the kill.
                    Assert.True(Player.Number(victory, "Canvas/EndGamePanel(Clone)/KillBonus: ") > 0, victory);
                    Assert.True(Player.Number(victory, "Canvas/EndGamePanel(Clone)/Score: ") > 0, victory);
                    Assert.DoesNotContain("Text: Defeat", a.Output);
                    Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Defeat", b.Show("wait 0.1"));
                    Assert.DoesNotContain("Text: Victory", b.Output);
                    // A's units, with A's upgrade, walk on B's field too.
                    Assert.Contains(a.Output.Split('\n'), l => l.StartsWith("field Peasant player") && l.Contains("health 33/33"));
                    Assert.Contains(b.Output.Split('\n'), l => l.StartsWith("field Peasant enemy") && l.Contains("health 33/33"));
                    // The tier's units stay in the two-player progress: back in the menu, A's Monk is still locked.
                    Assert.Contains("UnlockPanel/UnlockButton", a.Show("tap MenuButton; wait 3; tap TakeReward; wait 1; tap Upgrades; wait 1; tap UpgradeMonk; wait 1"));
                    // B's very first start was this scene: its first single-player fight still offers the starter units.
                    var fight = b.Show("tap MenuButton; wait 3; tap StartBattle; wait 3; tap Continue; wait 1");
                    Assert.Contains("Canvas/ButtonsPanel/UnitPeasant", fight);
                    Assert.Contains("Canvas/ButtonsPanel/UnitSpearman", fight);
                }
            }
        }

        [Fact]
        public void CancellingOnTheWaitPanelLeavesTheRoom()
        {
            using (var a = new Session("Multiplaer", 0))
            {
                Assert.Contains("MultiplaerWaitPanel(Clone)/CancelButton", a.Show("wait 0.5; tap Tier1; wait 0.5; tap QuickGame; wait 1"));
                Assert.DoesNotContain("MultiplaerWaitPanel", a.Show("tap CancelButton; wait 1"));
                using (var b = new Session("Multiplaer", a.Port))
                {
                    var waiting = b.Show("wait 0.5; tap Tier1; wait 0.5; tap QuickGame; wait 5");
                    Assert.Contains("Canvas/MultiplaerWaitPanel(Clone)/Text: Waiting for an opponent", waiting);
                    Assert.Contains("Canvas/MultiplaerMenuPanel/Ready/QuickGame", a.Show("wait 1"));
                    Assert.Contains("Canvas/MultiplaerMenuPanel", b.Show("wait 1"));
                }
            }
        }
    }
}
