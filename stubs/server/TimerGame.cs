// Stand-in for the game's server: the websocket timer games, one listener port and one table row per game.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

namespace StandInServer;

// Code: the game code its smart_init load names (several scenes share G-24: the first row with it answers). Port:
// the websocket port the scene names. Outcomes: numbers drawn, 0..Outcomes-1 ("numb"). Payout: what one unit staked
// on the drawn spot pays (times the bonus) where the client sends no win_values; where it does, the win is
// win_values[numb] times the bonus. History: entries sent in "history"/"bonusHistory". WinAt: seconds from the draw
// to win_generated (negative: before it). Gap: seconds from the draw to the next start_timer. Bonuses: the bonus
// draw, each entry equally likely. Extra: more fields for the messages that carry the history, from the results,
// newest first. Also: a second game code whose scene plays the same rounds on the same port.
record TimerRule(string Code, int Port, int Outcomes, int Payout, bool WinValues, int History, int WinAt, int Gap,
    int[] Bonuses, Func<List<Result>, Dictionary<string, object>>? Extra = null, string? Also = null);

// One connected client: the player its initial_start named (null for an unknown key).
class Connection(WebSocket socket)
{
    public Player? Player;
    readonly SemaphoreSlim sending = new(1);

    public async Task Send(Dictionary<string, object> message)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(message);
        await sending.WaitAsync();
        try { await socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None); }
        catch (Exception) { } // the client went away mid-send; its receive loop ends it
        finally { sending.Release(); }
    }
}

// A player's bet in the running round: bet_values (one entry a spot) and, where sent, win_values (one an outcome).
class TimerBet(int spots, int outcomes)
{
    public int Total;
    public int[] Stakes = new int[spots];
    public double[] WinValues = new double[outcomes];
}

// Rounds: start_timer, betting for `length` seconds up to the draw, the result (win_generated) at draw + WinAt,
// the next start_timer at draw + Gap. Round 1 starts with the server. State is used under lock (state).
class TimerGame(TimerRule rule, object state, int length, Random rng)
{
    public static readonly TimerRule[] Rules =
    [
        // Scene Spin2WinTimer: a 10-number wheel, like Spin2Win Pro. The spin starts at the client's tick 0 (up to 1 s
        // late: timestamps are whole seconds) and waits 5.5 s for the result; it lands 9 s after, the refresh 2.5 s later.
        new("G-24", 25007, 10, 9, false, 10, 2, 15, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4]),
        // Scenes BlueRoulette (G-16) and GreenRoulette (G-15): a single-zero table of 156 spots, the client sends
        // win_values. The result comes at 5 s left (bets go at 10 s); the wheel turns 8 s from the draw, the balance
        // refresh follows 3.5 s later.
        new("G-16", 25009, 37, 0, true, 12, -5, 15, [1, 1, 1, 1, 1, 1, 2, 3, 5], Also: "G-15"),
        // Scenes JeetoRashiTimer, KheloRashiTimer and LuckyCard1: a 12-symbol wheel with the same timing. The client
        // shows no payout; 11, as the 10-number wheel pays 9. Bonuses within the spinners' 6 bonus sprites.
        new("G-24", 25006, 12, 11, false, 10, 2, 15, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4]),
        // Scene DoubleChance: numbers 00-99 (Bahar tens, Andar units) paid by win_values; the client spins at the draw
        // if the result is in, else gives it 2 s more; the panel is back 14 s after the draw.
        new("G-23", 25005, 100, 0, true, 7, 0, 15, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4]),
        // Scene AndarBahar: 104 outcomes, the order of the client's win_values (see AndarBahar below); the deal
        // starts at the draw and takes at most 9 s with the win popup, the balance refresh follows 1 s later.
        new("G-14", 3005, 104, 0, true, 5, 0, 12, [1, 1, 1, 1, 1, 1, 1, 2, 2, 4], AndarBahar),
    ];

    // Andar Bahar: outcome o is the house card o % 52 + 1 (rank: id % 13) won by side o / 52 (0 Andar, 1 Bahar). The
    // deal goes Bahar first, so the first card of the house card's rank lands at an even place for Bahar, an odd one
    // for Andar; at most 8 cards, so the show ends within the gap.
    static Dictionary<string, object> AndarBahar(List<Result> history)
    {
        var shown = Enumerable.Range(0, 5).Select(i => i < history.Count ? history[i].Number : -1).ToArray();
        var fields = new Dictionary<string, object>
        {
            ["history"] = shown.Select(o => o < 0 ? -1 : o % 52 + 1).ToArray(),
            ["sideHistory"] = shown.Select(o => o < 0 ? -1 : o / 52).ToArray(),
        };
        if (history.Count == 0) return fields;
        int outcome = history[0].Number, card = outcome % 52 + 1;
        var rng = new Random(history.Count * 104 + outcome); // the round's deal, the same in each of its messages
        int before = 2 * rng.Next(4) + 1 - outcome / 52;
        var deck = Enumerable.Range(1, 52).Where(c => c != card).OrderBy(_ => rng.Next()).ToList();
        fields["distributing_cards"] = deck.Where(c => c % 13 != card % 13).Take(before).Append(deck.First(c => c % 13 == card % 13)).ToArray();
        fields["numb"] = fields["win_no"] = fields["last_win_no"] = card;
        return fields;
    }

    public int Port => rule.Port;
    public bool Loads(string code) => code == rule.Code || code == rule.Also;

    readonly List<Connection> connections = [];
    readonly List<Result> results = []; // newest first
    Dictionary<Player, TimerBet> bets = [];
    long draw; // the running round's draw, Unix seconds
    bool open; // bets accepted

    static long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    public async Task Run(CancellationToken stop)
    {
        long start = NowMs / 1000;
        while (!stop.IsCancellationRequested)
        {
            List<Result> history;
            lock (state)
            {
                draw = start + length;
                bets = [];
                open = true;
                history = results.ToList();
            }
            await Broadcast(_ => Message("start_timer", history, ("last_win_no", history.Count > 0 ? history[0].Number : -1),
                ("currentServerTimeStamp", start), ("nextDrawTimeStamp", draw)));
            await Until((draw + rule.WinAt) * 1000, stop);

            var r = new Result(rng.Next(rule.Outcomes), rule.Bonuses[rng.Next(rule.Bonuses.Length)]);
            Dictionary<Player, double> wins = [];
            lock (state)
            {
                open = false;
                results.Insert(0, r);
                history = results.ToList();
                foreach (var (player, bet) in bets)
                {
                    wins[player] = (rule.WinValues ? bet.WinValues[r.Number] : bet.Stakes[r.Number] * rule.Payout) * r.Bonus;
                    player.Balance += wins[player];
                    player.Plays[rule.Code] = player.Plays.GetValueOrDefault(rule.Code) + 1;
                }
            }
            await Broadcast(c => Message("win_generated", history, ("numb", r.Number), ("bonus", r.Bonus),
                ("win_amount", c.Player != null && wins.TryGetValue(c.Player, out var w) ? w : 0),
                ("total_bet", c.Player != null && bets.TryGetValue(c.Player, out var b) ? b.Total : 0)));

            start = draw + rule.Gap;
            await Until(start * 1000, stop);
        }
    }

    // smart_init: the balance, and the number of the player's next round in this game code.
    public IResult Load(Player p, string code) =>
        Results.Json(new { success = true, game_code = code, balance = p.Balance, play_count = p.Plays.GetValueOrDefault(rule.Code) + 1 });

    static async Task Until(long unixMs, CancellationToken stop)
    {
        long wait = unixMs - NowMs;
        if (wait > 0) await Task.Delay(TimeSpan.FromMilliseconds(wait), stop);
    }

    Dictionary<string, object> Message(string type, List<Result> history, params (string key, object value)[] fields)
    {
        var m = new Dictionary<string, object> { ["messsage"] = type }; // spelled as every client reads it
        foreach (var (key, value) in fields) m[key] = value;
        var shown = Enumerable.Range(0, rule.History).Select(i => i < history.Count ? history[i] : new Result(-1, -1)).ToList();
        m["history"] = shown.Select(h => h.Number).ToArray();
        m["bonusHistory"] = shown.Select(h => h.Bonus).ToArray();
        foreach (var (key, value) in rule.Extra?.Invoke(history) ?? []) m[key] = value;
        return m;
    }

    async Task Broadcast(Func<Connection, Dictionary<string, object>> message)
    {
        List<Connection> all;
        lock (state) all = connections.ToList();
        foreach (var c in all) await c.Send(message(c));
    }

    /// <summary>One client's socket, until it closes or the server stops.</summary>
    public async Task Serve(WebSocket socket, Dictionary<string, Player> keys, CancellationToken stop)
    {
        var c = new Connection(socket);
        lock (state) connections.Add(c);
        try
        {
            var buffer = new byte[1 << 16];
            while (true)
            {
                int count = 0;
                WebSocketReceiveResult r;
                do
                {
                    r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), stop);
                    count += r.Count;
                } while (!r.EndOfMessage && count < buffer.Length);
                if (r.MessageType == WebSocketMessageType.Close) break;
                var reply = Handle(c, JsonDocument.Parse(Encoding.UTF8.GetString(buffer, 0, count)).RootElement, keys);
                if (reply != null) await c.Send(reply);
            }
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or JsonException) { }
        finally { lock (state) connections.Remove(c); }
    }

    Dictionary<string, object>? Handle(Connection c, JsonElement m, Dictionary<string, Player> keys)
    {
        lock (state)
            switch (m.GetProperty("purpose").GetString())
            {
                case "initial_start":
                    c.Player = m.TryGetProperty("game_key", out var key) && key.ValueKind == JsonValueKind.String && keys.TryGetValue(key.GetString()!, out var p) ? p : null;
                    var history = results.ToList();
                    return Message("initial_start", history, ("win_no", history.Count > 0 ? history[0].Number : -1),
                        ("currentServerTimeStamp", NowMs / 1000), ("nextDrawTimeStamp", draw));
                case "values":
                    var stakes = m.GetProperty("bet_values").EnumerateArray().Select(v => v.GetInt32()).ToArray();
                    if (c.Player == null || !open || stakes.Sum() <= 0 || stakes.Sum() > c.Player.Balance)
                        return null; // the client has no message for a refused bet
                    if (!bets.TryGetValue(c.Player, out var bet))
                        bets[c.Player] = bet = new TimerBet(stakes.Length, rule.Outcomes);
                    c.Player.Balance -= stakes.Sum();
                    bet.Total += stakes.Sum();
                    for (int i = 0; i < stakes.Length; i++) bet.Stakes[i] += stakes[i];
                    if (rule.WinValues)
                    {
                        var values = m.GetProperty("win_values").EnumerateArray().Select(v => v.GetDouble()).ToArray();
                        for (int i = 0; i < rule.Outcomes; i++) bet.WinValues[i] += values[i];
                    }
                    return new() { ["messsage"] = "bet_placed" };
                default:
                    return null;
            }
    }
}
