using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Runs the example's scenes in the test process, with PlayerPrefs in a file of its own.</summary>
public static class World
{
    static World()
    {
        Scenes.Register();
        Host.prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    }

    /// <summary>Loads a level as the host would, logged out of Facebook, and runs its first frame.</summary>
    public static void Load(int level)
    {
        // Destroyed FacebookLoginManagers of earlier loads stay subscribed to the plug-in's
        // static events; a test process loads the game level many times, the game only once.
        Prime31.FacebookManager.loginSucceededEvent = null;
        Prime31.FacebookManager.loginFailedEvent = null;
        Prime31.FacebookManager.customRequestReceivedEvent = null;
        Prime31.FacebookManager.customRequestFailedEvent = null;
        Prime31.FacebookAndroid.logout();
        FacebookLoginManager._user = null;
        Time.timeScale = 1;
        Host.LoadLevel(level);
        Host.Frame();
    }

    /// <summary>Runs frames in real time until the condition holds; false when the time runs out.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 5f)
    {
        var end = Time.realtimeSinceStartup + seconds;
        while (!condition())
        {
            if (Time.realtimeSinceStartup > end) return false;
            Host.Run(1 / 60f);
        }
        return true;
    }

    public static GameObject Find(string name) { return Host.Find(name); }
    public static T Get<T>(string name) where T : Component { return Host.Find(name).GetComponent<T>(); }
    public static void Send(string name, string message, object value = null) { Host.Find(name).SendMessage(message, value); }

    /// <summary>Loads the game level, waits for the menu, starts a run and waits until the intro is over.</summary>
    public static void StartRun()
    {
        Load(Scenes.Game);
        RunUntil(() => Find("MainMenuPanel").activeInHierarchy);
        Send("GameManager", "StartGame");
        RunUntil(() => Get<InputHandler>("Player").enabled);
    }

    /// <summary>Logs in through the Facebook stand-in with the given account and waits for the backend user.</summary>
    public static void Login(string fb, params string[] friends)
    {
        Assert.NotNull(Server); // started before the login's backend request
        Prime31.FacebookAndroid.account = new Hashtable { { "id", fb }, { "first_name", "F" + fb }, { "last_name", "L" }, { "email", fb + "@t" },
            { "friends", new ArrayList(friends.Select(f => new Hashtable { { "uid", f }, { "name", "N" + f } }).ToArray()) } };
        Send("GameManager", "LoginLogoutFacebook");
        Assert.True(RunUntil(() => FacebookLoginManager._user != null));
    }

    /// <summary>Sends a query through the game's Backend to the score server and waits for its answer.</summary>
    public static (T data, ErrorId? error, string msg) Request<T>(IQuery<T> q, bool saveOnFail = false)
    {
        bool done = false; T data = default(T); ErrorId? error = null; string msg = null;
        Assert.NotNull(Server); // started before the first request
        Backend.Instance.Request(q, d => { data = d; done = true; }, (e, m, _) => { error = e; msg = m; done = true; }, saveOnFail);
        Assert.True(RunUntil(() => done, 15));
        return (data, error, msg);
    }

    /// <summary>The answer of a query that must succeed.</summary>
    public static T Ask<T>(IQuery<T> q)
    {
        var r = Request(q);
        Assert.True(r.error == null, r.error + " " + r.msg);
        return r.data;
    }

    static ScoreServer server;

    /// <summary>The score server stand-in on the settings' address (with the key "KEY9", uid "uid9"), started once.</summary>
    public static ScoreServer Server
    {
        get
        {
            if (server == null)
            {
                var s = ScoreServer.ReadSettings();
                var started = new ScoreServer(s.rootUrl, s.key, s.iv, "KEY9=uid9");
                started.Start();
                server = started;
            }
            return server;
        }
    }

    /// <summary>Replaces the score server with an empty one.</summary>
    public static ScoreServer NewServer()
    {
        Server.Stop();
        server = null;
        return Server;
    }
}
