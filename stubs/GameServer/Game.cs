// Stand-in for the game's server: accounts, the round cycle, results and the frames, all in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

class Account
{
    public string Name, SessionId, FacebookId, Fname, Lname, Email, Phone, PhoneCode;
    public bool IsTrial, PhoneConfirmed, EmailConfirmed, FnameFb, LnameFb, EmailFb;
    public DateTime? LastMailSent;
}

class Conn
{
    public WebSocket Socket;
    public SemaphoreSlim SendLock = new(1, 1);
    public Account Account;
}

class Game
{
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly int[] lengths, packets;
    readonly int balance;
    readonly string version;
    readonly bool forceUpdate;
    readonly string[] motd;
    readonly object gate = new();
    readonly Dictionary<string, Account> accounts = new();
    readonly Dictionary<int, Dictionary<string, float>> results = new();
    readonly List<Conn> conns = new();
    int state, gameId, packetId;
    DateTime phaseStart = DateTime.UtcNow;

    public Game(IConfiguration c)
    {
        lengths = new[] { c.GetValue("warmup", 10), c.GetValue("game", 60), c.GetValue("result", 10) };
        packets = (c["packets"] ?? "1").Split(',').Select(int.Parse).ToArray();
        packetId = packets[0];
        balance = c.GetValue("balance", 10000);
        version = c["version"] ?? "1.0.0";
        forceUpdate = c.GetValue("forceUpdate", false);
        motd = (c["motd"] ?? "Welcome to the forex game!|Trade well and climb the ranking.").Split('|');
    }

    // Warmup (0), game (1), result (2), warmup...; each change goes to the signed-in connections.
    public async Task RunRounds(CancellationToken stop)
    {
        lock (gate)
        {
            phaseStart = DateTime.UtcNow;
        }
        while (!stop.IsCancellationRequested)
        {
            double wait = (phaseStart.AddSeconds(lengths[state]) - DateTime.UtcNow).TotalMilliseconds;
            await Task.WhenAny(Task.Delay((int)Math.Max(0, wait), stop));
            if (stop.IsCancellationRequested)
            {
                return;
            }
            List<(Conn, object)> pushes = new();
            lock (gate)
            {
                phaseStart = phaseStart.AddSeconds(lengths[state]);
                state = (state + 1) % 3;
                if (state == 1)
                {
                    gameId++;
                    packetId = packets[Random.Shared.Next(packets.Length)];
                }
                object frame = StateFrame();
                pushes.AddRange(conns.Where(c => c.Account != null).Select(c => (c, frame)));
            }
            _ = SendAll(pushes);
        }
    }

    public async Task Serve(WebSocket socket, CancellationToken aborted)
    {
        var conn = new Conn { Socket = socket };
        lock (gate)
        {
            conns.Add(conn);
        }
        try
        {
            await SendAll(new() { (conn, new { type = "motd", messages = motd }) });
            var buffer = new byte[8192];
            var text = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult received = await socket.ReceiveAsync(buffer, aborted);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    await SendAll(new() { (conn, null) });
                    break;
                }
                text.Write(buffer, 0, received.Count);
                if (received.EndOfMessage)
                {
                    try
                    {
                        using JsonDocument frame = JsonDocument.Parse(text.ToArray());
                        List<(Conn, object)> pushes = new();
                        lock (gate)
                        {
                            if (frame.RootElement.ValueKind == JsonValueKind.Object)
                            {
                                pushes = Handle(conn, frame.RootElement);
                            }
                        }
                        await SendAll(pushes);
                    }
                    catch (JsonException)
                    {
                        // Not JSON: skipped.
                    }
                    text.SetLength(0);
                }
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or IOException)
        {
            // The client closed or aborted its socket.
        }
        finally
        {
            lock (gate)
            {
                conns.Remove(conn);
                conn.Account = null;
            }
        }
    }

    // Applies one frame, under the lock, and returns the frames it sends, in order.
    List<(Conn, object)> Handle(Conn conn, JsonElement m)
    {
        object id = m.TryGetProperty("id", out JsonElement idValue) ? idValue.Clone() : null;
        List<(Conn, object)> pushes = new();
        Account me = conn.Account;
        switch (Str(m, "type"))
        {
            case "version":
                pushes.Add((conn, new { type = "version", id, currentVersion = version, forceUpdate }));
                break;
            case "login":
                string name = Str(m, "login"), sessionId = Str(m, "sessionId"), facebookId = Str(m, "facebookUserId");
                if (facebookId == "" && Str(m, "isTrial") == "true" && name != "")
                {
                    accounts.TryAdd(name, new Account { Name = name, SessionId = sessionId, IsTrial = true });
                }
                Account account = facebookId != ""
                    ? accounts.Values.FirstOrDefault(a => a.FacebookId == facebookId)
                    : accounts.GetValueOrDefault(name) is Account named && named.SessionId == sessionId ? named : null;
                pushes.Add((conn, new { type = "login", id, data = account != null ? "1" : "0", username = account?.Name ?? name }));
                break;
            case "register":
                pushes.Add((conn, new { type = "register", id, code = Register(m, me) }));
                break;
            case "user":
                // A Facebook login's session is the account's Facebook id.
                account = accounts.GetValueOrDefault(Str(m, "username"));
                if (account != null && (account.SessionId == Str(m, "sessionId") || account.FacebookId == Str(m, "sessionId")))
                {
                    foreach (Conn other in conns.Where(c => c != conn && c.Account == account))
                    {
                        other.Account = null;
                        pushes.Add((other, new { type = "kick" }));
                        Console.WriteLine(account.Name + " kicked: signed in elsewhere");
                    }
                    conn.Account = account;
                    Console.WriteLine(account.Name + " signed in");
                    pushes.Add((conn, SettingsFrame(account)));
                    pushes.Add((conn, StateFrame()));
                }
                break;
            case "unuser":
                conn.Account = null;
                break;
            case "state":
                pushes.Add((conn, StateFrame()));
                break;
            case "ranking":
                var data = Scores(gameId).OrderByDescending(s => s.Value).Select(s => new { user = s.Key, score = s.Value });
                pushes.Add((conn, new { type = "ranking", title = "Ranking of game " + gameId, data = data.ToArray() }));
                break;
            case "result":
                if (me != null)
                {
                    Scores(gameId)[(me.IsTrial ? "guest_" : "") + me.Name] = Float(m, "profit");
                }
                break;
            case "message":
                if (me != null && !me.IsTrial)
                {
                    object relay = new { type = "messages", messages = new[] { new { from = me.Name, message = Str(m, "message") } } };
                    pushes.AddRange(conns.Where(c => c.Account != null).Select(c => (c, relay)));
                }
                break;
            case "datachange":
                int code = DataChange(m, me);
                pushes.Add((conn, new { type = "datachange", id, code }));
                if (code == 0)
                {
                    pushes.Add((conn, SettingsFrame(me)));
                }
                break;
            case "code":
                if (me?.PhoneCode != null && Str(m, "code") == me.PhoneCode)
                {
                    me.PhoneConfirmed = true;
                    pushes.Add((conn, SettingsFrame(me)));
                }
                break;
            case "confirmphone":
                if (me != null)
                {
                    NewPhoneCode(me);
                }
                break;
            case "confirmemail":
                if (me != null)
                {
                    Console.WriteLine("Mail to " + me.Email + ": confirm your address for " + me.Name);
                    me.LastMailSent = DateTime.UtcNow;
                    pushes.Add((conn, SettingsFrame(me)));
                }
                break;
        }
        return pushes;
    }

    int Register(JsonElement m, Account me)
    {
        string name = Str(m, "accountId"), facebookId = Str(m, "facebookUserId");
        if (name.Length < 4 || (facebookId != "" && accounts.Values.Any(a => a.FacebookId == facebookId)))
        {
            return 1;
        }
        if (accounts.ContainsKey(name))
        {
            return 2;
        }
        accounts[name] = new Account { Name = name, SessionId = Str(m, "sessionId"), FacebookId = facebookId == "" ? null : facebookId };
        int trialGameId = (int)Float(m, "trialGameId");
        if (trialGameId > 0)
        {
            Scores(trialGameId)[name] = Float(m, "trialScore");
            if (me != null && me.IsTrial)
            {
                Scores(trialGameId).Remove("guest_" + me.Name);
            }
        }
        return 0;
    }

    // Empty fields are left as they are; a phone or email counts as new when it differs.
    int DataChange(JsonElement m, Account me)
    {
        string phone = Str(m, "phone"), email = Str(m, "email"), facebookId = Str(m, "facebookId");
        if (me == null || accounts.Values.Any(a => a != me && ((email != "" && a.Email == email) || (facebookId != "" && a.FacebookId == facebookId))))
        {
            return 1;
        }
        if (phone != "" && phone != me.Phone)
        {
            me.Phone = phone;
            me.PhoneConfirmed = false;
            NewPhoneCode(me);
        }
        if (email != "" && email != me.Email)
        {
            me.Email = email;
            me.EmailConfirmed = false;
        }
        me.Fname = Str(m, "fname") is "" ? me.Fname : Str(m, "fname");
        me.Lname = Str(m, "lname") is "" ? me.Lname : Str(m, "lname");
        me.FacebookId = facebookId is "" ? me.FacebookId : facebookId;
        me.FnameFb |= Str(m, "fname_fb") == "1";
        me.LnameFb |= Str(m, "lname_fb") == "1";
        me.EmailFb |= Str(m, "email_fb") == "1";
        return 0;
    }

    static void NewPhoneCode(Account account)
    {
        account.PhoneCode = Random.Shared.Next(1000, 10000).ToString();
        Console.WriteLine("SMS to " + account.Phone + ": your code is " + account.PhoneCode);
    }

    Dictionary<string, float> Scores(int game)
    {
        results.TryAdd(game, new());
        return results[game];
    }

    // time is the second of the phase in progress, counting from 1.
    object StateFrame() => new { type = "state", state, game_id = gameId, packet_id = packetId, time = (int)(DateTime.UtcNow - phaseStart).TotalSeconds + 1 };

    object SettingsFrame(Account a) => new
    {
        type = "settings", warmupTime = lengths[0], gameTime = lengths[1], resultTime = lengths[2], balance,
        fb_connected = a.FacebookId != null, fname = a.Fname, lname = a.Lname, email = a.Email, phone = a.Phone,
        phone_confirmed = a.PhoneConfirmed, email_confirmed = a.EmailConfirmed,
        hours_till_email_resend = a.LastMailSent == null ? 24 : (DateTime.UtcNow - a.LastMailSent.Value).TotalHours,
        fname_fb = a.FnameFb, lname_fb = a.LnameFb, email_fb = a.EmailFb,
    };

    // A null frame answers the client's close.
    static async Task SendAll(List<(Conn, object)> frames)
    {
        foreach ((Conn conn, object frame) in frames)
        {
            await conn.SendLock.WaitAsync();
            try
            {
                await (frame == null
                    ? conn.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default)
                    : conn.Socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(frame, frame.GetType(), Json), WebSocketMessageType.Text, true, default));
            }
            catch (Exception)
            {
                // The connection went away meanwhile.
            }
            finally
            {
                conn.SendLock.Release();
            }
        }
    }

    static string Str(JsonElement m, string name) => !m.TryGetProperty(name, out JsonElement v) || v.ValueKind == JsonValueKind.Null
        ? "" : v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();

    static float Float(JsonElement m, string name) =>
        m.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0f;
}
