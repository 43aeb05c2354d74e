// Stands in for the game's server process: starts the server stand-in at GAME_SERVER (or the first argument) and runs until stopped.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(url))
            {
                url = "http://127.0.0.1:5080";
            }
            Server server = new Server();
            server.Log = Console.WriteLine;
            server.Start(url);
            Console.WriteLine("GameServer listening on " + server.Url + " (data: " + server.DataPath + ")");
            // The web host ends on Ctrl+C or SIGTERM.
            server.WaitForShutdown();
            return 0;
        }
    }
}
