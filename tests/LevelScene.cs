/*
 * Builds, in code, a complete level scene for gameplay tests. Every component's inspector fields
 * are filled with plain values and blank sprites. Load, FreshStart and Running store PlayerPrefs
 * and pass Build to Host.Build under a scene name made from the saved world and level. Reload
 * instead hooks Build to SceneManager.sceneLoaded, so it runs when the game reloads the active
 * scene. Build must create the camera and player before the fragments, creators and menus, and
 * those before GameSettings and GameController, because each later object holds references to the
 * earlier ones. Once a scene is built, tests drive it with Travel, Touch and Place.
 */
using mivoza;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Small builders for scene objects with plain inspector values; art is blank.</summary>
public static class Parts
{
    /// <summary>
    /// Creates a new GameObject, optionally parents it, and returns the added component. With no
    /// parent the object stays at the scene root. Because Transform is itself a Component, callers
    /// can pass a Transform as the parent.
    /// </summary>
    public static T Add<T>(string name, Component parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        // SetParent keeps the world position here. Callers that need a position relative to the
        // parent therefore set localPosition after this call, as Object and Box do.
        if (parent != null) go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    public static GameObject Object(string name, Component parent, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        // The position is set after parenting, so x and y are relative to the parent. For example,
        // GroundCheck at (0, -0.5) stays half a unit below the player wherever the player is.
        go.transform.localPosition = new Vector2(x, y);
        return go;
    }

    public static AudioSource Sound(string name, Component parent) { return Add<AudioSource>(name, parent); }

    /// <summary>A fader on an Image, or on a SpriteRenderer with a blank sprite.</summary>
    public static ScaleImageAlpha Fader(string name, Component parent, bool sprite = false)
    {
        GameObject go = Object(name, parent);
        // The sprite path gives the fader a SpriteRenderer with a 200 x 100 blank sprite. The
        // default path gives it a UI Image instead.
        if (sprite) go.AddComponent<SpriteRenderer>().sprite = Host.CreateSprite(200, 100);
        else go.AddComponent<Image>();
        ScaleImageAlpha fader = go.AddComponent<ScaleImageAlpha>();
        // The two linear curves are mirror images: curveUp goes from 0 at time 0 to 1 at time 1,
        // and curveDown goes from 1 to 0 over the same span.
        fader.curveUp = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        fader.curveDown = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        return fader;
    }

    /// <summary>
    /// Builds a sprite-based fader and hands back only its SpriteRenderer. The ScaleImageAlpha
    /// stays on the same object, where the renderer's GetComponent can still find it.
    /// </summary>
    public static SpriteRenderer Overlay(string name, Component parent) { return Fader(name, parent, true).GetComponent<SpriteRenderer>(); }

    public static BoxCollider2D Box(string name, Component parent, float x, float y, float width, float height, int layer)
    {
        BoxCollider2D box = Add<BoxCollider2D>(name, parent);
        box.transform.localPosition = new Vector2(x, y);
        box.size = new Vector2(width, height);
        // The layer decides whether the box counts as ground. BuildPlayer's whatIsGround mask
        // includes only UpperLayer and FloorLayer, so a box on layer 0 does not match it.
        box.gameObject.layer = layer;
        return box;
    }

    /// <summary>A hazard trigger of the given type.</summary>
    public static PlayerDeadFall Hazard(string name, Component parent, float x, float y, PlayerDeadFall.DeadType type)
    {
        // A 1 x 1 box on layer 0. The position is local to the parent, so Spikes at (5, 0.5) under
        // the special fragment sits on that fragment's floor.
        PlayerDeadFall hazard = Box(name, parent, x, y, 1, 1, 0).gameObject.AddComponent<PlayerDeadFall>();
        // Marked as a trigger so the box reports contact instead of blocking the player; Touch can
        // then deliver OnTriggerEnter2D to it.
        hazard.GetComponent<BoxCollider2D>().isTrigger = true;
        hazard.deadType = type;
        hazard.onHit = Sound("Hit", hazard);
        return hazard;
    }
}

/// <summary>
/// The level scene of the gameplay tests, joined as the game's level scenes join it: GameSettings,
/// GameController, the player, the camera, LevelPartsCreator with worlds whose level fragment is a
/// prefab, a special level, the games service, the HUD and the menus. The floor (layer
/// FloorPlatform) runs from x -5 to 55 with its top at y 0; an upper platform (layer 8) spans x 7
/// to 13 with its top at y 4; the level ends at x 50; the checkpoint sits at x 20.
/// </summary>
public class LevelScene
{
    public GameSettings settings;
    public GameController controller;
    public PlayerController player;
    public Rigidbody2D body;
    public InputHelper input;
    public Camera camera;
    public FollowTarget follow;
    public LevelPartsCreator creator;
    public LevelPartsCreator special;
    public FragmentInfo prefab;
    public InGameMenu menu;
    public InGameDeathMenu deathMenu;
    public AchievementsLeaderboard service;

    public const int UpperLayer = 8;
    public const int FloorLayer = 9;

    /// <summary>
    /// Casts the enum to its number, so a type whose value is 3 gives "achievement_3".
    /// </summary>
    public static string Id(AchievementsLeaderboard.AchievType type) { return "achievement_" + (int)type; }

    /// <summary>Builds the scene for the saved CurrentWorld and CurrentLevel and runs its first frame.</summary>
    public static LevelScene Load()
    {
        LevelScene scene = new LevelScene();
        // Both keys default to 1 when unset, so with nothing saved the scene name is
        // "World1_Level1". Host.Build receives Build to construct the scene's contents.
        Host.Build("World" + PlayerPrefs.GetInt("CurrentWorld", 1) + "_Level" + PlayerPrefs.GetInt("CurrentLevel", 1), scene.Build);
        // Steps one 0.02-second frame so the newly built components run their first update before
        // the test continues.
        Host.Frame(0.02f);
        return scene;
    }

    /// <summary>A fresh start (LoadType 1) of the saved level.</summary>
    public static LevelScene FreshStart()
    {
        // Stored before Load, so the value is already in PlayerPrefs when the scene is built and
        // its first frame runs.
        PlayerPrefs.SetInt("LoadType", 1);
        return Load();
    }

    /// <summary>A fresh start whose automatic run to the camera is over.</summary>
    public static LevelScene Running()
    {
        LevelScene level = FreshStart();
        // One second of Travel is 50 frames of 0.02 seconds, during which the player also moves by
        // its horizontal speed.
        level.Travel(1);
        return level;
    }

    /// <summary>Reloads the level scene as the game asks for it, and runs the new scene's first frame.</summary>
    public static LevelScene Reload()
    {
        LevelScene scene = new LevelScene();
        // Wrapped in a delegate variable so the exact same instance can be unsubscribed after the
        // load.
        System.Action<Scene, LoadSceneMode> build = (loaded, mode) => scene.Build();
        SceneManager.sceneLoaded += build;
        // Unity performs a LoadScene on the next frame, not at once. The first Host.Frame below
        // therefore triggers the load, and Build runs from the sceneLoaded event.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        Host.Frame(0.02f);
        // Unsubscribes before the second frame so a later scene load does not run Build a second
        // time on this LevelScene.
        SceneManager.sceneLoaded -= build;
        Host.Frame(0.02f);
        return scene;
    }

    /// <summary>A collectable of the given type, placed in the running level.</summary>
    public static CollectableElement Collectable(CollectableElement.ElementType type, float x, float y)
    {
        // No parent is given, so the collectable is a root object and the position set next is in
        // world coordinates.
        CollectableElement item = Parts.Add<CollectableElement>(type.ToString());
        item.transform.position = new Vector2(x, y);
        item.elementType = type;
        item.collectEffect = Parts.Add<ParticleSystem>("Effect", item);
        item.hitSound = Parts.Sound("Hit", item);
        return item;
    }

    /// <summary>The level fragment that the level runs on now (a clone of the prefab).</summary>
    public FragmentInfo Fragment { get { return settings.gameParams.playerStartPos.parent.GetComponent<FragmentInfo>(); } }

    /// <summary>Runs frames, first moving the player by its horizontal speed as the physics step would.</summary>
    public void Travel(float seconds)
    {
        // The 1e-4 margin absorbs the error that builds up when 0.02 is added repeatedly.
        // Travel(1) therefore runs exactly 50 frames, not a 51st when t lands just under 1.
        for (float t = 0; t < seconds - 1e-4f; t += 0.02f)
        {
            // Only x is moved, by velocity.x times 0.02 times timeScale. For example, velocity 5
            // at timeScale 1 moves 0.1 per frame, while at timeScale 0.5 it moves 0.05. A
            // kinematic body is not moved, and vertical motion is left to whatever the frame
            // itself does.
            if (!body.isKinematic) body.transform.position += new Vector3(body.velocity.x * 0.02f * Time.timeScale, 0, 0);
            Host.Frame(0.02f);
        }
    }

    /// <summary>Sends the trigger message that the physics engine would send when the player enters it.</summary>
    public void Touch(Component trigger) { trigger.SendMessage("OnTriggerEnter2D", body.GetComponent<Collider2D>()); }

    /// <summary>Puts the player's feet at x, y.</summary>
    public void Place(float x, float y) { body.transform.position = new Vector2(x, y + 0.5f); }

    void Build()
    {
        service = Parts.Add<AchievementsLeaderboard>("Services");
        service.gpActive = true;
        // Fifteen ids, one per number 0 to 14 cast to AchievType, each built by Id so tests can
        // look them up by type.
        service.achievementsID = new string[15];
        for (int i = 0; i < 15; i++) service.achievementsID[i] = Id((AchievementsLeaderboard.AchievType)i);

        camera = Parts.Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        // With an orthographic size of 3.75, the camera shows 7.5 world units from top to bottom.
        camera.orthographicSize = 3.75f;
        follow = camera.gameObject.AddComponent<FollowTarget>();
        follow.followX = true;

        // The camera and FollowTarget must exist before this call. BuildPlayer assigns follow as
        // the camera target and parents the power-up overlays to the camera.
        BuildPlayer();
        // Set only after BuildPlayer because the player object does not exist before then.
        follow.target = player.transform;

        prefab = BuildFragment("Fragment");
        FragmentInfo specialPrefab = BuildFragment("SpecialFragment");
        specialPrefab.tag = "SpecialFragment";
        // Only the special fragment gets spikes, at local x 5 on its floor, so the main level and
        // the special level can be told apart.
        Parts.Hazard("Spikes", specialPrefab, 5, 0.5f, PlayerDeadFall.DeadType.DT_OBSTACLE);
        // The fragments are handed to Host as prefabs only after their children, including the
        // spikes, have been added.
        Host.Prefab(prefab.gameObject);
        Host.Prefab(specialPrefab.gameObject);
        creator = BuildCreator("Level", prefab, 0);
        // The special creator sits 100 units below the main one, so its fragment cannot overlap
        // the main level. It is then marked as a special controller and deactivated.
        special = BuildCreator("SpecialLevel", specialPrefab, -100);
        special.isSpecialController = true;
        special.gameObject.SetActive(false);

        GameObject hud = Parts.Object("HUD", null);
        GameObject death = Parts.Object("DeathMenu", null);
        // The death menu object is inactive from the start. Its InGameDeathMenu component is still
        // added and wired while the object is inactive.
        death.SetActive(false);
        deathMenu = death.AddComponent<InGameDeathMenu>();
        deathMenu.player = player;
        deathMenu.collectedFlasks = Parts.Add<Text>("Pots", deathMenu);
        deathMenu.distance = Parts.Add<Text>("Distance", deathMenu);
        BuildMenu();

        // GameSettings is created after the player, the creators, the HUD, the death menu and the
        // in-game menu, because each of its fields below points at one of them.
        settings = Parts.Add<GameSettings>("GameSettings");
        settings.tag = "GameSettings";
        settings.playerBody = body;
        settings.cameraSettings = follow;
        settings.mainLevelController = creator;
        settings.specialLevelControllers = new[] { special };
        settings.hudMenu = hud;
        settings.deathMenu = death;
        settings.inGameMenu = menu.gameObject;
        settings.collectedItemsText = Parts.Add<Text>("Cells", hud.transform);
        settings.endLevelSound = Parts.Sound("EndLevel", settings);
        // Each of the four sound arrays gets three entries, filled in the loop below.
        settings.worldAmbients = new AudioSource[3];
        settings.world1Music = new AudioSource[3];
        settings.world2Music = new AudioSource[3];
        settings.world3Music = new AudioSource[3];
        for (int i = 0; i < 3; i++)
        {
            settings.worldAmbients[i] = Parts.Sound("Ambient" + (i + 1), settings);
            settings.world1Music[i] = Parts.Sound("World1Music" + (i + 1), settings);
            settings.world2Music[i] = Parts.Sound("World2Music" + (i + 1), settings);
            settings.world3Music[i] = Parts.Sound("World3Music" + (i + 1), settings);
        }
        // The three colours differ only in their red value (0.1, 0.2, 0.3), so which entry is in
        // use can be read back.
        settings.cameraColors = new[] { new Color(0.1f, 0, 0), new Color(0.2f, 0, 0), new Color(0.3f, 0, 0) };
        // These three achievements carry the text shown in the menu. The fragment's own three use
        // the same types in the same order.
        settings.achievements = new Achievements
        {
            achievs = new[]
            {
                new Achievement { type = Achievements.AchievType.AT_COLLECTEDCELLS, achievText = "COLLECT ALL CELLS" },
                new Achievement { type = Achievements.AchievType.AT_FINISHED, achievText = "FINISH THE LEVEL" },
                new Achievement { type = Achievements.AchievType.AT_DONTDIE, achievText = "DON'T DIE" },
            }
        };

        // Built last because it points at the main creator, and its faders and fog hang under it.
        controller = Parts.Add<GameController>("GameController");
        controller.tag = "GameController";
        controller.audioControl = controller.gameObject.AddComponent<GlobalAudioController>();
        controller.fogSystems = new[] { Parts.Add<ParticleSystem>("Fog", controller) };
        controller.imageScaller = Parts.Fader("Dark", controller);
        controller.imageScallerSkull = Parts.Fader("Skull", controller);
        controller.currentCreator = creator;
    }

    void BuildPlayer()
    {
        body = Parts.Add<Rigidbody2D>("Player");
        body.tag = "Player";
        // A y of 0.5 puts the feet on the floor's top at y 0.
        body.transform.position = new Vector2(0, 0.5f);
        body.gameObject.AddComponent<SpriteRenderer>();
        body.gameObject.AddComponent<Animator>();
        body.gameObject.AddComponent<CircleCollider2D>();
        player = body.gameObject.AddComponent<PlayerController>();
        input = body.gameObject.AddComponent<InputHelper>();
        input.player = player;
        player.cameraTarget = follow;
        player.groundCheck = Parts.Object("GroundCheck", player, 0, -0.5f).transform;
        // Bit 8 gives 256 and bit 9 gives 512, so the mask is 768: the upper platform and the
        // floor.
        player.whatIsGround = (1 << UpperLayer) | (1 << FloorLayer);
        player.floorCollider = Parts.Add<CircleCollider2D>("Feet", player);
        // The feet circle is centred 0.4 below the player with radius 0.1, so its lowest point is
        // 0.5 below the origin, level with GroundCheck.
        player.floorCollider.transform.localPosition = new Vector2(0, -0.4f);
        player.floorCollider.radius = 0.1f;
        // A second CircleCollider2D on the player's own object, separate from the first one added
        // above.
        player.collierSmallJump = body.gameObject.AddComponent<CircleCollider2D>();
        player.smokeAnim = Parts.Add<Animator>("Smoke", Parts.Object("SmokeParent", player).transform);
        player.minSpecialIdleInvokeTime = 2;
        player.maxSpecialIdleInvokeTime = 4;
        player.jetParticle = Parts.Object("Jet", player);
        player.jetParticle.SetActive(false);
        player.animDead = Parts.Object("DeadAnim", player);
        player.floorMat = new PhysicsMaterial2D();
        player.deadBodyRigids = new Rigidbody2D[0];
        player.magnesEffect = Parts.Add<SpriteRenderer>("MagnesEffect", player);
        player.magnesParticles = new[] { Parts.Add<ParticleSystem>("MagnesParticles", player) };
        player.shieldEffect = Parts.Overlay("ShieldEffect", player);
        player.shieldEffect.enabled = false;
        player.startColorShieldEffect = new Color(0, 0.5f, 1);
        player.endColorShieldEffect = new Color(1, 1, 1);
        player.speedUpEffect = Parts.Object("SpeedUpEffect", player);
        player.speedUp = Parts.Add<Animator>("SpeedUp", player);
        player.speedUpParticles = Parts.Object("SpeedUpParticles", player);
        // Every up and down overlay is parented to the camera, not the player, which is why the
        // camera must exist before this method runs.
        player.magnesSprite_up = Parts.Overlay("MagnesUp", camera);
        player.magnesSprite_down = Parts.Overlay("MagnesDown", camera);
        player.shieldSprite_up = Parts.Overlay("ShieldUp", camera);
        player.shieldSprite_down = Parts.Overlay("ShieldDown", camera);
        player.slowmotionSprite_up = Parts.Overlay("SlowUp", camera);
        player.slowmotionSprite_down = Parts.Overlay("SlowDown", camera);
        player.extraJumpSprite_up = Parts.Overlay("ExtraJumpUp", camera);
        player.extraJumpSprite_down = Parts.Overlay("ExtraJumpDown", camera);
        player.smallJumpSprite_up = Parts.Overlay("SmallJumpUp", camera);
        player.smallJumpSprite_down = Parts.Overlay("SmallJumpDown", camera);
        player.speedupSprite_up = Parts.Overlay("SpeedUpUp", camera);
        player.speedupSprite_down = Parts.Overlay("SpeedUpDown", camera);
        player.movingSound = Parts.Sound("Moving", player);
        player.hitGroundSound = Parts.Sound("HitGround", player);
        player.jumpSound = Parts.Sound("Jump", player);
        player.saltoSound = Parts.Sound("Salto", player);
        player.blabbering = new[] { Parts.Sound("Blabbering", player) };
        player.magnesEffectLoop = Parts.Sound("MagnesLoop", player);
        player.shieldEffectLoop = Parts.Sound("ShieldLoop", player);
        player.shieldCollected = Parts.Sound("ShieldCollected", player);
        player.shieldDestroyed = Parts.Sound("ShieldDestroyed", player);
        player.speedupCollected = Parts.Sound("SpeedUpCollected", player);
        player.magnesCollected = Parts.Sound("MagnesCollected", player);
        player.slowmotionCollected = Parts.Sound("SlowCollected", player);
        player.extraJumpCollected = Parts.Sound("ExtraJumpCollected", player);
        player.smallJumpCollected = Parts.Sound("SmallJumpCollected", player);
        player.speedUpEffectLoop = Parts.Sound("SpeedUpLoop", player);

        ShieldDestroyedController shield = player.shieldDestroy = Parts.Add<ShieldDestroyedController>("ShieldBreak", player);
        shield.destroyedElements = new[] { Parts.Object("Piece1", shield, -0.2f, 0).transform, Parts.Object("Piece2", shield, 0.2f, 0).transform };
        // The two pieces start hidden at x -0.2 and 0.2.
        foreach (Transform piece in shield.destroyedElements) piece.gameObject.SetActive(false);
        shield.shieldEffect = player.shieldEffect;
        shield.destroyEffect = Parts.Object("BreakEffect", shield);

        DeadPartsController parts = player.deadController = Parts.Add<DeadPartsController>("DeadParts", player);
        // Two fragments, each with a Rigidbody2D, placed at x 0 and 0.3 with y 0.2. Both start
        // inactive.
        parts.fragments = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            parts.fragments[i] = Parts.Add<Rigidbody2D>("Part" + i, parts).transform;
            parts.fragments[i].localPosition = new Vector2(i * 0.3f, 0.2f);
            parts.fragments[i].gameObject.SetActive(false);
        }
        parts.effect1 = Parts.Add<ParticleSystem>("Effect1", parts);
        parts.effect2 = Parts.Add<ParticleSystem>("Effect2", parts);
        parts.effector = Parts.Object("Effector", parts);
        parts.RevivingEffect = Parts.Object("Reviving", parts);
    }

    /// <summary>A level fragment prefab from x -5 to 55, with its markers, floor, platform and checkpoint.</summary>
    static FragmentInfo BuildFragment(string name)
    {
        FragmentInfo info = Parts.Add<FragmentInfo>(name);
        GameParams p = info.levelParams = new GameParams();
        // PlayerStart at (0, 0.5) is a direct child of the FragmentInfo, which the Fragment
        // property depends on. The end marker at x 50 is where the level ends.
        p.playerStartPos = Parts.Object("PlayerStart", info, 0, 0.5f).transform;
        p.cameraStartPos = Parts.Object("CameraStart", info, 3, 0).transform;
        p.endLevelPos = Parts.Object("EndLevel", info, 50, 0).transform;
        p.upDownBorder = Parts.Object("UpDownBorder", info, 0, 2).transform;
        // Downward gravity of 20, applied through the level parameters.
        p.gravity = new Vector2(0, -20);
        p.allCellsCount = 20;
        p.allPowerupsCount = 2;
        p.jumpsCountForAchiev = 10;
        p.shieldDuration = 1;
        p.achievements = new[]
        {
            new Achievement { type = Achievements.AchievType.AT_COLLECTEDCELLS, achievText = "" },
            new Achievement { type = Achievements.AchievType.AT_FINISHED, achievText = "" },
            new Achievement { type = Achievements.AchievType.AT_DONTDIE, achievText = "" },
        };
        Checkpoint checkpoint = Parts.Add<Checkpoint>("Checkpoint1", info);
        // The checkpoint is at (20, 1). Its InitPos child one level down at local (0, -0.5) ends
        // at y 0.5 in the fragment, where the player's origin sits when standing on the floor.
        checkpoint.transform.localPosition = new Vector2(20, 1);
        checkpoint.checkpointID = 1;
        checkpoint.musicStartTime = 42;
        checkpoint.initPos = Parts.Object("InitPos", checkpoint, 0, -0.5f).transform;
        checkpoint.sr = checkpoint.gameObject.AddComponent<SpriteRenderer>();
        checkpoint.checkpointActive = Host.CreateSprite(50, 50);
        checkpoint.checkpointDeactivated = Host.CreateSprite(50, 50);
        checkpoint.enterCheckpoint = Parts.Sound("Enter", checkpoint);
        // This single checkpoint has id 1.
        p.checkpoints = new[] { checkpoint };

        p.background = Parts.Object("Background", info).transform;
        BackgroundScroller scroller = Parts.Add<BackgroundScroller>("Hills", p.background);
        scroller.movingPoint = Parts.Object("MovingPoint", scroller).transform;
        scroller.scrollingElements = new ElementSize[3];
        for (int i = 0; i < 3; i++)
        {
            // Three hills, each 10 units wide, all children of movingPoint, so moving that one
            // point moves all of them.
            ElementSize hill = scroller.scrollingElements[i] = Parts.Add<ElementSize>("Hill" + i, scroller.movingPoint);
            hill.gameObject.AddComponent<SpriteRenderer>().sprite = Host.CreateSprite(1000, 200);
            hill.sizeFromSprite = true;
            hill.elementWidth = 10;
        }

        // A box centred at (25, -0.5) with size 60 x 1 covers x -5 to 55 and y -1 to 0, giving a
        // floor whose top is at y 0.
        Parts.Box("Floor", info, 25, -0.5f, 60, 1, FloorLayer);
        // A box centred at (10, 3.5) with size 6 x 1 covers x 7 to 13 and y 3 to 4, giving the
        // upper platform.
        Parts.Box("Platform", info, 10, 3.5f, 6, 1, UpperLayer);
        // The left and right end pieces sit at x -4 and 54, one unit inside the floor's ends.
        info.leftElement = Parts.Object("LeftEnd", info, -4, 0);
        info.leftElement.AddComponent<SpriteRenderer>().sprite = Host.CreateSprite(200, 100);
        info.rightElement = Parts.Object("RightEnd", info, 54, 0);
        info.rightElement.AddComponent<SpriteRenderer>().sprite = Host.CreateSprite(200, 100);
        return info;
    }

    LevelPartsCreator BuildCreator(string name, FragmentInfo fragment, float y)
    {
        LevelPartsCreator c = Parts.Add<LevelPartsCreator>(name);
        // The y offset moves everything under this creator; for the special level it is -100.
        c.transform.position = new Vector2(0, y);
        c.cameraControl = follow;
        c.playerControl = player;
        // At local (1, 0.5), one unit right of the fragment's start marker and at the same
        // standing height above the creator's y.
        c.playerInitPos = Parts.Object(name + "PlayerInit", c, 1, 0.5f).transform;
        c.worlds = new mivoza.World[3];
        c.runParticles = new ParticleContainerHelper[3];
        c.fogsForWorlds = new GameObject[3];
        for (int w = 0; w < 3; w++)
        {
            // All 3 worlds with 11 levels each, 33 slots in total, point at the same fragment.
            // Whichever world and level index is chosen among them yields this prefab.
            c.worlds[w] = new mivoza.World { levels = new mivoza.Level[11] };
            c.runParticles[w] = new ParticleContainerHelper { particleSystems = new ParticleSystem[11] };
            for (int l = 0; l < 11; l++)
            {
                c.worlds[w].levels[l] = new mivoza.Level { fragment = fragment };
                // Each slot gets its own inactive particle system, named by 1-based world and
                // level, for example Run2_5.
                c.runParticles[w].particleSystems[l] = Parts.Add<ParticleSystem>("Run" + (w + 1) + "_" + (l + 1), c);
                c.runParticles[w].particleSystems[l].gameObject.SetActive(false);
            }
            c.fogsForWorlds[w] = Parts.Object("Fog" + (w + 1), c);
        }
        return c;
    }

    void BuildMenu()
    {
        menu = Parts.Add<InGameMenu>("InGameMenu");
        // The name of the scene this menu returns to.
        menu.returnMenuScene = "Menu";
        menu.scaleAlpha = Parts.Fader("Fade", menu);
        menu.menuTitle = Parts.Add<Text>("Title", menu);
        menu.bonusMenuText = Parts.Add<Text>("BonusText", menu);
        menu.mainButton = Parts.Add<Image>("MainButton", menu);
        menu.pauseSprite = Host.CreateSprite(64, 64);
        menu.endLevelSprite = Host.CreateSprite(64, 64);
        menu.clickSound = Parts.Sound("Click", menu);
        menu.achivSound = new AudioSource[3];
        menu.achievementsTexts = new Text[3];
        menu.achievementsActive = new ScaleImageAlpha[3];
        menu.achivObjects = new GameObject[3];
        menu.particleEffects = new GameObject[3];
        // Three achievement slots, one for each of the three achievements. Each has a sound, a
        // text, a dot fader and inactive particles under its own object.
        for (int i = 0; i < 3; i++)
        {
            menu.achivObjects[i] = Parts.Object("Achievement" + i, menu);
            menu.achivSound[i] = Parts.Sound("Sound", menu.achivObjects[i].transform);
            menu.achievementsTexts[i] = Parts.Add<Text>("Text", menu.achivObjects[i].transform);
            menu.achievementsActive[i] = Parts.Fader("Dot", menu.achivObjects[i].transform);
            menu.particleEffects[i] = Parts.Object("Particles", menu.achivObjects[i].transform);
            menu.particleEffects[i].SetActive(false);
        }
        MovingElementMenu panel = Parts.Add<MovingElementMenu>("Panel", menu);
        panel.useStartTimeForCompute = true;
        // The panel starts 10 units above the menu's origin, while its target is at the menu's
        // origin.
        panel.transform.localPosition = new Vector2(0, 10);
        panel.target = Parts.Object("PanelTarget", menu).transform;
    }
}
