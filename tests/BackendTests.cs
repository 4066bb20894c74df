using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class BackendTests
{
    static readonly (string rootUrl, string key, string iv) S = ScoreServer.ReadSettings();
    static readonly Uri Root = new Uri(S.rootUrl);
    static BackendUserVO Login(string email, string firstName = "", string fb = "")
    {
        return World.Ask(new BackendUserCreateOrLogin(Backend.LoginType.Email, firstName, email: email, facebookId: fb));
    }

    static string Scored(string email, int score, string country, string fb = "")
    {
        var s = Login(email, fb: fb).sessionUID;
        Assert.True(World.Ask(new BackendHighscoreSave(s, score, country)));
        return s;
    }

    static string Rows(List<BackendHighscoreVO> rows) { return string.Join(" ", rows.Select(r => r.position + ":" + r.email)); }

    // J1: logging in again with the same email finds the same user (its first name and country) with a new session.
    [Fact]
    public void EmailLoginTwiceGivesSameUserNewSession()
    {
        var first = World.Ask(new BackendUserCreateOrLogin(Backend.LoginType.Email, "Ann", country: "se", email: "j1@t"));
        var again = Login("j1@t");
        Assert.Equal("j1@t", again.email);
        Assert.Equal("Ann", again.firstname);
        Assert.Equal("se", again.country);
        Assert.NotEqual("", first.sessionUID);
        Assert.NotEqual(first.sessionUID, again.sessionUID);
    }

    // J1: the identifier of the chosen login type is required.
    [Fact]
    public void LoginWithoutItsIdentifierThrows()
    {
        Assert.Throws<UnityException>(() => new BackendUserCreateOrLogin(Backend.LoginType.Alias, "Ann"));
        Assert.Throws<UnityException>(() => new BackendUserCreateOrLogin(Backend.LoginType.Facebook, email: "j1b@t"));
    }

    // J2: the top list holds only the filter's scores, best first, cut to numUsers.
    [Fact]
    public void TopListFiltersRanksAndLimits()
    {
        Scored("j2a@t", 50, "J2");
        Scored("j2b@t", 70, "J2");
        Scored("j2c@t", 60, "J2");
        Scored("j2d@t", 90, "XX");
        Assert.Equal("1:j2b@t 2:j2c@t", Rows(World.Ask(new BackendHighscoreTopList(2, "J2"))));
    }

    // J3
    [Fact]
    public void ContestListHoldsTheScore()
    {
        Scored("j3@t", 40, "J3");
        var rows = World.Ask(new BackendHighscoreContestList(10, "J3"));
        Assert.Equal("1:j3@t", Rows(rows));
        Assert.Equal(40, rows[0].score);
    }

    // J11 and J4: after the friend list is sent, the friends top list holds the player and the friend only.
    [Fact]
    public void FriendsTopListFollowsTheSentFriendList()
    {
        var me = Scored("j4a@t", 10, "J4", "f4a");
        Scored("j4b@t", 30, "J4", "f4b");
        Scored("j4c@t", 20, "J4", "f4c");
        Assert.True(World.Ask(new BackendUserUpdateFriendList(me, new ArrayList { "f4b" })));
        Assert.Equal("1:j4b@t 2:j4a@t", Rows(World.Ask(new BackendHighscoreTopFriendList(me, 10, "J4"))));
    }

    // J5: the rows around the player, with their positions in the whole list.
    [Fact]
    public void UserListShowsRowsAroundThePlayer()
    {
        Scored("j5a@t", 40, "J5");
        Scored("j5b@t", 30, "J5");
        var me = Scored("j5c@t", 20, "J5");
        Scored("j5d@t", 10, "J5");
        Assert.Equal("2:j5b@t 3:j5c@t 4:j5d@t", Rows(World.Ask(new BackendHighscoreUserList(me, 1, 1, "J5"))));
    }

    // J6: the rows around the player among friends only.
    [Fact]
    public void FriendsUserListShowsFriendsAroundThePlayer()
    {
        var me = Scored("j6a@t", 20, "J6", "f6a");
        Scored("j6b@t", 30, "J6", "f6b");
        Scored("j6c@t", 40, "J6", "f6c");
        Scored("j6d@t", 10, "J6", "f6d");
        World.Ask(new BackendUserUpdateFriendList(me, new ArrayList { "f6b", "f6d" }));
        Assert.Equal("1:j6b@t 2:j6a@t", Rows(World.Ask(new BackEndHighscoreUserFriendList(me, 1, 0, "J6"))));
    }

    // J7: the saved score and its values come back in the rows.
    [Fact]
    public void SavedScoreShowsInTheRows()
    {
        var s = Login("j7@t").sessionUID;
        Assert.True(World.Ask(new BackendHighscoreSave(s, 123, "J7", "", 1, "", 1, 2, 3, 4, 5, 6, 7, 8, 9)));
        var row = World.Ask(new BackendHighscoreTopList(10, "J7")).Single();
        Assert.Equal(new[] { 123, 1, 9 }, new[] { row.score, row.value1, row.value9 });
    }

    // J9 and J10: a key gives its uid until it is consumed, then "USED".
    [Fact]
    public void KeyGivesUidThenUsedAfterConsume()
    {
        Assert.Equal("uid9", World.Ask(new BackendKeyQuery("KEY9")));
        Assert.True(World.Ask(new BackendKeyUpdate("KEY9", "j9@t")));
        Assert.Equal("USED", World.Ask(new BackendKeyQuery("KEY9")));
    }

    // J12: the server's error reaches onError with its type and message.
    [Fact]
    public void ServerErrorGoesToOnError()
    {
        var r = World.Request(new BackendHighscoreUserList("nosession"));
        Assert.Equal(ErrorId.UnknownError, r.error);
        Assert.Equal("Unknown session nosession", r.msg);
    }

    static void Answer(TcpListener l, string response)
    {
        Task.Run(() =>
        {
            using (var c = l.AcceptTcpClient())
            {
                var s = c.GetStream();
                var b = Encoding.ASCII.GetBytes(response);
                s.Write(b, 0, b.Length);
                c.Client.Shutdown(SocketShutdown.Send);
                c.ReceiveTimeout = 5000;
                try { while (s.Read(new byte[4096], 0, 4096) > 0) { } } catch (Exception) { }
            }
        });
    }

    // J12: a reply that is not a JSON object, an HTTP failure and no reply within Timeout, on the settings' port.
    [Fact]
    public void BadRepliesGiveUnknownErrorOrTimeout()
    {
        World.Server.Stop();
        var l = new TcpListener(IPAddress.Parse(Root.Host), Root.Port);
        l.Start();
        var timeout = Backend.Instance._databaseSettings.Timeout;
        try
        {
            var text = new HelloEncryption(S.key, S.iv).Encrypt("Service unavailable");
            Answer(l, "HTTP/1.1 200 OK\r\nContent-Length: " + text.Length + "\r\nConnection: close\r\n\r\n" + text);
            var r = World.Request(new BackendHighscoreTopList());
            Assert.Equal((ErrorId?)ErrorId.UnknownError, r.error);
            Assert.Equal("Service unavailable", r.msg);

            Answer(l, "HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            r = World.Request(new BackendHighscoreTopList());
            Assert.Equal((ErrorId?)ErrorId.UnknownError, r.error);
            Assert.StartsWith("500", r.msg);

            Backend.Instance._databaseSettings.Timeout = 0.5f;
            r = World.Request(new BackendHighscoreTopList());
            Assert.Equal((ErrorId?)ErrorId.Timeout, r.error);
        }
        finally
        {
            Backend.Instance._databaseSettings.Timeout = timeout;
            l.Stop();
            World.Server.Start();
        }
    }

    // J7 and J8: a timed-out save is queued, stored at quit, loaded at the next start and resent by PerformCached.
    [Fact]
    public void TimedOutSaveIsQueuedStoredLoadedAndResent()
    {
        var s = Login("j8@t").sessionUID;
        World.Server.Stop();
        var silent = new TcpListener(IPAddress.Parse(Root.Host), Root.Port);
        silent.Start();
        var timeout = Backend.Instance._databaseSettings.Timeout;
        try
        {
            Backend.Instance._databaseSettings.Timeout = 0.5f;
            Assert.Equal((ErrorId?)ErrorId.Timeout, World.Request(new BackendHighscoreSave(s, 88, "J8"), true).error);
            Backend.Instance._databaseSettings.Timeout = timeout;
            Host.Quit();
            UnityEngine.Object.Destroy(Backend.Instance.gameObject);
        }
        finally
        {
            silent.Stop();
            World.Server.Start();
        }

        int logged = Host.log.Count;
        Backend.Instance.PerformCached();
        Assert.True(World.RunUntil(() => Host.log.Skip(logged).Contains("Cached query success")));
        Assert.Equal(88, World.Ask(new BackendHighscoreTopList(10, "J8")).Single().score);
    }

    // J14 and J13's log: the database test screen logs in, submits and lists the row; HelloEncryptionTest logs its round trip.
    [Fact]
    public void DatabaseScreenLogsInSubmitsAndListsTheRow()
    {
        World.NewServer(); // an empty server, so the new row is in the top ten
        int logged = Host.log.Count;
        World.Load(Scenes.Database);
        var lines = Host.log.Skip(logged).ToList();
        int i = lines.IndexOf("originalstring");
        Assert.Equal(new[] { "originalstring", "originalstring" }, new[] { lines[i], lines[i + 2] });
        Assert.NotEqual("originalstring", lines[i + 1]);

        Func<string, bool> feedback = t => Host.gui.Any(g => g.StartsWith("TextArea: ") && g.Contains(t));
        Assert.DoesNotContain("Button: Submit dummy-score", Host.gui);
        Host.Type("j14@t");
        Host.Click("Login");
        Assert.True(World.RunUntil(() => Host.gui.Contains("Button: Submit dummy-score")));
        Assert.Contains("Button: GetUserHighscore", Host.gui);
        Host.Click("Submit dummy-score");
        Assert.True(World.RunUntil(() => feedback("Submit success!")));
        Host.Click("GetHighscore");
        Assert.True(World.RunUntil(() => feedback("email: j14@t")));
    }
}
