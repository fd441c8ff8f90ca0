// Starts the program: `dotnet run --project host -- [server URL]`. Commands are read from standard input,
// one a line, while the frames run; the end of input quits.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace GameHost
{
    static class Program
    {
        static void Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            Player.Boot(args.Length > 0 ? args[0] : Scenes.ServerUrl);
            while (!Player.Quit)
            {
                if (lines.TryTake(out var line)) Console.Write(Player.Execute(line));
                else Player.Frame();
            }
        }
    }
}
