using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    static void True(bool condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) { Assert.True(condition, "line " + line); }
    static GameObject Player { get { return World.Find("Player"); } }
    static Vector3 Pos { get { return Player.transform.position; } }
    static PlayerStateHandler State { get { return Player.GetComponent<PlayerStateHandler>(); } }
    static bool Active(string name) { return World.Find(name).activeInHierarchy; }
    static string Text(string label) { return World.Get<UILabel>(label).text; }
    static bool UiReady { get { return World.Get<UICamera>("UICamera").enabled; } }
    static string NewId() { return "g" + Guid.NewGuid().ToString("N").Substring(0, 10); }

    static void Still()
    {
        Host.SetButton("mouse0", false);
        Host.SetAcceleration(Vector3.zero);
    }

    static void Run()
    {
        Still();
        World.StartRun();
    }

    // Places a chunk as the level builder does, at the player plus z.
    static void Place(string chunk, float z = 0)
    {
        var c = World.Get<Chunk>(chunk);
        if (!c.isActive) c.ActivateChunk(new ChunkInfo(Pos + new Vector3(0, 0, z), Quaternion.identity));
    }

    // The host's trigger enter, with the trigger's chunk placed first when the level builder has not placed it.
    static void Enter(string trigger)
    {
        var chunk = World.Find(trigger).transform.parent.GetComponent<Chunk>();
        if (chunk != null) Place(chunk.name);
        Host.TriggerEnter(World.Find(trigger), Player);
    }

    static void Die()
    {
        Enter("Chunk0_0Obstacle");
        Enter("Chunk0_0Obstacle");
        True(World.RunUntil(() => Active("SummaryPanel"), 3));
    }

    // A Facebook user on the server with a score, saved through Backend.
    static void Scored(string fb, int score)
    {
        var user = World.Ask(new BackendUserCreateOrLogin(Backend.LoginType.Facebook, "F" + fb, "L", facebookId: fb));
        True(World.Ask(new BackendHighscoreSave(user.sessionUID, score)));
    }

    static int? Best(string fb)
    {
        var row = World.Ask(new BackendHighscoreTopList(1000)).FirstOrDefault(r => r.facebookID == fb);
        return row == null ? (int?)null : row.score;
    }

    // Tilt turns the fish and its turn weight and steers it to one side and back; a held touch dives, the release
    // jumps, a touch held while falling into the water dives with particles and sound, and the fish floats back.
    [Fact]
    public void TiltTurnsTouchDivesReleaseJumpsAndTheFishFloatsBack()
    {
        Run();
        var anim = Player.GetComponent<Animation>();
        Host.SetAcceleration(new Vector3(0, -0.5f, 0));
        True(World.RunUntil(() => anim["TurnRight"].weight > 0.5f && Player.transform.localEulerAngles.y > 5 && Pos.x > 1, 3));
        Host.SetAcceleration(new Vector3(0, 0.5f, 0));
        True(World.RunUntil(() => Pos.x < 0.5f, 3));
        Host.SetAcceleration(Vector3.zero);
        Host.SetButton("mouse0", true);
        True(World.RunUntil(() => Pos.y < -2, 3));
        Host.SetButton("mouse0", false);
        True(World.RunUntil(() => Pos.y > 1, 2));
        Host.SetButton("mouse0", true);
        True(World.RunUntil(() => World.Get<ParticleSystem>("DiveParticles").particleCount > 0, 3));
        True(World.Get<AudioSource>("DiveAudio").isPlaying);
        Host.SetButton("mouse0", false);
        True(World.RunUntil(() => Math.Abs(Pos.y + 0.5f) < 0.3f && Math.Abs(Player.rigidbody.velocity.y) < 0.3f, 5));
    }

    // A turn entered in the air waits for the water, then turns reference, velocity and camera rig.
    [Fact]
    public void TurnInTheAirWaitsForTheWaterThenTurnsReferenceVelocityAndCamera()
    {
        Run();
        Host.SetButton("mouse0", true);
        True(World.RunUntil(() => Pos.y < -1, 2));
        Host.SetButton("mouse0", false);
        True(World.RunUntil(() => Pos.y > 1, 2));
        var reference = World.Find("PlayerReference").transform;
        Enter("TurnRightTileTurn");
        True(Active("TurnRightEffect"));
        World.RunUntil(() => Pos.y <= 0.2f || reference.eulerAngles.y != 0, 3);
        True(Pos.y <= 0.2f);
        Func<Transform, bool> turned = t => Math.Abs(Mathf.DeltaAngle(t.eulerAngles.y, 90)) < 0.1f;
        True(World.RunUntil(() => turned(reference) && turned(World.Find("CameraRig").transform), 2));
        var v = Player.rigidbody.velocity;
        True(v.x > 5 && Math.Abs(v.z) < 0.1f);
    }

    // Score pickups count and add; a stop sign heals; the magnet draws a near pickup, then ends; the air tank dives,
    // blocks other power-ups, then makes a hit harmless; a spawn pickup places the pickup chunk with the lady and her sound.
    [Fact]
    public void PickupsScoreHealAttractDiveProtectAndSpawn()
    {
        Run();
        var pickups = Player.GetComponent<PlayerPickupHandler>();
        Enter("Chunk0_0Silver");
        Enter("Chunk0_0Gold");
        Assert.Equal(new[] { 1, 1 }, new[] { BlackBox.Get<int>("SILVER"), BlackBox.Get<int>("GOLD") });
        Assert.Equal(40f, BlackBox.Get<float>("Score"));

        Enter("Chunk0_0Obstacle");
        True(State.IsHurt());
        Enter("Chunk0_2StopSign");
        Assert.False(State.IsHurt());

        pickups.magnetPickupDuration = pickups.airTankPickupDuration = 0.5f; // shorter power-ups keep the test quick
        Enter("Chunk0_0Magnet");
        Place("Chunk1_1", -8);
        var silver = World.Find("Chunk1_1Silver").transform;
        True(World.RunUntil(() => Vector3.Distance(silver.position, Pos) < 0.5f, 1));
        True(World.RunUntil(() => !pickups.magnetPickupObject.enabled, 2));

        Enter("Chunk0_1AirTank");
        float start = Time.time;
        Enter("Chunk0_3Spawn");
        Assert.False(Active("PickupChunk"));
        True(World.RunUntil(() => Pos.y < -2, 1));
        World.RunUntil(() => Time.time > start + 0.8f);
        Enter("Chunk0_0Obstacle");
        Assert.False(State.IsHurt());

        Enter("Chunk1_4Spawn");
        True(Active("PickupChunk"));
        True(World.Get<LevelBuilder>("Level").ladyFromThreeSound.isPlaying);
        True(World.RunUntil(() => Active("LadyFromThree"), 1));
        Assert.Equal(new[] { 1, 1, 1 }, new[] { BlackBox.Get<int>("MAGNET"), BlackBox.Get<int>("SCUBA"), BlackBox.Get<int>("HEALTH") });
    }

    // Targetting shows the crosshair; end and fire launch the torpedo forward; reset hides it.
    [Fact]
    public void TorpedoTargetsFiresAndResets()
    {
        World.Load(Scenes.Game);
        Enter("Chunk1_0MissileTarget");
        True(Active("Crosshair"));
        Enter("Chunk1_0MissileEndTargetting");
        Host.Frame();
        Enter("Chunk1_0MissileFire");
        var torpedo = World.Find("Torpedo(Clone)");
        True(World.RunUntil(() => torpedo.activeInHierarchy, 1));
        Assert.False(Active("Crosshair"));
        float z = torpedo.transform.position.z;
        Host.Run(0.1f);
        True(torpedo.transform.position.z > z + 2);
        Enter("Chunk1_0MissileReset");
        Assert.False(torpedo.activeInHierarchy);
    }

    // The rope extends to its target, holds through the turn and retracts when the turn ends; the trigger that sends
    // DoShootRope with its own target shoots it too.
    [Fact]
    public void RopeExtendsHoldsAndRetractsAfterTheTurn()
    {
        World.Load(Scenes.Game);
        var rope = World.Find("Rope").transform;
        Enter("Chunk0_4Rope");
        float d = Vector3.Distance(World.Find("Chunk0_4RopeTarget").transform.position, Pos);
        Host.Run(0.3f);
        Assert.InRange(rope.localScale.z, 0.1f, d - 1);
        True(World.RunUntil(() => Math.Abs(rope.localScale.z - d) < 0.01f, 2));
        Enter("TurnRightTileTurn");
        var reference = World.Find("PlayerReference").transform;
        True(World.RunUntil(() => rope.localScale.z < d - 0.1f, 2));
        Assert.Equal(90f, reference.eulerAngles.y, 1);
        True(World.RunUntil(() => rope.localScale.z == 0, 2));
        Enter("Chunk1_1Rope");
        var target = World.Find("Chunk1_1RopeTarget").transform;
        True(World.RunUntil(() => Math.Abs(rope.localScale.z - Vector3.Distance(target.position, Pos)) < 0.01f, 2));
    }

    // Hits in the intro are ignored; a hit hurts with effect and shake; a second one kills player, input and camera and
    // stops the game through panel 5 to the summary.
    [Fact]
    public void HitHurtsSecondHitKillsAndStopsTheGame()
    {
        Still();
        World.Load(Scenes.Game);
        World.RunUntil(() => Active("MainMenuPanel"));
        World.Send("GameManager", "StartGame");
        Enter("Chunk0_0Obstacle");
        Enter("Chunk0_0Obstacle");
        True(World.RunUntil(() => World.Get<InputHandler>("Player").enabled, 4));
        Assert.False(State.IsHurt());
        True(Active("GamePanel"));

        int logged = Host.log.Count;
        Enter("Chunk0_0Obstacle");
        True(State.IsHurt());
        True(World.Get<ParticleSystem>("DamageParticles").particleCount > 0);
        True(World.Get<AudioSource>("DamageAudio").isPlaying);
        Assert.Contains("Handheld.Vibrate", Host.log.Skip(logged));
        Host.Frame();
        Assert.NotEqual(Vector3.zero, World.Find("GameCamera").transform.localPosition);

        Enter("Chunk0_0Obstacle");
        True(Player.GetComponent<Animation>()["Death"].enabled);
        True(World.Get<AudioSource>("DeathAudio").isPlaying);
        True(Active("HowToPlayPanel"));
        float y = Pos.y;
        var rig = World.Find("CameraRig").transform;
        float rigY = rig.eulerAngles.y;
        World.Send("CameraRig", "DoTurn", 90f);
        Host.SetButton("mouse0", true);
        Host.Run(0.3f);
        Host.SetButton("mouse0", false);
        True(Pos.y > y - 0.5f); // no dive: input stopped
        Assert.Equal(rigY, rig.eulerAngles.y, 1); // no turn: camera stopped
        True(World.RunUntil(() => Active("SummaryPanel"), 2));
    }

    // A death while logged out keeps the run for the next login, which submits it once; logged in, death submits it.
    [Fact]
    public void DeathSubmitsTheRunLoggedInOrOnTheNextLogin()
    {
        Run();
        Enter("Chunk0_0Gold");
        Die();
        True(BlackBox.Get<bool>("SubmitOnLogin"));
        var fb = NewId();
        World.Login(fb);
        True(World.RunUntil(() => Best(fb) == 30));
        Assert.False(BlackBox.Get<bool>("SubmitOnLogin"));

        World.Send("GameManager", "StartGame");
        True(World.RunUntil(() => World.Get<InputHandler>("Player").enabled, 4));
        Enter("Chunk0_0Gold");
        Enter("Chunk0_0Silver");
        Die();
        True(World.RunUntil(() => Best(fb) == 40));
        Assert.False(BlackBox.Get<bool>("SubmitOnLogin"));
    }

    // The leaderboard fills its rows from the server's top list, clears the spare ones, shows the logged-out phrase
    // or the player's own position, and returns to the last panel.
    [Fact]
    public void LeaderboardShowsTopRowsAndOwnPosition()
    {
        World.Load(Scenes.Game);
        World.RunUntil(() => Active("MainMenuPanel"));
        True(World.RunUntil(() => UiReady)); // the menu's input is on after its tween
        string me = NewId();
        Scored(NewId(), 2000000000);
        Scored(me, 2000000001);
        var top = World.Ask(new BackendHighscoreTopList(5));
        World.Send("GameManager", "ShowLeaderboard");
        True(Active("LeaderboardPanel"));
        Assert.Equal("Android/se/gui/leaderboard/top/", Google.analytics.pageViews.Last());
        Assert.Equal("LOGGA IN MED FACEBOOK", Text("MeLabel"));
        True(World.RunUntil(() => Text("Entry0Score") == top[0].score.ToString()));
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(i < top.Count, Active("Entry" + i));
            Assert.Equal(i < top.Count ? top[i].firstname + " " + top[i].lastname : "", Text("Entry" + i + "Name"));
            Assert.Equal(i < top.Count ? top[i].score.ToString() : "", Text("Entry" + i + "Score"));
        }
        True(World.RunUntil(() => UiReady));
        World.Send("GameManager", "HideLeaderboard");
        True(World.RunUntil(() => Active("MainMenuPanel") && !Active("LeaderboardPanel"), 2));

        World.Login(me);
        World.Send("GameManager", "ShowLeaderboard");
        var mine = top.Single(r => r.facebookID == me);
        True(World.RunUntil(() => Text("MeLabel") == mine.position + ". " + mine.score));
    }

    // Login sets labels, share buttons and the backend user and sends the friends; logout undoes it; without an
    // account the login fails and stays logged out.
    [Fact]
    public void FacebookLoginAndLogout()
    {
        World.Load(Scenes.Game);
        string me = NewId(), friend = NewId();
        Scored(friend, 7);
        World.Login(me, friend);
        Assert.Equal(new[] { "LOGGA UT", "LOGGA UT" }, new[] { Text("LoginLabel"), Text("SummaryLabel") });
        True(World.Get<UIButton>("ShareButton").enabled);
        Assert.Equal(me, FacebookLoginManager._user.facebookId);
        var session = FacebookLoginManager._user.sessionUID;
        True(World.RunUntil(() => World.Ask(new BackendHighscoreTopFriendList(session)).Any(r => r.facebookID == friend)));

        World.Send("GameManager", "LoginLogoutFacebook");
        True(World.RunUntil(() => FacebookLoginManager._user == null));
        Assert.Equal(new[] { "LOGGA IN MED FACEBOOK", "LOGGA IN MED FACEBOOK" }, new[] { Text("LoginLabel"), Text("SummaryLabel") });
        Assert.False(World.Get<UIButton>("ShareButton").enabled);

        Prime31.FacebookAndroid.account = null;
        World.Send("GameManager", "LoginLogoutFacebook");
        True(World.RunUntil(() => Text("DebugLabel") == "No Facebook account"));
        Host.Run(0.2f);
        Assert.Null(FacebookLoginManager._user);
        Assert.Equal("LOGGA IN MED FACEBOOK", Text("LoginLabel"));
    }
}
