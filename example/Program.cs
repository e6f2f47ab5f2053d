using System;

namespace Example
{
    /// <summary>
    /// The start: dotnet run --project example -- [Scene] [test]. Reads commands from standard
    /// input, one a line, until end of input or quit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scene = args.Length > 0 && args[0] != "test" ? args[0] : "MainMenu";
            Host.Start(scene, Array.IndexOf(args, "test") >= 0);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Host.Execute(line, Console.Out))
                {
                    break;
                }
            }
            return 0;
        }
    }
}
