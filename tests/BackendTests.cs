/*
 * Tests the backend's user, highscore and key requests against a running score server, using the
 * World helpers: Ask for answers that succeed and Request for checking the error and message that
 * reach onError. Each test uses email addresses and a country string of its own, so the lists it
 * reads hold only its own rows. To fake bad replies or silence, a test stops World.Server, binds a
 * raw TcpListener to the same host and port from the settings, and restarts the server in a
 * finally block. GUI checks read the lines that the GUILayout calls record in Host.gui, and they
 * use Host.Type and Host.Click to feed input.
 */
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
    /// <summary>
    /// Read once for the class: rootUrl gives the host and port that the fake listeners bind to,
    /// and key and iv encrypt the fake reply the same way the server's replies are encrypted.
    /// </summary>
    static readonly (string rootUrl, string key, string iv) Settings = ScoreServer.ReadSettings();
    static readonly Uri Root = new Uri(Settings.rootUrl);
    /// <summary>
    /// Email login with an optional first name and Facebook id; a second login with the same email
    /// gives the same user.
    /// </summary>
    static BackendUserVO Login(string email, string firstName = "", string fb = "")
    {
        return World.Ask(new BackendUserCreateOrLogin(Backend.LoginType.Email, firstName, email: email, facebookId: fb));
    }

    /// <summary>
    /// Logs in, saves the score under the given country, asserts that the save succeeded and
    /// returns the session id, so the test can then ask for lists from that player's point of view.
    /// </summary>
    static string Scored(string email, int score, string country, string fb = "")
    {
        var s = Login(email, fb: fb).sessionUID;
        Assert.True(World.Ask(new BackendHighscoreSave(s, score, country)));
        return s;
    }

    /// <summary>
    /// Formats each row as position and email, for example "1:top-b@t 2:top-c@t", so a whole list
    /// compares as one string.
    /// </summary>
    static string Rows(List<BackendHighscoreVO> rows) { return string.Join(" ", rows.Select(r => r.position + ":" + r.email)); }

    // Logging in again with the same email finds the same user (its first name and country) with a new session.
    [Fact]
    public void EmailLoginTwiceGivesSameUserNewSession()
    {
        var first = World.Ask(new BackendUserCreateOrLogin(Backend.LoginType.Email, "Ann", country: "se", email: "login@t"));
        var again = Login("login@t");
        Assert.Equal("login@t", again.email);
        Assert.Equal("Ann", again.firstname);
        Assert.Equal("se", again.country);
        Assert.NotEqual("", first.sessionUID);
        Assert.NotEqual(first.sessionUID, again.sessionUID);
    }

    // The identifier of the chosen login type is required.
    [Fact]
    public void LoginWithoutItsIdentifierThrows()
    {
        // The constructor throws before any request is sent: Alias is given no alias, and Facebook
        // is given only an email.
        Assert.Throws<UnityException>(() => new BackendUserCreateOrLogin(Backend.LoginType.Alias, "Ann"));
        Assert.Throws<UnityException>(() => new BackendUserCreateOrLogin(Backend.LoginType.Facebook, email: "login-b@t"));
    }

    // The top list holds only the filter's scores, best first, cut to numUsers.
    [Fact]
    public void TopListFiltersRanksAndLimits()
    {
        Scored("top-a@t", 50, "top");
        Scored("top-b@t", 70, "top");
        Scored("top-c@t", 60, "top");
        Scored("top-d@t", 90, "XX");
        // Worked case: the "top" scores sort as b 70, c 60, a 50; numUsers 2 cuts a, and d's 90 is
        // left out because it is filed under "XX".
        Assert.Equal("1:top-b@t 2:top-c@t", Rows(World.Ask(new BackendHighscoreTopList(2, "top"))));
    }

    [Fact]
    public void ContestListHoldsTheScore()
    {
        Scored("contest@t", 40, "contest");
        var rows = World.Ask(new BackendHighscoreContestList(10, "contest"));
        Assert.Equal("1:contest@t", Rows(rows));
        Assert.Equal(40, rows[0].score);
    }

    // After the friend list is sent, the friends top list holds the player and the friend only.
    [Fact]
    public void FriendsTopListFollowsTheSentFriendList()
    {
        var me = Scored("friendtop-a@t", 10, "friendtop", "fb-friendtop-a");
        Scored("friendtop-b@t", 30, "friendtop", "fb-friendtop-b");
        Scored("friendtop-c@t", 20, "friendtop", "fb-friendtop-c");
        // Only b is sent as a friend, so c is missing from the friends list even though it has the
        // same country.
        Assert.True(World.Ask(new BackendUserUpdateFriendList(me, new ArrayList { "fb-friendtop-b" })));
        Assert.Equal("1:friendtop-b@t 2:friendtop-a@t", Rows(World.Ask(new BackendHighscoreTopFriendList(me, 10, "friendtop"))));
    }

    // The rows around the player, with their positions in the whole list.
    [Fact]
    public void UserListShowsRowsAroundThePlayer()
    {
        Scored("around-a@t", 40, "around");
        Scored("around-b@t", 30, "around");
        var me = Scored("around-c@t", 20, "around");
        Scored("around-d@t", 10, "around");
        // With 1 and 1, the list holds one row above the player and one below; a's 40 is ranked 1
        // and is not shown, which is why b keeps position 2 from the whole list.
        Assert.Equal("2:around-b@t 3:around-c@t 4:around-d@t", Rows(World.Ask(new BackendHighscoreUserList(me, 1, 1, "around"))));
    }

    // The rows around the player among friends only.
    [Fact]
    public void FriendsUserListShowsFriendsAroundThePlayer()
    {
        var me = Scored("friendaround-a@t", 20, "friendaround", "fb-friendaround-a");
        Scored("friendaround-b@t", 30, "friendaround", "fb-friendaround-b");
        Scored("friendaround-c@t", 40, "friendaround", "fb-friendaround-c");
        Scored("friendaround-d@t", 10, "friendaround", "fb-friendaround-d");
        World.Ask(new BackendUserUpdateFriendList(me, new ArrayList { "fb-friendaround-b", "fb-friendaround-d" }));
        // Among the player and the friends b 30, a 20 and d 10, one row is shown above and none
        // below, so d is cut; c's 40 does not count because c is not a friend, which is why b is
        // at position 1.
        Assert.Equal("1:friendaround-b@t 2:friendaround-a@t", Rows(World.Ask(new BackEndHighscoreUserFriendList(me, 1, 0, "friendaround"))));
    }

    // The saved score and its values come back in the rows.
    [Fact]
    public void SavedScoreShowsInTheRows()
    {
        var s = Login("saved@t").sessionUID;
        // The last nine arguments, 1 to 9, come back as value1 to value9; only the first and last
        // are checked, along with the score.
        Assert.True(World.Ask(new BackendHighscoreSave(s, 123, "saved", "", 1, "", 1, 2, 3, 4, 5, 6, 7, 8, 9)));
        var row = World.Ask(new BackendHighscoreTopList(10, "saved")).Single();
        Assert.Equal(new[] { 123, 1, 9 }, new[] { row.score, row.value1, row.value9 });
    }

    // A key gives its uid until it is consumed, then "USED".
    [Fact]
    public void KeyGivesUidThenUsedAfterConsume()
    {
        // Relies on the server already knowing KEY9 with the uid "uid9".
        Assert.Equal("uid9", World.Ask(new BackendKeyQuery("KEY9")));
        Assert.True(World.Ask(new BackendKeyUpdate("KEY9", "key@t")));
        Assert.Equal("USED", World.Ask(new BackendKeyQuery("KEY9")));
    }

    // The server's error reaches onError with its type and message.
    [Fact]
    public void ServerErrorGoesToOnError()
    {
        // An unknown session is reported as UnknownError, with the server's message naming the
        // session.
        var r = World.Request(new BackendHighscoreUserList("nosession"));
        Assert.Equal(ErrorId.UnknownError, r.error);
        Assert.Equal("Unknown session nosession", r.msg);
    }

    /// <summary>
    /// Serves one canned raw HTTP reply on a background task. Shutting down the send side marks the
    /// end of the reply. Reading until the client closes, or until the 5 s timeout, drains the
    /// request before disposing, so closing with unread data does not reset the connection before
    /// the reply is read.
    /// </summary>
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

    // A reply that is not a JSON object, an HTTP failure and no reply within Timeout, on the settings' port.
    [Fact]
    public void BadRepliesGiveUnknownErrorOrTimeout()
    {
        // Frees the port so the listener can bind to it.
        World.Server.Stop();
        var l = new TcpListener(IPAddress.Parse(Root.Host), Root.Port);
        l.Start();
        var timeout = Backend.Instance._databaseSettings.Timeout;
        try
        {
            // The body is encrypted with the server's key and iv, so the backend decrypts it to
            // plain text that is not a JSON object; it then reports UnknownError with that text as
            // the message.
            var text = new HelloEncryption(Settings.key, Settings.iv).Encrypt("Service unavailable");
            Answer(l, "HTTP/1.1 200 OK\r\nContent-Length: " + text.Length + "\r\nConnection: close\r\n\r\n" + text);
            var r = World.Request(new BackendHighscoreTopList());
            Assert.Equal((ErrorId?)ErrorId.UnknownError, r.error);
            Assert.Equal("Service unavailable", r.msg);

            // An empty 500 reply becomes UnknownError, with a message that starts with the status
            // code.
            Answer(l, "HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            r = World.Request(new BackendHighscoreTopList());
            Assert.Equal((ErrorId?)ErrorId.UnknownError, r.error);
            Assert.StartsWith("500", r.msg);

            // No Answer is queued this time, so the connection is never accepted and never
            // answered, and the request fails with Timeout after half a second.
            Backend.Instance._databaseSettings.Timeout = 0.5f;
            r = World.Request(new BackendHighscoreTopList());
            Assert.Equal((ErrorId?)ErrorId.Timeout, r.error);
        }
        finally
        {
            // Restored in finally, so that later tests get the normal timeout and the real server.
            Backend.Instance._databaseSettings.Timeout = timeout;
            l.Stop();
            World.Server.Start();
        }
    }

    // A timed-out save is queued, stored at quit, loaded at the next start and resent by PerformCached.
    [Fact]
    public void TimedOutSaveIsQueuedStoredLoadedAndResent()
    {
        // Logs in while the real server still runs; the session is needed for the save below.
        var s = Login("queued@t").sessionUID;
        World.Server.Stop();
        // This listener never accepts, so the save gets no reply.
        var silent = new TcpListener(IPAddress.Parse(Root.Host), Root.Port);
        silent.Start();
        var timeout = Backend.Instance._databaseSettings.Timeout;
        try
        {
            Backend.Instance._databaseSettings.Timeout = 0.5f;
            Assert.Equal((ErrorId?)ErrorId.Timeout, World.Request(new BackendHighscoreSave(s, 88, "queued"), true).error);
            Backend.Instance._databaseSettings.Timeout = timeout;
            // Quits so that the queued save is stored, then destroys the Backend, so that
            // Backend.Instance below belongs to a fresh start that loads the stored queue.
            Host.Quit();
            UnityEngine.Object.Destroy(Backend.Instance.gameObject);
        }
        finally
        {
            silent.Stop();
            World.Server.Start();
        }

        // Counts the log lines first, so only lines written after this point are searched.
        int logged = Host.log.Count;
        Backend.Instance.PerformCached();
        // Asserts that RunUntil saw the success line rather than giving up.
        Assert.True(World.RunUntil(() => Host.log.Skip(logged).Contains("Cached query success")));
        Assert.Equal(88, World.Ask(new BackendHighscoreTopList(10, "queued")).Single().score);
    }

    // The database test screen logs in, submits and lists the row; HelloEncryptionTest logs its round trip.
    [Fact]
    public void DatabaseScreenLogsInSubmitsAndListsTheRow()
    {
        World.NewServer(); // an empty server, so the new row is in the top ten
        int logged = Host.log.Count;
        World.Load(Scenes.Database);
        var lines = Host.log.Skip(logged).ToList();
        // The encryption test logs the original string, its encrypted form and the decrypted
        // string in that order, so lines i and i+2 match and line i+1 differs.
        int i = lines.IndexOf("originalstring");
        Assert.Equal(new[] { "originalstring", "originalstring" }, new[] { lines[i], lines[i + 2] });
        Assert.NotEqual("originalstring", lines[i + 1]);

        // Looks for the given text in any recorded TextArea line, which is where the screen shows
        // its feedback.
        Func<string, bool> feedback = t => Host.gui.Any(g => g.StartsWith("TextArea: ") && g.Contains(t));
        // The submit button is drawn only after a login.
        Assert.DoesNotContain("Button: Submit dummy-score", Host.gui);
        // The typed text is taken by the next TextField call, and the click is taken by the Button
        // with that label.
        Host.Type("screen@t");
        Host.Click("Login");
        Assert.True(World.RunUntil(() => Host.gui.Contains("Button: Submit dummy-score")));
        Assert.Contains("Button: GetUserHighscore", Host.gui);
        Host.Click("Submit dummy-score");
        Assert.True(World.RunUntil(() => feedback("Submit success!")));
        Host.Click("GetHighscore");
        Assert.True(World.RunUntil(() => feedback("email: screen@t")));
    }
}
