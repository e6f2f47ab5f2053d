using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>Two copies of the program, each with its own PlayerPrefs, meet in the loopback room.</summary>
    public class TwoPlayerTests
    {
        private sealed class Copy : IDisposable
        {
            private readonly Player _player = new Player();
            private readonly Process _process;
            private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();

            public Copy(int port)
            {
                _player.Environment["ROOM_PORT"] = (port == 0 ? _player.Port : port).ToString();
                _process = _player.Start("Multiplaer");
                _process.OutputDataReceived += (s, e) => { if (e.Data != null) _lines.Enqueue(e.Data); };
                _process.BeginOutputReadLine();
            }

            public int Port => _player.Port;

            public string Output => string.Join("\n", _lines);

            /// <summary>Types the commands and a show, and waits for that show to be printed whole.</summary>
            public string Show(string commands)
            {
                var shows = _lines.Count(l => l.StartsWith("music "));
                Type(commands + "; show");
                Until(() => _lines.Count(l => l.StartsWith("music ")) > shows, () => { });
                return Output.Substring(Output.LastIndexOf("scene ", StringComparison.Ordinal));
            }

            public void Type(string commands)
            {
                _process.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
                _process.StandardInput.Flush();
            }

            public void Dispose()
            {
                Type("quit");
                _process.WaitForExit(10000);
                _process.Dispose();
                _player.Dispose();
            }
        }

        private static bool Until(Func<bool> done, Action step)
        {
            for (var i = 0; i < 600 && !done(); i++)
            {
                step();
                Thread.Sleep(50);
            }
            return done();
        }

        [Fact]
        public void TwoCopiesPlayAFightToAWinnerAndALoser()
        {
            using (var a = new Copy(0))
            using (var b = new Copy(a.Port))
            {
                a.Type("wait 0.5; tap Tier0; wait 0.5; tap UpgradePeasant; wait 0.5; tap UpgradeParamPanel(Clone)[0]/UpgradeButton; tap CloseButton; wait 0.5; tap QuickGame");
                b.Type("wait 0.5; tap Tier0; wait 0.5; tap QuickGame");
                Assert.True(Until(() => a.Output.Contains("Canvas/EndGamePanel(Clone)/Text") && b.Output.Contains("Canvas/EndGamePanel(Clone)/Text"),
                    () => { a.Type("wait 0.5; tap UnitPeasant; show"); b.Type("wait 0.5; show"); }), a.Output + "\n----\n" + b.Output);
                Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Victory", a.Show("wait 0.1"));
                Assert.DoesNotContain("Text: Defeat", a.Output);
                Assert.Contains("Canvas/EndGamePanel(Clone)/Text: Defeat", b.Show("wait 0.1"));
                Assert.DoesNotContain("Text: Victory", b.Output);
                // A's units, with A's upgrade, walk on B's field too.
                Assert.Contains(a.Output.Split('\n'), l => l.StartsWith("field Peasant player") && l.Contains("health 33/33"));
                Assert.Contains(b.Output.Split('\n'), l => l.StartsWith("field Peasant enemy") && l.Contains("health 33/33"));
            }
        }

        [Fact]
        public void CancellingOnTheWaitPanelLeavesTheRoom()
        {
            using (var a = new Copy(0))
            {
                Assert.Contains("MultiplaerWaitPanel(Clone)/CancelButton", a.Show("wait 0.5; tap Tier1; wait 0.5; tap QuickGame; wait 1"));
                Assert.DoesNotContain("MultiplaerWaitPanel", a.Show("tap CancelButton; wait 1"));
                using (var b = new Copy(a.Port))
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
