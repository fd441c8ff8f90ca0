// Stand-in for the game's server: the command line (--port N --round SECONDS --seed N --version V --maintenance).
using StandInServer;

var o = new ServerOptions();
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--port": o.Port = int.Parse(args[++i]); break;
        case "--round": o.Round = int.Parse(args[++i]); break;
        case "--seed": o.Seed = int.Parse(args[++i]); break;
        case "--version": o.Version = args[++i]; break;
        case "--maintenance": o.Maintenance = true; break;
    }
}

var app = GameServer.Start(o);
Console.WriteLine($"listening on http://127.0.0.1:{o.Port}");
app.WaitForShutdown();
