/*
 * Builds level 1 in code: a GameManager root that holds the managers, and below it the UI panels,
 * camera rig, player, water, level chunks and character data. Components are wired by assigning
 * one another's references, so most of the work is creating named children through small helpers
 * that each make an object under a parent and add components to it. Several steps rely on order:
 * panelObjects indices follow the order of panel creation, the clip list indices map onto the
 * animation fields, and Host.Find("Chunk1_1") only succeeds after the difficulty loop has created
 * that chunk. Every panel is hidden at the end.
 */
using System.Collections.Generic;
using UnityEngine;

// Level 1, the game scene: everything sits below the GameManager root, as GameManager's
// broadcasts require. Art is blank: clips, sounds, meshes and textures are named placeholders.
public static partial class Scenes
{
    /// <summary>
    /// The same layer number is placed on each pickup and used to build the magnet's mask, 1
    /// &lt;&lt; 8 = 256, so the two stay in step.
    /// </summary>
    public const int PickupLayer = 8;
    /// <summary>
    /// Each chunk's Next marker sits 20 units ahead of it, the start chunk position is at z = -20,
    /// and turn triggers are halfway along, at z = 10.
    /// </summary>
    const float ChunkLength = 20f;
    /// <summary>
    /// Picked by (d * 5 + i) % 6: difficulty 0 gets Magnet, AirTank, StopSign, Spawn, Rope and
    /// difficulty 1 gets Missile, Magnet, AirTank, StopSign, Spawn.
    /// </summary>
    static readonly string[] Specials = { "Magnet", "AirTank", "StopSign", "Spawn", "Rope", "Missile" };

    static void BuildGame()
    {
        var root = new GameObject("GameManager");
        var game = root.AddComponent<GameManager>();
        // The PanelManager is kept both on GameManager and in a local that is used below to fill
        // its panel arrays.
        var panels = game.panelManager = root.AddComponent<PanelManager>();
        var music = root.AddComponent<MusicHandler>();
        var facebook = root.AddComponent<FacebookLoginManager>();
        var characters = root.AddComponent<CharacterSelectionManager>();
        var leaderboard = root.AddComponent<LeaderboardManager>();
        root.AddComponent<AudioPlayerPrefsHandler>();
        root.AddComponent<SetTargetFPS>();
        var r = root.transform;

        // Music
        music.musicSources = new[] { Sound("Music0", r, 60f), Sound("Music1", r, 60f) };
        foreach (var m in music.musicSources) m.loop = true;

        // User interface
        var ui = Make("UIRoot", r).transform;
        var uiCamera = Make("UICamera", ui);
        panels.uiCamera = uiCamera.AddComponent<UICamera>();
        var uiCam = uiCamera.AddComponent<Camera>();
        var localization = Make("Localization", ui).AddComponent<Localization>();
        localization.languages = new[] { (TextAsset)Resources.Load("Locale/sv"), (TextAsset)Resources.Load("Locale/en") };
        localization.currentLanguage = "sv";
        // One label is shared by GameManager and FacebookLoginManager; a null phrase key means no
        // localizer is attached.
        game.debugLabel = facebook.debugLabel = Label("DebugLabel", ui, null);

        // Order matters: indices 0 to 6 here are the panelObjects indices used in the sections
        // below.
        string[] panelNames = { "MainMenuPanel", "GamePanel", "PausePanel", "SummaryPanel", "LeaderboardPanel", "HowToPlayPanel", "CharacterPanel" };
        var panelObjects = new List<Transform>();
        panels.panels = new Panel[panelNames.Length];
        // panelObjects is filled in creation order, so panelObjects[i] is the object of
        // panels.panels[i] for i 0 to 6, and the five backgrounds land at indices 7 to 11.
        for (int i = 0; i < panelNames.Length; i++) panels.panels[i] = TweenedPanel(panelNames[i], ui, panelObjects);
        panels.backgroundPanels = new Panel[5];
        for (int i = 0; i < panels.backgroundPanels.Length; i++) panels.backgroundPanels[i] = TweenedPanel("Background" + i, ui, panelObjects);

        // 0 main menu
        var menu = panelObjects[0];
        Label("PlayLabel", menu, "PLAY");
        Label("HowToPlayLabel", menu, "HOW_TO_PLAY");
        Label("LeaderboardLabel", menu, "LEADERBOARD");
        Label("CharacterLabel", menu, "CHOOSE_CHARACTER");
        facebook.mainMenuLabel = Label("LoginLabel", menu, null);
        var popup = Make("LanguagePopup", menu);
        popup.AddComponent<UIPopupList>();
        popup.AddComponent<LanguageSelection>();
        var audioToggle = Make("AudioButton", menu).AddComponent<AudioToggle>();
        audioToggle.audioActiveGameObject = Make("AudioOn", audioToggle.transform);
        audioToggle.audioInactiveGameObject = Make("AudioOff", audioToggle.transform);
        var content = Make("DynamicContent", menu);
        var dynamic = content.AddComponent<DynamicContentManager>();
        dynamic.defaultTexture = new Texture2D(1, 1);
        dynamic.uiTexture = content.AddComponent<UITexture>();
        dynamic.dynamicContent = new[] { new DynamicContent { imageURL = ContentUrl("Banner.png"), linkURL = ContentUrl("Banner.html") } };
        dynamic.uiButtonBehaviours = new Behaviour[] { Button("DynamicContentButton", content.transform) };
        var terms = Button("TermsButton", menu);
        Label("TermsLabel", terms.transform, "TERMS");
        // The terms button is the one behaviour listed for disabling on its own object.
        terms.gameObject.AddComponent<DisableGameObjectOnWebPlayer>().behavioursToDisable = new Behaviour[] { terms };

        // 1 game, 2 pause
        var hud = panelObjects[1];
        Label("PauseLabel", hud, "PAUSE");
        // The order of these three tweens is relied on below, where magnet, air tank and stop sign
        // take indices 0, 1 and 2.
        var pickupHandlerTweens = new[] { Tweened("MagnetIndicator", hud), Tweened("AirTankIndicator", hud), Tweened("StopSignIndicator", hud) };
        var lady = Tweened("LadyFromThree", hud);
        Label("ResumeLabel", panelObjects[2], "RESUME");
        Label("QuitLabel", panelObjects[2], "QUIT");

        // 3 summary
        var summary = panelObjects[3];
        Label("GameOverLabel", summary, "GAME_OVER");
        facebook.summaryLabel = Label("SummaryLabel", summary, null);
        var share = Button("ShareButton", summary);
        share.gameObject.AddComponent<DisableGameObjectOnLoggedOut>().behavioursToDisable = new Behaviour[] { share };
        facebook.facebookShareBehaviours = new Behaviour[] { share };
        // Replaces the single target TweenedPanel set, adding the share button's object alongside
        // the summary panel's own.
        panels.panels[3].tweenTargets = new[] { summary.gameObject, share.gameObject };
        characters.summarySprite = Make("SummarySprite", summary).AddComponent<UITexture>();
        var switcher = Make("SummaryBackground", summary).AddComponent<GUIBackgroundSwitcher>();
        switcher.defaultBackground = Make("DefaultBackground", switcher.transform).AddComponent<UISprite>();
        switcher.otherBackground = Make("OtherBackground", switcher.transform).AddComponent<UISprite>();

        // 4 leaderboard
        var board = panelObjects[4];
        // Five entries; LeaderboardManager asks the backend for entries.Length rows, so this count
        // also sets the size of the request.
        leaderboard.entries = new HighscoreEntry[5];
        for (int i = 0; i < leaderboard.entries.Length; i++)
        {
            var entry = Make("Entry" + i, board).AddComponent<HighscoreEntry>();
            entry.sprite = Make("Entry" + i + "Picture", entry.transform).AddComponent<UITexture>();
            entry.nameLabel = Label("Entry" + i + "Name", entry.transform, null);
            entry.scoreLabel = Label("Entry" + i + "Score", entry.transform, null);
            leaderboard.entries[i] = entry;
        }
        leaderboard.defaultTexture = new Texture2D(1, 1) { name = "DefaultPicture" };
        leaderboard.meStatusLabel = Label("MeLabel", board, null);
        // The file URL has no {0}, so string.Format in LeaderboardManager returns this same URL
        // for every row.
        leaderboard.pictureUrlFormat = ContentUrl("Picture.png");

        // 5 how to play, 6 character selection
        Label("HowToPlayText", panelObjects[5], "HOW_TO_PLAY");
        Label("ChooseLabel", panelObjects[6], "CHOOSE_CHARACTER");
        characters.phoneSprite = Make("PhoneSprite", panelObjects[6]).AddComponent<UITexture>();

        // Cameras
        var rig = Make("CameraRig", r, new Vector3(0, 3, -8));
        var constraint = rig.AddComponent<CameraConstraint>();
        rig.AddComponent<TransformationResetHandler>();
        constraint.introAnimationClip = Clip("CameraIntro", 1f);
        Animate(rig, constraint.introAnimationClip);
        constraint.offset = new Vector3(0, 3, -8);
        var gameCamera = Make("GameCamera", rig.transform);
        gameCamera.tag = "MainCamera";
        game.gameCamera = gameCamera.AddComponent<Camera>();
        constraint.shakeTransform = gameCamera.transform;
        game.dummyCamera = Make("DummyCamera", r).AddComponent<Camera>();
        var look = Make("LookTarget", r, new Vector3(0, 0, 10));
        constraint.lookTargetTransform = look.transform;
        constraint.lookTargetAnimationClip = Clip("LookTargetIntro", 1f);
        // Only the look target's Animation is stored; the rig's Animation from the line above is
        // added but not kept in a field.
        constraint.lookTargetAnimation = Animate(look, constraint.lookTargetAnimationClip);
        constraint.othersAudio = Sound("OthersAudio", r, 1f);
        var viewport = Make("ViewportCamera", r);
        viewport.AddComponent<Camera>();
        var uiViewport = viewport.AddComponent<UIViewport>();
        uiViewport.sourceCamera = uiCam;
        // The two corner markers are placed in the UI root's space, 400 apart in x and y.
        uiViewport.topLeft = Make("ViewportTopLeft", ui, new Vector3(100, 600, 10)).transform;
        uiViewport.bottomRight = Make("ViewportBottomRight", ui, new Vector3(500, 200, 10)).transform;

        // Player
        var reference = Make("PlayerReference", r);
        reference.AddComponent<TransformationResetHandler>();
        var refT = reference.transform;
        constraint.referenceTransform = refT;
        var player = Make("Player", r);
        player.tag = "Player";
        var p = player.transform;
        constraint.targetTransform = p;
        var body = player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        player.AddComponent<TransformationResetHandler>();
        var clips = new List<AnimationClip>();
        // The list order is load-bearing: indices 0 to 8 are assigned one by one to the
        // look-rotation fields below, so reordering these names swaps animations.
        foreach (var n in new[] { "Idle", "TurnLeft", "TurnRight", "DiveIdle", "JumpIdle", "Death", "TurnSharpLeft", "TurnSharpRight", "Damage" }) clips.Add(Clip(n, 1f));
        var playerAnimation = Animate(player, clips.ToArray());
        var jumping = player.AddComponent<PlayerJumping>();
        var buoyancy = player.AddComponent<Buoyancy>();
        var lookRotation = player.AddComponent<PlayerLookRotation>();
        lookRotation.playerJumping = jumping;
        lookRotation.referenceTransform = refT;
        lookRotation.targetAnimation = playerAnimation;
        lookRotation.idleAnimation = clips[0];
        lookRotation.turnLeftAnimation = clips[1];
        lookRotation.turnRightAnimation = clips[2];
        lookRotation.diveIdleAnimation = clips[3];
        lookRotation.jumpIdleAnimation = clips[4];
        lookRotation.deathAnimation = clips[5];
        lookRotation.turnSharpLeftAnimation = clips[6];
        lookRotation.turnSharpRightAnimation = clips[7];
        lookRotation.damageAnimation = clips[8];
        var turnVulnerability = player.AddComponent<PlayerTurnVulnerability>();
        var direction = player.AddComponent<PlayerDirectionHandler>();
        direction.referenceTransform = refT;
        direction.playerTurnVulnerability = turnVulnerability;
        direction.changePlayerDirectionTime = 0.5f;
        var speed = player.AddComponent<PlayerZSpeedController>();
        player.AddComponent<PlayerStateHandler>();
        player.AddComponent<PlayerScoreHandler>();

        // Passing true tags the object "CharacterAudio"; among the player's sounds only the three
        // jumps, damage and death get that tag.
        jumping.smallJumpAudioSource = Sound("SmallJumpAudio", p, 1f, true);
        jumping.mediumJumpAudioSource = Sound("MediumJumpAudio", p, 1f, true);
        jumping.bigJumpAudioSource = Sound("BigJumpAudio", p, 1f, true);
        var particles = player.AddComponent<PlayerParticleHandler>();
        particles.playerJumping = jumping;
        particles.idleSystem = Particles("IdleParticles", p);
        particles.idle2System = Particles("Idle2Particles", p);
        particles.idleSource = Sound("IdleAudio", p, 1f);
        particles.idleSource.loop = true;
        particles.diveSystem = Particles("DiveParticles", p);
        particles.diveSource = Sound("DiveAudio", p, 1f);
        particles.jumpLandingSource = Sound("JumpLandingAudio", p, 1f);
        particles.generalPickupSystem = Particles("PickupParticles", p);
        particles.magnetSource = Sound("MagnetAudio", p, 1f);
        particles.stopSignSource = Sound("StopSignAudio", p, 1f);
        particles.scorePickupSystem = Particles("ScoreParticles", p);
        particles.goldAudioSource = Sound("GoldAudio", p, 1f);
        particles.silverAudioSource = Sound("SilverAudio", p, 1f);
        particles.damageParticleSystem = Particles("DamageParticles", p);
        particles.damageSource = Sound("DamageAudio", p, 1f, true);
        particles.deathSource = Sound("DeathAudio", p, 1f, true);
        particles.turnSource = Sound("TurnAudio", p, 1f);
        particles.turnLeftEffect = Make("TurnLeftEffect", p);
        particles.turnRightEffect = Make("TurnRightEffect", p);
        var deathMan = Make("DeathEffectMan", p);
        var deathWoman = Make("DeathEffectWoman", p);
        // Both death effects start inactive; the man's is the default on the particle handler, and
        // each Character entry below names its own.
        deathMan.SetActiveRecursively(false);
        deathWoman.SetActiveRecursively(false);
        particles.deathEffect = deathMan;
        Particles("SplashParticles", p).gameObject.AddComponent<ParticleEmitYThreshold>();

        var model = Make("Model", p);
        var health = model.AddComponent<ActivateOnHealth>();
        health.playerStateHandler = player.GetComponent<PlayerStateHandler>();
        health.damagedObject = Make("DamagedModel", model.transform).transform;
        health.undamagedObject = Make("WholeModel", model.transform).transform;
        characters.characterRenderer = model.AddComponent<SkinnedMeshRenderer>();
        model.AddComponent<DelayRendererOnEnable>().renderers = new Renderer[] { characters.characterRenderer };
        var fin = Make("Fin", p);
        var swing = fin.AddComponent<LerpAnimationFromYPosition>();
        swing.targetAnimation = Animate(fin, Clip("FinSwing", 1f));
        swing.targetTransform = p;

        var pickups = player.AddComponent<PlayerPickupHandler>();
        var magnet = Make("Magnet", p).AddComponent<PlayerMagnetHandler>();
        magnet.layerMask = 1 << PickupLayer;
        pickups.magnetPickupObject = magnet;
        pickups.magnetTween = pickupHandlerTweens[0];
        pickups.airTankTween = pickupHandlerTweens[1];
        pickups.stopSignTween = pickupHandlerTweens[2];
        player.AddComponent<PlayerRopeHandler>().ropeTransform = Make("Rope", p).transform;

        var missile = player.AddComponent<MissileController>();
        missile.crosshair = Make("Crosshair", p).transform;
        missile.crosshairIdleAnimation = Clip("CrosshairIdle", 1f);
        missile.crosshairTargetSetAnimation = Clip("CrosshairTargetSet", 1f);
        missile.crosshairAnimation = Animate(missile.crosshair.gameObject, missile.crosshairIdleAnimation, missile.crosshairTargetSetAnimation);
        missile.managerTransform = Make("MissileManager", p, new Vector3(0, 0, 15)).transform;
        missile.referenceTransform = refT;
        missile.playerZSpeedController = speed;
        missile.targettingAudio = Sound("TargettingAudio", p, 1f);
        missile.activatingTorpedoAudio = Sound("ActivatingTorpedoAudio", p, 1f);
        var torpedo = Make("Torpedo", r);
        // The torpedo has gravity off, is kept inactive and is then handed to MissileController as
        // torpedoPrefab.
        torpedo.AddComponent<Rigidbody>().useGravity = false;
        torpedo.AddComponent<AudioSource>().clip = new AudioClip { name = "TorpedoSound", length = 2f };
        torpedo.SetActiveRecursively(false);
        missile.torpedoPrefab = torpedo;

        var input = player.AddComponent<InputHandler>();
        // Jumping, look rotation and particles are the three receivers, in this order.
        input.inputRecievers = new InputReciever[] { jumping, lookRotation, particles };
        input.referenceTransform = refT;
        // The chained assignment sets both acceleration factors to 2.
        input.iPhoneInputAccelerationFactor = input.iPadInputAccelerationFactor = 2f;
        var state = player.AddComponent<PlayerGameStateHandler>();
        // The intro behaviours controlled by the game-state handler are jumping, buoyancy, look
        // rotation and forward speed.
        state.behavioursToControl = new Behaviour[] { jumping, buoyancy, lookRotation, speed };
        state.introTime = 2f;
        state.inputHandler = input;
        state.playerRigidbody = body;
        state.playerTransform = p;
        state.playerReferenceTransform = refT;

        // Water
        var water = Make("Water", r);
        // The value of the assignment is the new material, so the same instance is reused for the
        // twirl component.
        var waterMaterial = water.AddComponent<MeshRenderer>().material = new Material { name = "Water" };
        water.AddComponent<AnimateUVOffset>();
        water.AddComponent<RuntimeTwirlyfier>().material = waterMaterial;
        Make("Foam", water.transform).AddComponent<AnimateMaterial>().targetMaterial = new Material { name = "Foam" };
        var waterEffect = Make("WaterEffect", r);
        waterEffect.AddComponent<ParticleEmitter>();
        waterEffect.AddComponent<WaterEffectConstraint>();

        // Level
        var level = Make("Level", r);
        var builder = level.AddComponent<LevelBuilder>();
        // One LevelBuilder is shared by GameManager, CharacterSelectionManager and the pickup
        // handler.
        game.levelBuilder = characters.levelBuilder = pickups.levelBuilder = builder;
        builder.chunksToPrePlace = 3;
        // With the first position at the level origin, the start chunk position is one chunk
        // length behind it.
        builder.startChunkPosition = Make("StartChunkPosition", level.transform, new Vector3(0, 0, -ChunkLength)).transform;
        builder.firstPosition = Make("FirstPosition", level.transform).transform;
        builder.ladyFromThreeTween = lady;
        builder.ladyFromThreeSound = Sound("PhoneAudio", r, 1f);
        builder.startChunk = Chunk("StartChunk", level.transform, null);
        characters.personOnBridgeMeshFilter = Make("PersonOnBridge", builder.startChunk.transform).AddComponent<MeshFilter>();
        builder.pickupChunk = Chunk("PickupChunk", level.transform, null);
        builder.pickupChunk.isPickupChunk = true;
        // Pickups 0 and 1 score 10 and sit at z = 10; pickup 2 scores 30 and sits at z = 30,
        // because Pickup places each one at its score.
        for (int i = 0; i < 3; i++) Pickup(builder.pickupChunk.name + "Pickup" + i, builder.pickupChunk.transform, i < 2 ? 10f : 30f);
        builder.difficultyLevels = new DifficultyLevel[2];
        for (int d = 0; d < builder.difficultyLevels.Length; d++)
        {
            var dl = Make("Difficulty" + d, level.transform);
            builder.difficultyLevels[d] = dl.AddComponent<DifficultyLevel>();
            // This creates ten chunks named Chunk0_0 to Chunk1_4, each with the special chosen
            // from Specials.
            for (int i = 0; i < 5; i++) Chunk("Chunk" + d + "_" + i, dl.transform, Specials[(d * 5 + i) % Specials.Length]);
        }
        // Chunk1_1 must already exist for Find to succeed. Its special is Magnet, index 6 % 6 = 0,
        // so its rope trigger is added here, with a transform argument and a target mirrored in x
        // from the Rope chunks' (-6, 4, 16).
        var transformRope = Trigger<OnTriggerSendMessageWithTransform>("Chunk1_1Rope", Host.Find("Chunk1_1").transform, new Vector3(-2, 0, 4));
        transformRope.message = "DoShootRope";
        transformRope.argument = Make("Chunk1_1RopeTarget", transformRope.transform.parent, new Vector3(6, 4, 16)).transform;
        var turns = Make("TurnTiles", level.transform);
        builder.turnTiles = turns.AddComponent<DifficultyLevel>();
        // The right tile passes eulerY 90 and the left tile passes 0.
        TurnTile("TurnRightTile", turns.transform, 90f, false);
        TurnTile("TurnLeftTile", turns.transform, 0f, true);

        // Characters
        var phoneMan = Sound("ManPhoneAudio", r, 1f);
        var phoneWoman = Sound("WomanPhoneAudio", r, 1f);
        characters.particleHandler = particles;
        // Two characters; the second uses the woman's death effect and a pitch factor of 1.3.
        characters.characters = new[]
        {
            new Character { characterMesh = new Mesh { name = "Man" }, bridgeCharacterMesh = new Mesh { name = "BridgeMan" }, deathEffect = deathMan, phoneSprite = "Characters/ManPhone", summarySprite = "Characters/ManSummary", phoneAudio = phoneMan, pitchFactor = 1f },
            new Character { characterMesh = new Mesh { name = "Woman" }, bridgeCharacterMesh = new Mesh { name = "BridgeWoman" }, deathEffect = deathWoman, phoneSprite = "Characters/WomanPhone", summarySprite = "Characters/WomanSummary", phoneAudio = phoneWoman, pitchFactor = 1.3f },
        };
        game.musicHandler = music;

        // Panels and backgrounds start hidden; GameManager brings in the first ones.
        foreach (var t in panelObjects) t.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Turns the local content path into an absolute file URI.
    /// </summary>
    static string ContentUrl(string file) { return new System.Uri(ContentPath(file)).AbsoluteUri; }

    static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }

    static Animation Animate(GameObject go, params AnimationClip[] clips)
    {
        var a = go.AddComponent<Animation>();
        // Each clip is registered under its own name.
        foreach (var c in clips) a.AddClip(c, c.name);
        return a;
    }

    static AudioSource Sound(string name, Transform parent, float length, bool characterAudio = false)
    {
        // Each sound gets its own child object, so the tag applies only to that sound.
        var go = Make(name, parent);
        if (characterAudio) go.tag = "CharacterAudio";
        var a = go.AddComponent<AudioSource>();
        a.clip = new AudioClip { name = name, length = length };
        return a;
    }

    static ParticleSystem Particles(string name, Transform parent) { return Make(name, parent).AddComponent<ParticleSystem>(); }

    static UILabel Label(string name, Transform parent, string phraseKey)
    {
        var go = Make(name, parent);
        var label = go.AddComponent<UILabel>();
        // With a null phrase key no localizer is added, so the label's text is left to whatever
        // code sets it.
        if (phraseKey != null) go.AddComponent<ComponentLocalizer>().phraseKey = phraseKey;
        return label;
    }

    static UIButton Button(string name, Transform parent)
    {
        var go = Make(name, parent);
        go.AddComponent<UISprite>();
        go.AddComponent<Collider>();
        return go.AddComponent<UIButton>();
    }

    /// <summary>An object that slides in from below the screen when its tween plays forward.</summary>
    static TweenPosition Tweened(string name, Transform parent)
    {
        // The tween starts 1000 units below and lasts 0.5 s; it is disabled so it does not play on
        // its own.
        var tween = Make(name, parent).AddComponent<TweenPosition>();
        tween.from = new Vector3(0, -1000, 0);
        tween.duration = 0.5f;
        tween.enabled = false;
        return tween;
    }

    static Panel TweenedPanel(string name, Transform parent, List<Transform> objects)
    {
        var tween = Tweened(name, parent);
        // Adds the tween's transform to the caller's list in creation order, which is what the
        // panelObjects indices rely on.
        objects.Add(tween.transform);
        return new Panel { tweenTargets = new[] { tween.gameObject } };
    }

    static T Trigger<T>(string name, Transform parent, Vector3 position) where T : Component
    {
        // Every trigger is a collider plus the component T, placed at the given local position.
        var go = Make(name, parent, position);
        go.AddComponent<Collider>();
        return go.AddComponent<T>();
    }

    static void Send(string name, Transform parent, string message, Vector3 position)
    {
        var t = Trigger<OnTriggerSendMessage>(name, parent, position);
        t.message = message;
        // Send triggers deactivate themselves on trigger; the obstacle in Chunk does not set this
        // flag.
        t.deactivateOnTrigger = true;
    }

    static void Pickup(string name, Transform parent, float score)
    {
        // The score doubles as the z position, so a 10 pickup sits at z = 10 and a 30 pickup at z
        // = 30.
        var t = Trigger<OnTriggerSendMessageWithFloat>(name, parent, new Vector3(0, 0, score));
        t.message = "DoScorePickup";
        t.argument = score;
        t.deactivateOnTrigger = true;
        t.gameObject.layer = PickupLayer;
        t.gameObject.AddComponent<LerpToTransform>();
        t.gameObject.AddComponent<ResetLocalPositionOnEnable>();
    }

    static Chunk Chunk(string name, Transform parent, string special)
    {
        var go = Make(name, parent);
        go.AddComponent<Collider>();
        var chunk = go.AddComponent<Chunk>();
        var t = go.transform;
        chunk.nextPosition = Make(name + "Next", t, new Vector3(0, 0, ChunkLength)).transform;
        // A null special gives a plain chunk with only its Next marker: no pickups, obstacle or
        // trigger.
        if (special == null) return chunk;
        Pickup(name + "Silver", t, 10f);
        Pickup(name + "Gold", t, 30f);
        // Every special chunk has an obstacle at (2, 0, 12) that sends "DoHurt".
        var obstacle = Trigger<OnTriggerSendMessage>(name + "Obstacle", t, new Vector3(2, 0, 12));
        obstacle.message = "DoHurt";
        obstacle.gameObject.AddComponent<OnTriggerPlaySound>().targetAudio = obstacle.gameObject.AddComponent<AudioSource>();
        obstacle.gameObject.AddComponent<MeshRenderer>();
        var hit = obstacle.gameObject.AddComponent<OnTriggerPlayAnimation>();
        hit.idleAnimation = Clip("ObstacleIdle", 1f);
        hit.animationToTrigger = Clip("ObstacleHit", 0.5f);
        hit.targetAnimation = Animate(obstacle.gameObject, hit.idleAnimation, hit.animationToTrigger);
        var at = new Vector3(-2, 0, 8);
        switch (special)
        {
            case "Rope":
                Trigger<OnTriggerShootRope>(name + "Rope", t, at).targetTransform = Make(name + "RopeTarget", t, new Vector3(-6, 4, 16)).transform;
                break;
            case "Missile":
                string[] steps = { "OnMissileTarget", "OnMissileEndTargetting", "OnMissileFire", "OnMissileReset" };
                // The four steps are spaced 3 apart, at z = 8, 11, 14 and 17, and Substring(2)
                // drops "On", giving names such as Chunk1_0MissileTarget.
                for (int i = 0; i < steps.Length; i++) Send(name + steps[i].Substring(2), t, steps[i], at + new Vector3(0, 0, 3 * i));
                break;
            default:
                // Magnet sends "DoMagnetPickup", while Spawn alone takes the plural,
                // "DoSpawnPickups".
                Send(name + special, t, "Do" + special + (special == "Spawn" ? "Pickups" : "Pickup"), at);
                break;
        }
        return chunk;
    }

    static void TurnTile(string name, Transform parent, float eulerY, bool isLeft)
    {
        var chunk = Chunk(name, parent, null);
        // The Next marker is turned -90° for a left tile and 90° for a right one, so the following
        // chunk continues in the new direction.
        chunk.nextPosition.localRotation = Quaternion.Euler(0, isLeft ? -90f : 90f, 0);
        // The trigger sits halfway along the tile, at z = 10, and sends ChangePlayerDirection with
        // eulerY; the same object also sends AnimateTurn with isLeft.
        var turn = Trigger<OnTriggerSendMessageWithFloat>(name + "Turn", chunk.transform, new Vector3(0, 0, ChunkLength / 2));
        turn.message = "ChangePlayerDirection";
        turn.argument = eulerY;
        var effect = turn.gameObject.AddComponent<OnTriggerSendMessageWithBool>();
        effect.message = "AnimateTurn";
        effect.argument = isLeft;
    }
}
