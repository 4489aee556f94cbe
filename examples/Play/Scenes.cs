/*
 * Builds, by name, the scenes that Program asks for, as Unity would load them: each builder makes
 * GameObjects through Add, sets their inspector fields and keeps the objects that Program drives
 * in the static fields. Program calls Build inside Host.Build and inside its
 * SceneManager.sceneLoaded handler, where Awake and OnEnable wait until the build returns, so
 * every field set here is in place when the scripts first run. The menu scene is the largest: four
 * worlds of eleven levels each, the sliding menu panels and the object that holds the games
 * service.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first scenes of a run, built as Unity would load them from disk: the game's classes with
/// plain inspector values. Art is a blank placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Menu sets menu and levelMenu, and Program reads the option buttons and clicks Play and a
    /// level through them; each new build of a scene replaces the reference.
    /// </summary>
    public static Menu menu;
    public static LevelMenu levelMenu;
    public static CutSceneMenu cutscene;

    /// <summary>Builds the named scene; scenes other than these four are not built here.</summary>
    public static void Build(string name)
    {
        // Names must match exactly, case included; any other name, such as World1_Level1, builds
        // nothing, so that scene stays empty.
        switch (name)
        {
            case "Splash": Splash(); break;
            case "Menu": Menu(); break;
            case "cutscene1": Cutscene(); break;
            case "MidLoading": MidLoading(); break;
        }
    }

    /// <summary>
    /// With no parent, the object stays at the scene root.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Every piece of art is the same blank 64 by 64 sprite, and only its name tells them apart, as
    /// in the option buttons' sprite names that Program prints.
    /// </summary>
    static Sprite Art(string name)
    {
        Sprite sprite = Host.CreateSprite(64, 64);
        sprite.name = name;
        return sprite;
    }

    /// <summary>A UI element that slides from start to target and back, in real time.</summary>
    static MovingElementMenu Slider(string name, Transform parent, Vector2 start, Vector2 target)
    {
        MovingElementMenu slider = Add<MovingElementMenu>(name, parent);
        // The target is a separate root object, so moving the slider's parent does not move the
        // point it slides to; for example, MainButtons goes from (0, 10) to the origin.
        slider.useStartTimeForCompute = true;
        slider.transform.position = start;
        slider.target = new GameObject(name + "Target").transform;
        slider.target.position = target;
        return slider;
    }

    static ScaleImageAlpha Fader(string name)
    {
        // The Image and the fader share one object; curveUp rises linearly from 0 to 1 over one
        // unit of time, and curveDown falls from 1 to 0.
        ScaleImageAlpha fader = Add<Image>(name).gameObject.AddComponent<ScaleImageAlpha>();
        fader.curveUp = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        fader.curveDown = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        return fader;
    }

    static void Splash()
    {
        SplashScreen splash = Add<SplashScreen>("Splash");
        splash.sceneToLoad = "Menu";
        // After two seconds the splash asks for Menu, and Program waits up to five seconds of
        // frames for that scene to become active.
        splash.sceneTime = 2;
    }

    static void Menu()
    {
        // The tag lets lookups by MainCamera find this camera.
        Add<Camera>("Main Camera").tag = "MainCamera";

        menu = Add<Menu>("Menu");
        // These arrays run in parallel, one entry per world: index i is world i + 1, and the red
        // part of its colour is 0.1 * i, so world 3 gets (0.2, 0.2, 0.3).
        menu.worldCamColors = new Color[4];
        menu.backgrounds = new GameObject[4];
        menu.backgroundsElements = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            menu.worldCamColors[i] = new Color(0.1f * i, 0.2f, 0.3f);
            menu.backgrounds[i] = new GameObject("Background" + (i + 1));
            menu.backgroundsElements[i] = new GameObject("BackgroundElements" + (i + 1));
        }
        menu.ambientMenu = Add<AudioSource>("AmbientMenu");
        menu.ambientMenu.Play();
        menu.click = Add<AudioSource>("Click");
        // Index 0 holds the enabled art and index 1 the disabled art.
        menu.buttonEnabledDisabled = new[] { Art("Enabled"), Art("Disabled") };
        menu.musicButton = Add<Image>("MusicButton");
        menu.soundsButton = Add<Image>("SoundsButton");
        // The main menu slides in from above; the other panels wait off screen to the right.
        menu.mainMenuObj = new GameObject("MainMenu");
        Slider("MainButtons", menu.mainMenuObj.transform, new Vector2(0, 10), Vector2.zero);
        menu.levelsMenuObj = new GameObject("LevelsMenu");
        Slider("Levels", menu.levelsMenuObj.transform, new Vector2(20, 0), Vector2.zero);
        menu.creditsMenuObj = new GameObject("CreditsMenu");
        Slider("Credits", menu.creditsMenuObj.transform, new Vector2(40, 0), Vector2.zero);
        menu.extrasMenuObj = new GameObject("ExtrasMenu");
        Slider("Extras", menu.extrasMenuObj.transform, new Vector2(60, 0), Vector2.zero);
        menu.optionsMenuObj = new GameObject("OptionsMenu");
        Slider("Options", menu.optionsMenuObj.transform, new Vector2(80, 0), Vector2.zero);

        levelMenu = Add<LevelMenu>("LevelMenu");
        levelMenu.mainMenu = menu;
        levelMenu.worldName = Add<Text>("WorldName");
        levelMenu.helperLine = Add<Image>("HelperLine");
        levelMenu.scaleAlpha = Fader("LoadingFade");
        levelMenu.scaleLoading = new GameObject("Loading");
        // The loading object starts hidden.
        levelMenu.scaleLoading.SetActive(false);
        levelMenu.newWorldSoonInfo = Fader("NewWorldSoon");
        levelMenu.bonusLevelInfo = Fader("BonusLevelInfo");
        levelMenu.worlds = new World[4];
        // All 44 level elements share these two sprites: index 0 is locked and index 1 is open.
        Sprite[] statusSprites = { Art("LevelLocked"), Art("LevelOpen") };
        for (int w = 0; w < 4; w++)
        {
            World world = new World { worldName = "WORLD " + (w + 1), levels = new Level[11] };
            world.worldGUI = Add<Image>("World" + (w + 1)).gameObject.AddComponent<LevelMenuWorldGUIElement>();
            world.worldGUI.levelActive = Art("WorldActive");
            world.worldGUI.levelLocked = Art("WorldLocked");
            world.worldGUI.levelUnlocked = Art("WorldUnlocked");
            for (int l = 0; l < 11; l++)
            {
                // Names follow world and level, counted from 1; w = 1 and l = 4 give W2L5.
                LevelMenuGUIElement gui = Add<LevelMenuGUIElement>("W" + (w + 1) + "L" + (l + 1));
                // The dots, the status, the number and the line are children of the level object.
                gui.dotsImage = new[] { Add<Image>("Dot1", gui.transform), Add<Image>("Dot2", gui.transform), Add<Image>("Dot3", gui.transform) };
                gui.levelStatusImage = Add<Image>("Status", gui.transform);
                gui.textNumber = Add<Text>("Number", gui.transform);
                gui.levelStatusSprites = statusSprites;
                // The eleventh level is the bonus level, which has no connecting line.
                gui.isBonus = l == 10;
                if (!gui.isBonus) gui.lineImage = Add<Image>("Line", gui.transform);
                world.levels[l] = new Level { levelGUI = gui };
            }
            // The bonus level is the same object as levels[10], not a twelfth level.
            world.bonusLevel = world.levels[10];
            levelMenu.worlds[w] = world;
        }

        // One object kept across scenes: the games service and the global volume fades.
        AchievementsLeaderboard service = Add<AchievementsLeaderboard>("Services");
        // The audio control sits on the services object, so the volume fades travel with it.
        levelMenu.audioControl = service.gameObject.AddComponent<GlobalAudioController>();
        service.gpActive = true;
        service.leaderboard = "leaderboard_distance";
        // Each ID is the lowercased name of AchievType value i; if that enum defines fewer than
        // fifteen values, the rest become their numbers as text.
        service.achievementsID = new string[15];
        for (int i = 0; i < 15; i++)
            service.achievementsID[i] = ((AchievementsLeaderboard.AchievType)i).ToString().ToLowerInvariant();
    }

    static void Cutscene()
    {
        cutscene = Add<CutSceneMenu>("CutScene");
        cutscene.cutSceneIndex = 0;
        cutscene.loadTime = 6;
        // The skip button has no parent and slides three units left, from (10, -4) to (7, -4).
        cutscene.skipButton = Slider("Skip", null, new Vector2(10, -4), new Vector2(7, -4));
        cutscene.audioAmbient = Add<AudioSource>("Ambient");
        cutscene.audioClick = Add<AudioSource>("Click");
    }

    static void MidLoading()
    {
        // The mid-loading scene holds only this blinking text.
        Add<TextBlinking>("Loading").resetTimeScale = true;
    }
}
