// Runs the game's server stand-in alone: dotnet run --project stubs/Server -- [port] [dataFile]
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            Server s = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 5077, args.Length > 1 ? args[1] : "server-data.json");
            Console.WriteLine(s.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
