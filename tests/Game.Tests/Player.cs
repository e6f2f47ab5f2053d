/*
 * Runs the game as a separate dotnet process for each Run. PLAYERPREFS_FILE points at a temp file
 * of this Player and ROOM_PORT at a port of this Player, so all runs of one Player share saved
 * state while other Players get their own. Run sends the whole script on standard input and
 * returns everything printed. LastShow and Number parse that text, and Dispose deletes the prefs
 * file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Game.Tests
{
    /// <summary>
    /// Plays the program as a player would: a copy of the start command with its own PlayerPrefs
    /// file, fed typed commands on standard input; the output is what it printed.
    /// </summary>
    public sealed class Player : IDisposable
    {
        /// <summary>
        /// Seeds the ports from the process id: 42000 + (pid % 1000) * 20. For example, pid 12345
        /// gives 42000 + 345*20 = 48900.
        /// </summary>
        private static int _nextPort = 42000 + System.Environment.ProcessId % 1000 * 20;
        public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        /// <summary>
        /// Interlocked.Add returns the new value, so the first Player gets seed + 10 and each later
        /// one is 10 higher.
        /// </summary>
        public readonly int Port = System.Threading.Interlocked.Add(ref _nextPort, 10);
        /// <summary>
        /// These variables are applied after the two defaults in Start, so they can override them.
        /// </summary>
        public readonly System.Collections.Generic.Dictionary<string, string> Environment = new System.Collections.Generic.Dictionary<string, string>();

        public string Run(string commands, params string[] args)
        {
            using (var process = Start(args))
            {
                // "; " is replaced before ";" so no leading space is left on a command, and quit
                // is appended as the last command. Closing input afterwards lets the program read
                // to the end.
                process.StandardInput.Write(commands.Replace("; ", "\n").Replace(";", "\n") + "\nquit\n");
                process.StandardInput.Close();
                // Both streams are read asynchronously before waiting, so neither pipe can fill up
                // and stall the child.
                var output = process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEndAsync();
                // A run gets 240 seconds; past that the process is killed and the output so far
                // goes into the exception.
                if (!process.WaitForExit(240000))
                {
                    process.Kill();
                    throw new TimeoutException("The program did not end: " + output.Result);
                }
                // Any text on standard error fails the run, whatever the exit.
                if (errors.Result.Length > 0)
                {
                    throw new Exception("The program reported errors:\n" + errors.Result + "\nOutput:\n" + output.Result);
                }
                return output.Result;
            }
        }

        public Process Start(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            // Example.dll is taken from the test assembly's own directory.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            foreach (var arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["PLAYERPREFS_FILE"] = PrefsFile;
            info.Environment["ROOM_PORT"] = Port.ToString();
            foreach (var variable in Environment)
            {
                info.Environment[variable.Key] = variable.Value;
            }
            return Process.Start(info);
        }

        /// <summary>The last `show` in the output, as its lines.</summary>
        public static string[] LastShow(string output)
        {
            // Starts at the last "scene " header and trims carriage returns from each line. If the
            // output has no header, start is -1 and Substring throws.
            var start = output.LastIndexOf("scene ", StringComparison.Ordinal);
            return output.Substring(start).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        }

        /// <summary>The number after a line's prefix, as in "Canvas/Money: 120".</summary>
        public static int Number(string show, string prefix)
        {
            // Uses the first line with the prefix and parses the trimmed remainder. It throws if
            // no line matches or the rest is not an integer.
            var line = show.Split('\n').First(l => l.StartsWith(prefix));
            return int.Parse(line.Substring(prefix.Length).Trim());
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file was never written.
            File.Delete(PrefsFile);
        }
    }
}
