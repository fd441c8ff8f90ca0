// Stand-in for the game's server: the settings file, login, the lobby's account calls, the take- and smart-game
// routes and the timer games' websocket ports.
namespace StandInServer;

public class ServerOptions
{
    public int Port = 5080;
    public int Round = 60;
    public int? Seed;
    public string Version = "1.0";
    public bool Maintenance;
}

class Player(string name, string password, double balance)
{
    public string Name = name;
    public string Password = password;
    public double Balance = balance;
    public Dictionary<string, Seat> Seats = []; // by game code
    public Dictionary<string, int> Plays = []; // timer-game rounds played, by game code
}

// Everything one started server keeps; handlers use it under lock (state).
class ServerState
{
    public Dictionary<string, Player> Players = [];
    public Dictionary<string, Player> Keys = []; // entry key -> player
    public Dictionary<string, TakeGame> Games = [];
    public Dictionary<string, SmartGame> SmartGames = [];
}

public static class GameServer
{
    public static WebApplication Start(ServerOptions o)
    {
        var s = new ServerState();
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var baseUrl = $"http://127.0.0.1:{o.Port}";
        var timers = TimerGame.Rules.Select(rule => new TimerGame(rule, s, o.Round, o.Seed is int seed ? new Random(seed) : new Random())).ToList();
        builder.WebHost.UseUrls([baseUrl, .. timers.Select(t => $"http://127.0.0.1:{t.Port}")]);
        var app = builder.Build();

        var dir = AppContext.BaseDirectory;
        var settings = File.ReadAllText(Path.Combine(dir, "settings.xml"))
            .Replace("{base}", baseUrl).Replace("{version}", o.Version);

        foreach (var line in File.ReadAllLines(Path.Combine(dir, "players.csv")).Skip(1)) // line 1 is a comment
        {
            var c = line.Split(',');
            s.Players[c[0]] = new Player(c[0], c[1], double.Parse(c[2]));
        }
        long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (var rule in TakeGame.Rules)
            s.Games[rule.Code] = new TakeGame(rule, start, o.Round, o.Seed is int seed ? new Random(seed) : new Random());
        foreach (var rule in SmartGame.Rules)
            s.SmartGames[rule.Code] = new SmartGame(rule, o.Seed is int seed ? new Random(seed) : new Random());

        var stop = app.Lifetime.ApplicationStopping;
        foreach (var t in timers) _ = Task.Run(() => t.Run(stop));
        app.UseWebSockets();
        app.Use(async (ctx, next) =>
        {
            var timer = timers.Find(t => t.Port == ctx.Connection.LocalPort);
            if (timer == null) await next();
            else if (ctx.WebSockets.IsWebSocketRequest) await timer.Serve(await ctx.WebSockets.AcceptWebSocketAsync(), s.Keys, stop);
        });

        app.MapGet("/settings.xml", () => Results.Text(settings, "application/xml"));

        app.MapPost("/room_login", async (HttpContext ctx) =>
        {
            var f = await Form(ctx);
            string name = f["player"].ToString(), password = f["password"].ToString();
            lock (s)
            {
                if (name == "" || password == "")
                    return Fail("Please enter username and password");
                if (!s.Players.TryGetValue(name, out var p) || p.Password != password)
                    return Fail("Invalid username or password");
                var key = Guid.NewGuid().ToString("N");
                s.Keys[key] = p;
                return Results.Json(new { success = true, data = new { balance = p.Balance, entry_key = key } });
            }
        });

        MapAuth(app, s, "/player_details", (f, p, key) => o.Maintenance
            ? Fail("maintanance") // spelled as the client compares it
            : Results.Json(new { success = true, balance = p.Balance, player_id = p.Name, parent = "agent1", s_parent = "stockist1", ss_parent = "superstockist1" }));

        MapAuth(app, s, "/room_lock", (f, p, key) =>
        {
            string password = f["new_password"].ToString();
            if (f["cur_password"].ToString() != p.Password)
                return Fail("Current password is wrong");
            if (password == "" || password != f["con_password"].ToString())
                return Fail("New passwords are empty or do not match");
            p.Password = password;
            return Results.Json(new { success = true });
        });

        MapAuth(app, s, "/player_out", (f, p, key) =>
        {
            s.Keys.Remove(key);
            return Results.Json(new { success = true });
        });

        MapAuth(app, s, "/take_start", (f, p, key) => Game(s, f, g => g.Load(p)));
        MapAuth(app, s, "/take_buy_coupon", (f, p, key) => Game(s, f, g => g.Bet(p, f)));
        MapAuth(app, s, "/take_win", (f, p, key) => Game(s, f, g => g.Win(p)));
        MapAuth(app, s, "/take_prize_take", (f, p, key) => Game(s, f, g => g.Claim(p)));
        MapAuth(app, s, "/time_adj", (f, p, key) => Game(s, f, g => g.Clock()));
        MapAuth(app, s, "/smart_init", (f, p, key) => timers.Find(t => t.Code == f["game_code"].ToString()) is { } timer
            ? timer.Load(p) : Smart(s, f, g => g.Load(p)));
        MapAuth(app, s, "/smart_buy", (f, p, key) => Smart(s, f, g => g.Bet(p, f["bet_values"].ToString(), f["win_values"].ToString())));

        app.StartAsync().Wait();
        return app;
    }

    internal static IResult Fail(string message) => Results.Json(new { success = false, message });

    static async Task<IFormCollection> Form(HttpContext ctx) =>
        ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;

    // A POST that needs a live entry key ("Authorization: Bearer KEY"); handle runs under the state lock.
    static void MapAuth(WebApplication app, ServerState s, string path, Func<IFormCollection, Player, string, IResult> handle) =>
        app.MapPost(path, async (HttpContext ctx) =>
        {
            var f = await Form(ctx);
            var auth = ctx.Request.Headers.Authorization.ToString();
            var key = auth.StartsWith("Bearer ") ? auth["Bearer ".Length..] : "";
            lock (s)
                return s.Keys.TryGetValue(key, out var p) ? handle(f, p, key) : Fail("expired");
        });

    static IResult Game(ServerState s, IFormCollection f, Func<TakeGame, IResult> call) =>
        s.Games.TryGetValue(f["game_code"].ToString(), out var g) ? call(g) : Fail("Game not available");

    static IResult Smart(ServerState s, IFormCollection f, Func<SmartGame, IResult> call) =>
        s.SmartGames.TryGetValue(f["game_code"].ToString(), out var g) ? call(g) : Fail("Game not available");
}
