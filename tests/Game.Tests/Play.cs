using System.Linq;

namespace Game.Tests
{
    /// <summary>Command lines that several tests type.</summary>
    internal static class Play
    {
        /// <summary>Boss tutorial closed by a click, village tutorial closed by a click.</summary>
        public const string Tutorial = "wait 7; mouse down 960 600; mouse up 960 600; wait 3; mouse down 960 600; mouse up 960 600; wait 1";

        /// <summary>The first start: the loading panel's continue, then the tutorial.</summary>
        public const string FirstStart = "wait 3; tap Continue; " + Tutorial;

        /// <summary>Taps the starter units' buttons once a second.</summary>
        public static string SendUnits(int seconds, params string[] units)
        {
            var names = units.Length == 0 ? new[] { "UnitPeasant", "UnitSpearman" } : units;
            return string.Concat(Enumerable.Repeat(string.Concat(names.Select(n => "tap " + n + "; ")) + "wait 1; ", seconds));
        }

        /// <summary>The first fight, won with the starter units.</summary>
        public static readonly string FirstFightWon = FirstStart + "; " + SendUnits(60);
    }
}
