// Stands in for the game's score server: an in-memory HTTP server speaking the encrypted Backend protocol.
// Usage: mono ScoreServer.exe [KEY | KEY=UID]...  (each argument is a key for KeyExists/ConsumeKey; its uid is UID, or KEY itself)
// Listens at scheme://host:port/ of RootURL in Resources/DatabaseSettings.txt beside the program; answers any path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ScoreServer
{
    class User
    {
        public int Id;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<string> Friends = new List<string>();
    }

    class Score
    {
        public User User;
        public int Value;
        public string Country, Data, Level, Platform;
        public int[] Values = new int[9];
        public DateTime Date;
    }

    static readonly string[] UserFields = { "sessionUID", "facebookId", "alias", "firstname", "lastname", "employeeNr",
        "email", "country", "status", "location", "scoreRaw", "scorePercent", "data", "company", "department",
        "extra1", "extra2", "extra3" };
    static readonly string[] LoginIds = { "email", "alias", "facebookId", "employeeNr" };
    const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    readonly string _prefix;
    readonly HelloEncryption _enc;
    HttpListener _listener;
    readonly List<User> _users = new List<User>();
    readonly Dictionary<string, User> _sessions = new Dictionary<string, User>();
    readonly List<Score> _scores = new List<Score>();
    readonly Dictionary<string, string> _keys = new Dictionary<string, string>();
    readonly HashSet<string> _usedKeys = new HashSet<string>();

    public ScoreServer(string rootUrl, string key, string iv, params string[] keys)
    {
        var u = new Uri(rootUrl);
        _prefix = u.Scheme + "://" + u.Host + ":" + u.Port + "/";
        _enc = new HelloEncryption(key, iv);
        foreach (var k in keys)
        {
            var kv = k.Split(new[] { '=' }, 2);
            _keys[kv[0]] = kv.Length > 1 ? kv[1] : kv[0];
        }
    }

    public static (string rootUrl, string key, string iv) ReadSettings()
    {
        var s = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "DatabaseSettings.txt")));
        return ((string)s["RootURL"], (string)s["key"], (string)s["iv"]);
    }

    public static void Main(string[] args)
    {
        var s = ReadSettings();
        var server = new ScoreServer(s.rootUrl, s.key, s.iv, args);
        server.Start();
        Console.WriteLine("Score server listening on " + server._prefix);
        new ManualResetEvent(false).WaitOne();
    }

    // A stopped server can start again with its data.
    public void Start()
    {
        var listener = _listener = new HttpListener();
        listener.Prefixes.Add(_prefix);
        listener.Start();
        new Thread(() => Loop(listener)) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        _listener.Close();
    }

    void Loop(HttpListener listener)
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch { return; }
            try
            {
                string raw = null;
                foreach (var p in new StreamReader(ctx.Request.InputStream).ReadToEnd().Split('&'))
                {
                    var kv = p.Split(new[] { '=' }, 2);
                    if (kv[0] == "raw" && kv.Length > 1) raw = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
                }
                var body = Encoding.ASCII.GetBytes(_enc.Encrypt(Handle(raw)));
                var res = ctx.Response;
                res.KeepAlive = false;
                res.ContentType = "text/plain";
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
                res.Close();
            }
            catch (Exception e) { Console.WriteLine("Score server: " + e.Message); }
        }
    }

    string Handle(string raw)
    {
        JObject req;
        try { req = JObject.Parse(_enc.Decrypt(raw)); }
        catch { return Reply(2, "Request is not JSON", null); }
        try
        {
            var d = req["data"] as JObject ?? new JObject();
            switch ((string)req["method"])
            {
                case "UserLoginOrCreate": return Reply(0, "", Login(d).Fields);
                case "HighscoreSave": return Reply(0, "", Save(d));
                case "HighscoreGetToplistNoSession":
                case "HighscoreGetContestlistNoSession":
                    return Reply(0, "", Rows(Ranked(d, u => true).Take(Number(d, "numOfUsers")), 0));
                case "HighscoreGetFriendsToplist":
                    return Reply(0, "", Rows(Ranked(d, Friends(Session(d))).Take(Number(d, "numOfUsers")), 0));
                case "HighscoreGetUserlist": return Reply(0, "", Around(d, u => true));
                case "HighscoreGetFriendsUserlist": return Reply(0, "", Around(d, Friends(Session(d))));
                case "UserUpdateFriendList":
                    Session(d).Friends = ((JArray)d["friends"]).Select(f => (string)f).ToList();
                    return Reply(0, "", true);
                case "KeyExists":
                    var key = Key(d);
                    return Reply(0, "", _usedKeys.Contains(key) ? (object)new { user = "USED" } : new { user = "", uid = _keys[key] });
                case "ConsumeKey":
                    _usedKeys.Add(Key(d));
                    return Reply(0, "", true);
                default: throw new Exception("Unknown method " + req["method"]);
            }
        }
        catch (Exception e) { return Reply(2, e.Message, null); }
    }

    static string Reply(int errorType, string errorMessage, object data)
    {
        return JsonConvert.SerializeObject(new { errorType, errorMessage, data });
    }

    static string Text(JObject d, string k) { return (string)d[k] ?? ""; }
    static int Number(JObject d, string k) { return Text(d, k) == "" ? 0 : (int)d[k]; }

    string Key(JObject d)
    {
        var key = Text(d, "key");
        if (!_keys.ContainsKey(key)) throw new Exception("Unknown key " + key);
        return key;
    }

    User Session(JObject d)
    {
        var sid = Text(d, "sessionId");
        if (!_sessions.ContainsKey(sid)) throw new Exception("Unknown session " + sid);
        return _sessions[sid];
    }

    static Func<User, bool> Friends(User me)
    {
        return u => u == me || me.Friends.Contains(u.Fields["facebookId"]);
    }

    User Login(JObject d)
    {
        var type = Number(d, "type");
        if (type < 1 || type > 4) throw new Exception("Unknown login type " + type);
        var idField = LoginIds[type - 1];
        var id = Text(d, idField);
        if (id == "") throw new Exception("Missing " + idField);
        var user = _users.FirstOrDefault(u => u.Fields[idField] == id);
        if (user == null)
        {
            user = new User { Id = _users.Count + 1 };
            foreach (var f in UserFields) user.Fields[f] = "";
            _users.Add(user);
        }
        foreach (var p in d.Properties())
            if (user.Fields.ContainsKey(p.Name) && p.Name != "sessionUID") user.Fields[p.Name] = (string)p.Value ?? "";
        // Earlier sessions of the user stay valid.
        user.Fields["sessionUID"] = Guid.NewGuid().ToString("N");
        _sessions[user.Fields["sessionUID"]] = user;
        return user;
    }

    bool Save(JObject d)
    {
        var s = new Score { User = Session(d), Value = Number(d, "score"), Country = Text(d, "country"), Data = Text(d, "data"),
            Level = Text(d, "level"), Platform = Text(d, "platform"), Date = DateTime.Now };
        // Kept to the second, as it is shown in the rows.
        s.Date = s.Date.AddTicks(-(s.Date.Ticks % TimeSpan.TicksPerSecond));
        for (int i = 0; i < 9; i++) s.Values[i] = Number(d, "value" + (i + 1));
        _scores.Add(s);
        return true;
    }

    // Best score per player among the scores that pass the filters, highest first.
    List<Score> Ranked(JObject d, Func<User, bool> who)
    {
        string country = Text(d, "country"), level = Text(d, "level"), platform = Text(d, "platform"), from = Text(d, "dateFrom"), to = Text(d, "dateTo");
        var min = from == "" ? DateTime.MinValue : DateTime.Parse(from, CultureInfo.InvariantCulture);
        var max = to == "" ? DateTime.MaxValue : DateTime.Parse(to, CultureInfo.InvariantCulture);
        // A dateTo without a time includes that whole day.
        if (to != "" && !to.Contains(":")) max = max.AddDays(1).AddTicks(-1);
        return _scores.Where(s => who(s.User) && (country == "" || s.Country == country) && (level == "" || s.Level == level)
                && (platform == "" || s.Platform == platform) && s.Date >= min && s.Date <= max)
            .GroupBy(s => s.User).Select(g => g.OrderByDescending(s => s.Value).First())
            .OrderByDescending(s => s.Value).ThenBy(s => s.Date).ToList();
    }

    // The session's player's row with the given numbers of rows above and below it; empty without a score.
    List<Dictionary<string, object>> Around(JObject d, Func<User, bool> who)
    {
        var me = Session(d);
        var all = Ranked(d, who);
        int i = all.FindIndex(s => s.User == me);
        if (i < 0) return new List<Dictionary<string, object>>();
        int first = Math.Max(0, i - Number(d, "numOfUsersBefore"));
        return Rows(all.Skip(first).Take(i - first + 1 + Number(d, "numOfUsersAfter")), first);
    }

    static List<Dictionary<string, object>> Rows(IEnumerable<Score> scores, int first)
    {
        return scores.Select((s, i) =>
        {
            var r = new Dictionary<string, object> { { "position", first + i + 1 }, { "uid", s.User.Id.ToString() },
                { "firstname", s.User.Fields["firstname"] }, { "lastname", s.User.Fields["lastname"] }, { "score", s.Value },
                { "date", s.Date.ToString(DateFormat, CultureInfo.InvariantCulture) }, { "email", s.User.Fields["email"] } };
            for (int k = 0; k < 9; k++) r["value" + (k + 1)] = s.Values[k];
            r["facebook_id"] = s.User.Fields["facebookId"];
            return r;
        }).ToList();
    }
}
