// Starts the game as the Unity player would: loads the boot scene (or runs a command file) and runs the frame loop.
using System;
using System.IO;

namespace GamePlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("PLAYER_DATA")
                       ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "obreza-player");
            var runner = new Runner(data, Console.Out);
            runner.Boot();
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            for (string line; (line = input.ReadLine()) != null;)
                if (!runner.Run(line)) break;
            return 0;
        }
    }
}
