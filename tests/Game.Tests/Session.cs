using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Game.Tests
{
    /// <summary>A copy of the program that a test types into while it runs, reading what it prints.</summary>
    public sealed class Session : IDisposable
    {
        private readonly Player _player;
        private readonly bool _ownsPlayer;
        private readonly Process _process;
        private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();

        /// <summary>Port 0 gives the copy a room port of its own; another copy joins it by that port.</summary>
        public Session(string scene, int port = 0) : this(new Player(), scene, port)
        {
            _ownsPlayer = true;
        }

        /// <summary>A copy on the PlayerPrefs of an earlier player's runs.</summary>
        public Session(Player player, string scene = null, int port = 0)
        {
            _player = player;
            _player.Environment["ROOM_PORT"] = (port == 0 ? _player.Port : port).ToString();
            _process = scene == null ? _player.Start() : _player.Start(scene);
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

        public static bool Until(Func<bool> done, Action step)
        {
            for (var i = 0; i < 600 && !done(); i++)
            {
                step();
                Thread.Sleep(50);
            }
            return done();
        }

        public void Dispose()
        {
            Type("quit");
            _process.WaitForExit(10000);
            _process.Dispose();
            if (_ownsPlayer)
            {
                _player.Dispose();
            }
        }
    }
}
