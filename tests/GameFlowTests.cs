/*
 * Drives the example's splash and game scenes through the World and Host helpers, then checks the
 * resulting panel indices, analytics page views, audio sources, placed level chunks and other
 * scene state. Most tests start from Menu() or World.StartRun(), which load the scene again. Some
 * state outlives a test and is shared: the analytics view list, PlayerPrefs, AudioListener.volume,
 * the standard volume and BlackBox. Tests therefore clear Views before comparing whole lists, and
 * restore audio settings they change. Test parallelization is disabled by the assembly attribute,
 * so tests run one at a time over that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's flow through the example's game scene.
public class GameFlowTests
{
    static GameObject Find(string name) { return World.Find(name); }
    /// <summary>
    /// activeInHierarchy is false under an inactive parent, so an object counts as off even when
    /// its own flag is set.
    /// </summary>
    static bool On(string name) { return Find(name).activeInHierarchy; }
    /// <summary>
    /// The list grows across tests in one process, so a test that compares the whole list clears it
    /// first.
    /// </summary>
    static List<string> Views { get { return Google.analytics.pageViews; } }
    /// <summary>
    /// Positions are compared within 0.01 units, which absorbs float drift from movement and
    /// tweens.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }
    /// <summary>
    /// Inactive children are included in the search, but only chunks whose isActive flag is set
    /// count as placed.
    /// </summary>
    static Chunk[] Chunks() { return Find("Level").GetComponentsInChildren<Chunk>(true).Where(c => c.isActive).ToArray(); }

    // The panel (or background) the PanelManager shows: flagged active and its object on.
    static int Shown(bool background = false)
    {
        var pm = World.Get<PanelManager>("GameManager");
        // FindIndex returns the lowest matching index, or -1 if no panel qualifies. A panel counts
        // only if it is flagged active and its first tween target is on, so every panel checked
        // needs at least one tween target.
        return Array.FindIndex(background ? pm.backgroundPanels : pm.panels, p => p.isActive && p.tweenTargets[0].activeInHierarchy);
    }

    static void Menu()
    {
        // Loads the game scene directly, without the splash, and runs frames until panel 0 is the
        // shown panel.
        World.Load(Scenes.Game);
        World.RunUntil(() => Shown() == 0);
    }

    [Fact]
    public void SplashLoadsTheGameIntoTheSwedishMainMenu()
    {
        // Cleared so the check below expects exactly the one start view.
        Views.Clear();
        World.Load(Scenes.Splash);
        // The splash must hand over to the game scene and its panel 0 within a limit of 2.
        Assert.True(World.RunUntil(() => Application.loadedLevel == Scenes.Game && Shown() == 0, 2));
        Assert.Null(Find("Splash"));
        Assert.Equal(0, Shown(true));
        // The label text is localized after loading, so the test polls for it rather than reading
        // it at once.
        Assert.True(World.RunUntil(() => World.Get<UILabel>("PlayLabel").text == "SPELA", 1));
        Assert.Equal(new[] { "Android/se/gui/start/" }, Views);
        Assert.True(World.Get<AudioSource>("Music0").isPlaying);
        Assert.False(World.Get<AudioSource>("Music1").isPlaying);
    }

    [Fact] // with MusicHandler's cross-fade and TransformationResetHandler
    public void StartGameBuildsTheLevelAndActivatesThePlayerAfterItsIntro()
    {
        Menu();
        var reference = Find("PlayerReference").transform;
        // Moves the reference off the origin so the check below proves that StartGame resets it.
        reference.position = new Vector3(3, 0, 3);
        World.Send("GameManager", "StartGame");
        Assert.Equal(1, Shown());
        Assert.Equal(2, Shown(true));
        Assert.True(Near(Vector3.zero, reference.position));
        var chunks = Chunks();
        // The test expects four chunks: StartChunk, a Chunk0_ variant at the origin, and two more.
        Assert.Equal(4, chunks.Length);
        Assert.Contains(chunks, c => c.name == "StartChunk");
        Assert.Contains(chunks, c => c.name.StartsWith("Chunk0_") && Near(c.transform.position, Vector3.zero));
        Assert.True(World.Get<Camera>("GameCamera").enabled);
        Assert.False(World.Get<Camera>("DummyCamera").enabled);
        Assert.Contains("Android/se/game/start/", Views);
        AudioSource music0 = World.Get<AudioSource>("Music0"), music1 = World.Get<AudioSource>("Music1");
        // The cross-fade starts Music1 at volume 0 beside Music0. After the intro, Music0 has
        // stopped and Music1 is at full volume.
        Assert.True(music0.isPlaying && music1.isPlaying && music1.volume == 0);
        var input = World.Get<InputHandler>("Player");
        Assert.False(input.enabled);
        // Input stays off during the player's intro and must come on within a limit of 3.
        Assert.True(World.RunUntil(() => input.enabled, 3));
        Assert.False(World.Get<Rigidbody>("Player").isKinematic);
        Assert.False(music0.isPlaying);
        Assert.Equal(1f, music1.volume);
    }

    [Fact]
    public void LeavingAChunkPlacesTheNextAndEnteringOneRecordsIt()
    {
        Menu();
        World.Send("GameManager", "StartGame");
        var player = Find("Player");
        var builder = World.Get<LevelBuilder>("Level");
        // Sorting by z gives the queue in placement order at the start. From then on the loop
        // keeps that order by appending.
        var queue = Chunks().OrderBy(c => c.transform.position.z).ToList();
        Host.TriggerEnter(queue[1].gameObject, player);
        Host.TriggerEnter(queue[2].gameObject, player);
        // Entering chunks records the last one entered under CHUNK, along with the DISTANCE
        // checked next, to three decimal places.
        Assert.Equal(queue[2].name, BlackBox.Get<string>("CHUNK"));
        Assert.Equal(20f, BlackBox.Get<float>("DISTANCE"), 3);

        // Two chunks were placed with the first; a turn tile comes every chunksPerTurn placements,
        // chunks of difficulty 1 only after chunksPerLevel placements.
        var placed = new List<string>();
        // n counts placements. It starts at 3 because two chunks came with the first, and 38 exits
        // are simulated.
        for (int n = 3; n <= 40; n++)
        {
            // Read before the exit, because the exit is what places the new chunk at this point.
            var next = queue.Last().nextPosition.position;
            Host.TriggerExit(queue[0].gameObject, player);
            queue.RemoveAt(0);
            // The first chunk left is StartChunk, which is expected to be deactivated rather than
            // reused in place.
            if (n == 3) Assert.False(On("StartChunk"));
            // Single fails unless each exit adds exactly one new active chunk.
            var added = Chunks().Except(queue).Single();
            Assert.True(Near(next, added.transform.position));
            // If chunksPerTurn were 10, placements 10, 20, 30 and 40 would be turn tiles and no
            // others.
            Assert.Equal(n % builder.chunksPerTurn == 0, added.name.StartsWith("Turn"));
            if (n <= builder.chunksPerLevel) Assert.DoesNotContain("Chunk1_", added.name);
            placed.Add(added.name);
            queue.Add(added);
        }
        // This passes only if chunksPerLevel is below 40, so that difficulty-1 chunks can appear
        // within the loop.
        Assert.Contains(placed, name => name.StartsWith("Chunk1_"));
    }

    [Fact] // with the obstacle, GUIBackgroundSwitcher and DisableGameObjectOnLoggedOut, logged out and in
    public void TwoHitsEndTheRunWithTheSummaryAfterTheDelay()
    {
        World.StartRun();
        Views.Clear();
        var player = Find("Player");
        var chunk = Chunks().First(c => Near(c.transform.position, Vector3.zero));
        Host.TriggerEnter(chunk.gameObject, player);
        // Obstacles are named after their chunk with the suffix Obstacle.
        var obstacle = Find(chunk.name + "Obstacle");
        Host.TriggerEnter(obstacle, player);
        Assert.True(obstacle.GetComponent<AudioSource>().isPlaying);
        Assert.True(obstacle.animation["ObstacleHit"].enabled);
        Host.TriggerEnter(obstacle, player);
        // Views was cleared at the start of the run, so the end view and the die view naming the
        // chunk are the only two expected, in this order.
        Assert.Equal(new[] { "Android/se/game/end/", "Android/se/game/die/" + chunk.name }, Views);
        // Panel 5 comes first with background 1. The summary, panel 3, follows after the delay
        // polled below.
        Assert.Equal(5, Shown());
        Assert.Equal(1, Shown(true));
        Assert.True(World.RunUntil(() => Shown() == 3, 2));
        Assert.Empty(Chunks());
        Assert.True(player.rigidbody.isKinematic);
        Assert.True(Near(Vector3.zero, player.transform.position));
        Assert.False(World.Get<Camera>("GameCamera").enabled);
        // Logged out, the summary leaves the share button hidden.
        Assert.False(On("ShareButton"));
        Assert.True(World.RunUntil(() => !World.Get<AudioSource>("Music1").isPlaying, 2));
        Assert.True(World.Get<AudioSource>("Music0").isPlaying);
        Assert.True(World.Get<UISprite>("DefaultBackground").enabled);
        Assert.False(World.Get<UISprite>("OtherBackground").enabled);

        // Logged in, the next run's summary brings the share button back.
        World.Login("s" + Guid.NewGuid().ToString("N"));
        World.Send("GameManager", "StartGame");
        Assert.True(World.RunUntil(() => World.Get<InputHandler>("Player").enabled, 3));
        // The new run rebuilt the level, so the chunk at the origin and its obstacle are looked up
        // again.
        obstacle = Find(Chunks().First(c => Near(c.transform.position, Vector3.zero)).name + "Obstacle");
        Host.TriggerEnter(obstacle, player);
        Host.TriggerEnter(obstacle, player);
        Assert.True(World.RunUntil(() => Shown() == 3, 2));
        Assert.True(On("ShareButton") && World.Get<UIButton>("ShareButton").enabled);
    }

    [Fact]
    public void PauseResumeAndQuitFromPause()
    {
        World.StartRun();
        // Pausing the application mid-run shows panel 2 and stops time.
        Host.Pause(true);
        Assert.Equal(2, Shown());
        Assert.Equal(0f, Time.timeScale);
        // The listener volume moves to 0.2 over frames, so the test polls for it. The same value
        // becomes the standard volume.
        Assert.True(World.RunUntil(() => AudioListener.volume == 0.2f, 1));
        Assert.Equal(0.2f, AudioToggle.GetStandardVolume());
        Host.Run(0.6f); // the game panel goes off once its tween is out; resuming brings it back without the hidden indicators
        World.Send("GameManager", "ResumeGame");
        Assert.Equal(1, Shown());
        // None of the four indicator objects may be active after resuming.
        Assert.DoesNotContain(new[] { "MagnetIndicator", "AirTankIndicator", "StopSignIndicator", "LadyFromThree" }, n => World.Find(n).activeInHierarchy);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(World.RunUntil(() => AudioListener.volume == 1f, 1));
        // The run counts as playing again half a second after resuming; then paused and quit.
        Host.Run(0.6f);
        World.Send("GameManager", "PauseGame");
        World.Send("GameManager", "StopGameFromPause");
        // Quitting from pause passes through panel 5, then returns to the menu's panel 0, with
        // time and volume back at 1.
        Assert.Equal(5, Shown());
        Assert.True(World.RunUntil(() => Shown() == 0, 2));
        Assert.Empty(Chunks());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, AudioListener.volume);
        // Pausing the application in the menu changes neither the panel nor the time scale.
        Host.Pause(true);
        Assert.Equal(0, Shown());
        Assert.Equal(1f, Time.timeScale);
        // Quitting while the player's intro still runs leaves its input off.
        World.Send("GameManager", "StartGame");
        // 0.6 seconds in, the intro is still running, since a full intro takes up to 3.
        Host.Run(0.6f);
        World.Send("GameManager", "PauseGame");
        World.Send("GameManager", "StopGameFromPause");
        Assert.True(World.RunUntil(() => Shown() == 0, 2));
        // Even after the intro's time has passed, quitting earlier keeps input from being switched
        // on.
        Host.Run(2f);
        Assert.False(World.Get<InputHandler>("Player").enabled);
    }

    [Fact]
    public void ChoosingACharacterSwapsItsMeshesSoundsAndSprites()
    {
        Menu();
        foreach (var who in new[] { "Woman", "Man" })
        {
            // Sends ChooseWoman, then ChooseMan, and checks each swap in turn.
            World.Send("GameManager", "Choose" + who);
            Assert.Equal(who, World.Get<SkinnedMeshRenderer>("Model").sharedMesh.name);
            Assert.Equal("Bridge" + who, World.Get<MeshFilter>("PersonOnBridge").mesh.name);
            Assert.Same(Find("DeathEffect" + who), World.Get<PlayerParticleHandler>("Player").deathEffect);
            Assert.Same(World.Get<AudioSource>(who + "PhoneAudio"), World.Get<LevelBuilder>("Level").ladyFromThreeSound);
            // The small jump sound is pitched at 1 for the man and at 1.3 for the woman.
            Assert.Equal(who == "Man" ? 1f : 1.3f, World.Get<AudioSource>("SmallJumpAudio").pitch);
            Assert.Equal(who + "Summary", World.Get<UITexture>("SummarySprite").mainTexture.name);
            Assert.Equal(who + "Phone", World.Get<UITexture>("PhoneSprite").mainTexture.name);
        }
    }

    /// <summary>
    /// Counts PanelFinished messages, which the panel sends by name to its event receiver.
    /// </summary>
    class FinishedCounter : MonoBehaviour { public int calls; void PanelFinished() { calls++; } }

    [Fact]
    public void HowToPlayAndTermsOpenFromTheMenu()
    {
        Menu();
        // The panel's finished event is set for bringing it in only, so hiding it again does not call it.
        var howTo = World.Get<PanelManager>("GameManager").panels[5];
        var counter = Find("GameManager").AddComponent<FinishedCounter>();
        howTo.callEventOnForward = true;
        howTo.eventReceiver = counter.gameObject;
        howTo.callWhenFinished = "PanelFinished";
        World.Send("GameManager", "ShowHowToPlay");
        Assert.Equal(5, Shown());
        Assert.Equal(3, Shown(true));
        World.Send("GameManager", "ShowTOC");
        // Host.log records the web view request with the URL that GameManager holds.
        Assert.Equal("Web view: " + World.Get<GameManager>("GameManager").tocURL, Host.log.Last());
        Assert.True(World.RunUntil(() => counter.calls == 1, 2));
        // Bringing panel 0 back in hides the how-to panel. The count must stay at 1 after a
        // further second.
        World.Get<PanelManager>("GameManager").BringInPanel(0);
        Host.Run(1f);
        Assert.Equal(1, counter.calls);
    }

    [Fact]
    public void AudioToggleMutesAndTheStoredStateIsAppliedAtTheNextLoad()
    {
        // Single fails unless exactly one AudioToggle exists. OnToggle is sent by name, as a
        // button would send it.
        Action toggle = () => ((AudioToggle)UnityEngine.Object.FindObjectsOfType(typeof(AudioToggle)).Single()).SendMessage("OnToggle");
        Menu();
        toggle();
        Assert.True(On("AudioOff") && !On("AudioOn"));
        // The stored toggle state is 0 when muted and 1 when sound is on.
        Assert.Equal(0, PlayerPrefs.GetInt("AudioToggle"));
        Assert.Equal(0f, AudioListener.volume);
        // While muted, a new standard volume is stored but not applied. Unmuting applies it,
        // giving 0.5 below.
        AudioToggle.SetStandardVolume(0.5f);
        Assert.Equal(0f, AudioListener.volume);
        toggle();
        Assert.True(On("AudioOn") && !On("AudioOff"));
        Assert.Equal(1, PlayerPrefs.GetInt("AudioToggle"));
        Assert.Equal(0.5f, AudioListener.volume);
        // Restores the standard volume so later tests expect full volume.
        AudioToggle.SetStandardVolume(1f);

        toggle();
        AudioListener.volume = 1f; // as a new launch finds it
        Menu();
        // Loading the scene applies the stored mute to the listener, which was set back to 1.
        Assert.Equal(0f, AudioListener.volume);
        var muteShown = World.RunUntil(() => On("AudioOff") && !On("AudioOn"), 1);
        // Unmutes before the assert, so a failure here still leaves sound on for later tests.
        toggle(); // sound back on for the other tests
        Assert.True(muteShown);
    }

    [Fact]
    public void PhrasesLabelsAndTheLanguagePopup()
    {
        Menu();
        Host.Frame(); // the labels' Start
        // A missing key comes back as "(L): " followed by the key.
        Assert.Equal("(L): NO_SUCH_KEY", Globalizer.GetLocalizedPhrase("NO_SUCH_KEY"));
        World.Get<ComponentLocalizer>("HowToPlayLabel").forceLowercase = true;
        var both = World.Get<ComponentLocalizer>("LeaderboardLabel");
        // With both case flags set, the test expects the uppercase result, "(L): MISSING".
        both.forceUppercase = both.forceLowercase = true;
        both.phraseKey = "missing";
        Globalizer.LoadLanguage("en");
        Assert.Equal("PLAY", World.Get<UILabel>("PlayLabel").text);
        Assert.Equal("how to play", World.Get<UILabel>("HowToPlayLabel").text);
        Assert.Equal("(L): MISSING", World.Get<UILabel>("LeaderboardLabel").text);
        Globalizer.LoadLanguage("sv");
        var popup = World.Get<UIPopupList>("LanguagePopup");
        Assert.Equal(new[] { "sv", "en" }, popup.items);
        Assert.Equal("sv", popup.selection);
        // Selecting an item in the popup switches the Localization's current language.
        popup.selection = "en";
        Assert.Equal("en", Localization.instance.currentLanguage);
    }

    [Fact]
    public void DynamicContentLoadsItsImageAndOpensItsLink()
    {
        Menu();
        var button = World.Get<UIButton>("DynamicContentButton");
        Assert.False(button.enabled);
        // The button stays disabled until the dynamic content has loaded, within a limit of 3.
        Assert.True(World.RunUntil(() => button.enabled, 3));
        var content = World.Get<DynamicContentManager>("DynamicContent");
        // The loaded texture is expected to be named after the first entry's image URL.
        Assert.Equal(content.dynamicContent[0].imageURL, content.uiTexture.mainTexture.name);
        World.Send("DynamicContent", "DoLink");
        Assert.Equal("Android/se/gui/start/dynamic/", Views.Last());
        Assert.Equal("OpenURL: " + content.dynamicContent[0].linkURL, Host.log.Last());
    }

    [Fact]
    public void ViewHelpersInTheMenu()
    {
        Menu();
        Assert.Equal(30, Application.targetFrameRate);
        var rect = World.Get<Camera>("ViewportCamera").rect; // anchors at (100,600) and (500,200) on 800x480
        // Worked through the anchors: x is 100/800 = 0.125, width is (500-100)/800 = 0.5, y is
        // 200/480, and height is (600-200)/480 = 400/480.
        Assert.True(Mathf.Abs(rect.x - 0.125f) + Mathf.Abs(rect.y - 200f / 480) + Mathf.Abs(rect.width - 0.5f) + Mathf.Abs(rect.height - 400f / 480) < 1e-4f);

        var water = Find("Water");
        Assert.NotNull(water.GetComponent<Twirly>());
        Assert.True(water.renderer.material.matrices.ContainsKey("_MV") && water.renderer.material.matrices.ContainsKey("_IMV"));

        var player = Find("Player").transform;
        var fin = World.Get<Animation>("Fin")["FinSwing"];
        var splash = World.Get<ParticleSystem>("SplashParticles");
        // At y 0.25 the fin animation sits at normalized time 0.25 with no splash. The water
        // effect follows the player's x and z.
        player.position = new Vector3(3, 0.25f, 7);
        Host.Frame();
        Assert.Equal(0.25f, fin.normalizedTime, 4);
        Assert.False(splash.enableEmission);
        var effect = Find("WaterEffect").transform.position;
        Assert.True(effect.x == 3 && effect.z == 7);
        // Below the water, at y -1, the fin time is 0 and splash emission turns on.
        player.position = new Vector3(0, -1, 0);
        Host.Frame();
        Assert.Equal(0f, fin.normalizedTime);
        Assert.True(splash.enableEmission);

        var chunk = Find("Chunk0_0");
        var silver = Find("Chunk0_0Silver").transform;
        chunk.SetActiveRecursively(true);
        silver.localPosition = Vector3.one;
        chunk.SetActiveRecursively(false);
        // Reactivating the chunk puts the moved pickup back at its local position (0, 0, 10).
        chunk.SetActiveRecursively(true);
        Assert.True(Near(new Vector3(0, 0, 10), silver.localPosition));

        var model = Find("Model");
        model.SetActiveRecursively(false);
        model.SetActiveRecursively(true);
        // Right after reactivation the renderer is off. It comes back on after one frame.
        Assert.False(model.renderer.enabled);
        Host.Frame();
        Assert.True(model.renderer.enabled);

        var terms = World.Get<UIButton>("TermsButton");
        terms.isEnabled = false;
        Assert.True(World.RunUntil(() => terms.GetComponent<UISprite>().color.Equals(terms.disabledColor), 1));
        terms.enabled = false;
        // Reactivating the object brings back the disabled button component.
        terms.gameObject.SetActiveRecursively(false);
        terms.gameObject.SetActiveRecursively(true);
        Assert.True(terms.enabled);

        // The water's material scrolls (AnimateUVOffset), and AnimateMaterial puts its offsets on its material.
        var scrolled = World.Get<MeshRenderer>("Water").sharedMaterial;
        var animated = (AnimateMaterial)UnityEngine.Object.FindObjectsOfType(typeof(AnimateMaterial)).Single();
        animated.yOffset = 0.25f;
        float x = scrolled.mainTextureOffset.x;
        Host.Frame();
        // One frame moves the scrolling material's x offset by -5/60.
        Assert.Equal(x - 5f / 60, scrolled.mainTextureOffset.x, 4);
        Assert.Equal(0.25f, animated.targetMaterial.mainTextureOffset.y);
    }

    [Fact] // CameraConstraint
    public void CameraIntroFollowTurnAndShake()
    {
        Menu();
        World.Send("GameManager", "StartGame");
        var rig = Find("CameraRig").transform;
        var player = Find("Player").transform;
        Assert.True(rig.GetComponent<Animation>()["CameraIntro"].enabled);
        // The follow target is the player plus (0, 3, -8), with height held at 3.
        Func<Vector3> follow = () => { var p = player.position + new Vector3(0, 3, -8); return new Vector3(p.x, 3, p.z); };
        Assert.True(World.RunUntil(() => !rig.GetComponent<Animation>().isPlaying && Near(rig.position, follow()), 4));
        Host.Frame();
        Assert.True(Near(rig.position, follow()));
        // DoTurn takes the angle as its argument. The rig must reach a yaw of 90 within 0.01
        // degrees.
        World.Send("CameraRig", "DoTurn", 90f);
        Assert.True(World.RunUntil(() => Mathf.Abs(rig.eulerAngles.y - 90) < 0.01f, 2));
        var shake = Find("GameCamera").transform;
        World.Send("CameraRig", "DoCameraShake");
        Host.Frame();
        // One frame after DoCameraShake, the game camera is offset within the rig. It settles back
        // to zero within a limit of 1.
        Assert.NotEqual(Vector3.zero, shake.localPosition);
        Assert.True(World.RunUntil(() => shake.localPosition == Vector3.zero, 1));
    }

    class Counter
    {
        public int n;
        /// <summary>
        /// The hash follows n, so changing n after Set changes the stored object's hash without
        /// going through BlackBox.
        /// </summary>
        public override int GetHashCode() { return n; }
    }

    [Fact]
    public void BlackBoxReportsAValueChangedBehindItsBack()
    {
        string cheated = null;
        BlackBox.onCheater = key => cheated = key;
        var counter = new Counter { n = 1 };
        BlackBox.Set("Counter", counter);
        // Get returns the same instance that was stored.
        Assert.Same(counter, BlackBox.Get<Counter>("Counter"));
        Assert.Null(cheated);
        counter.n = 2;
        Assert.Same(counter, BlackBox.Get<Counter>("Counter"));
        // After the mutation, the next Get reports the key to onCheater but still returns the
        // object.
        Assert.Equal("Counter", cheated);
    }
}
