/*
 * Tests menu and scene flow: the splash timer, sliding main-menu panels and their click gating,
 * audio and link options, world backgrounds, level-menu progress and loading, extras, the world
 * carousel, the middle scene, cutscenes and loading scenes. Each test seeds PlayerPrefs first,
 * because the components under test read them when the scene starts. It then builds a scene
 * through Host.Build, either with the scene's standard setup from Scenes.Build or from components
 * assembled by hand with Parts.Add. It advances simulated time with Host.Frame and Host.Run and
 * asserts on the active scene name, saved prefs, component state and local positions.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs M1 to M10: menus and scene flow, on the start's scenes where it has them.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Reads the active scene at the moment of the call, so a check made after a Frame sees any
    /// load that frame triggered.
    /// </summary>
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>
    /// Passes Scenes.Build as the setup callback, which is what makes Scenes.menu, Scenes.levelMenu
    /// and Scenes.cutscene usable afterwards.
    /// </summary>
    static void Build(string scene) { Host.Build(scene, () => Scenes.Build(scene)); }

    /// <summary>
    /// A panel's slide component sits on its first child, not on the panel object itself.
    /// </summary>
    static MovingElementMenu Slider(GameObject panel) { return panel.transform.GetChild(0).GetComponent<MovingElementMenu>(); }

    /// <summary>
    /// Allows 0.1 units either way on local x and y, so a slide that settles just short of its
    /// target still passes.
    /// </summary>
    static void AssertAt(float x, float y, Component c)
    {
        Assert.InRange(c.transform.localPosition.x, x - 0.1f, x + 0.1f);
        Assert.InRange(c.transform.localPosition.y, y - 0.1f, y + 0.1f);
    }

    /// <summary>
    /// Compares only red and alpha to three decimals. The menu tints used here differ in those
    /// channels, for example (1,1) done, (0.5,1) unlocked and (0.5,0.5) locked.
    /// </summary>
    static void AssertColor(float r, float a, Color c)
    {
        Assert.Equal(r, c.r, 3);
        Assert.Equal(a, c.a, 3);
    }

    // ---- M1 splash ----

    [Fact]
    public void M1_SplashLoadsTheMenuAfterItsTime()
    {
        Build("Splash");
        // After 1.75 s the splash is still showing and one more 0.25 s frame brings the menu,
        // which pins its delay to somewhere above 1.75 s and up to 2 s.
        Host.Run(1.75f, 0.25f);
        Assert.Equal("Splash", Scene);
        Host.Frame(0.25f);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void M1_AClickLoadsTheMenuAtOnce()
    {
        Build("Splash");
        // A press of mouse button 0 skips the wait entirely: the menu is active after a single 0.1
        // s frame.
        Host.Click(0);
        Host.Frame(0.1f);
        Assert.Equal("Menu", Scene);
    }

    // ---- M2 main menu panels ----

    [Theory]
    [InlineData(0, "MainMenu")]
    [InlineData(1, "CreditsMenu")]
    [InlineData(2, "ExtrasMenu")]
    [InlineData(3, "OptionsMenu")]
    [InlineData(7, "LevelsMenu")]
    public void M2_MainMenuStartOpensItsPanelAndIsSetBack(int start, string opened)
    {
        // MainMenuStart picks the panel that slides in on entry; per the data rows 0 is main, 1
        // credits, 2 extras, 3 options and 7 levels.
        PlayerPrefs.SetInt("MainMenuStart", start);
        Build("Menu");
        Host.Frame(0.02f);
        Menu menu = Scenes.menu;
        // Exactly one slider, the opened panel's, is moving after the first 0.02 s frame; every
        // other panel is still.
        foreach (GameObject panel in new[] { menu.mainMenuObj, menu.levelsMenuObj, menu.creditsMenuObj, menu.extrasMenuObj, menu.optionsMenuObj })
            Assert.Equal(panel.name == opened, Slider(panel).isElemMoving());
        // The start value is consumed on entry and written back as 0, so the next visit opens the
        // main menu.
        Assert.Equal(0, PlayerPrefs.GetInt("MainMenuStart", -1));
    }

    [Theory]
    [InlineData("onPlayClick", "onBackFromLevelsClick", "LevelsMenu", 20)]
    [InlineData("onOptionsClick", "onBackFromOptionsClick", "OptionsMenu", 80)]
    [InlineData("onCreditsClick", "onBackFromCreditsClick", "CreditsMenu", 40)]
    [InlineData("onExtrasClick", "onBackFromExtrasClick", "ExtrasMenu", 60)]
    public void M2_AButtonSlidesItsPanelInAndBackSlidesItOut(string click, string back, string panelName, float outX)
    {
        Build("Menu");
        // The 1.5 s lets the entry slide and the one-second click gate pass before the first
        // button is pressed.
        Host.Run(1.5f);
        Menu menu = Scenes.menu;
        MovingElementMenu main = Slider(menu.mainMenuObj);
        MovingElementMenu panel = Slider(GameObjectNamed(panelName));
        AssertAt(0, 0, main);

        // Handlers are looked up by name through reflection, so renaming a Menu method makes
        // GetMethod return null and the Invoke fail at run time.
        typeof(Menu).GetMethod(click).Invoke(menu, null);
        Host.Run(1.5f);
        // Opening a panel lifts the main menu to y 10 while the panel arrives at the origin; back
        // reverses both.
        AssertAt(0, 10, main);
        AssertAt(0, 0, panel);

        typeof(Menu).GetMethod(back).Invoke(menu, null);
        Host.Run(1.5f);
        AssertAt(0, 0, main);
        AssertAt(outX, 0, panel);
    }

    /// <summary>
    /// Searches only the four side panels; "MainMenu" or an unknown name yields null.
    /// </summary>
    static GameObject GameObjectNamed(string name)
    {
        Menu menu = Scenes.menu;
        foreach (GameObject panel in new[] { menu.levelsMenuObj, menu.creditsMenuObj, menu.extrasMenuObj, menu.optionsMenuObj })
            if (panel.name == name) return panel;
        return null;
    }

    [Fact]
    public void M2_ClicksAreIgnoredWhileTheMainMenuMovesOrWithinASecond()
    {
        // Time passes before the scene exists, so the refusal at the first click comes from the
        // main menu's own entry slide rather than the one-second gate.
        Host.Run(1.5f);
        Build("Menu");
        Host.Frame(0.02f);
        MovingElementMenu levels = Slider(Scenes.menu.levelsMenuObj);

        Scenes.menu.onPlayClick();
        Assert.False(levels.isElemMoving());
        Host.Run(0.5f);
        Scenes.menu.onPlayClick();
        // At about 0.52 s the main menu has settled and the same click is accepted.
        Assert.True(levels.isElemMoving());

        Host.Run(0.5f);
        Scenes.menu.onBackFromLevelsClick();
        Assert.False(levels.isElemMoving());
        Host.Run(0.6f);
        Scenes.menu.onBackFromLevelsClick();
        Assert.True(levels.isElemMoving());
    }

    // ---- M3 options and links ----

    [Fact]
    public void M3_OptionsToggleMusicAndSounds()
    {
        Build("Menu");
        Host.Frame(0.02f);
        Menu menu = Scenes.menu;

        // Each call flips one flag. Turning music off stops the ambient source and turning sounds
        // off sets the listener volume to 0; both buttons take sprite 1, and sprite 0 marks the
        // enabled state.
        menu.setMusic();
        menu.setSounds();
        Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
        Assert.False(menu.ambientMenu.isPlaying);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(menu.buttonEnabledDisabled[1], menu.musicButton.sprite);
        Assert.Same(menu.buttonEnabledDisabled[1], menu.soundsButton.sprite);
        // The click sound still plays on the toggle even though sounds were just turned off.
        Assert.True(menu.click.isPlaying);

        menu.setMusic();
        menu.setSounds();
        Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled", 0));
        Assert.True(menu.ambientMenu.isPlaying);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Same(menu.buttonEnabledDisabled[0], menu.musicButton.sprite);
        Assert.Same(menu.buttonEnabledDisabled[0], menu.soundsButton.sprite);
    }

    [Fact]
    public void M3_SavedFlagsSetAudioAndSpritesAtStartAndTheToggleFollowsThem()
    {
        // Both flags are saved as off before the build, so startup alone must apply them.
        PlayerPrefs.SetInt("MusicEnabled", 0);
        PlayerPrefs.SetInt("SoundEnabled", 0);
        Build("Menu");
        Host.Frame(0.02f);
        Menu menu = Scenes.menu;
        Assert.False(menu.ambientMenu.isPlaying);
        // The ambient source ignores the listener volume, which keeps music control separate from
        // the sounds mute that zeroes AudioListener.volume.
        Assert.True(menu.ambientMenu.ignoreListenerVolume);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Same(menu.buttonEnabledDisabled[1], menu.musicButton.sprite);
        Assert.Same(menu.buttonEnabledDisabled[1], menu.soundsButton.sprite);

        // Toggling from the saved off state turns music on, showing the toggle starts from the
        // saved value rather than a default.
        menu.setMusic();
        Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled", 0));
        Assert.True(menu.ambientMenu.isPlaying);
    }

    [Fact]
    public void M3_LinksResetEscapeAndQuit()
    {
        Build("Menu");
        Host.Frame(0.02f);
        Scenes.menu.showTwitter();
        Scenes.menu.showFacebook();
        // Host.OpenedUrls records opened addresses in call order, one per link method.
        Assert.Equal(new[] { "https://twitter.com/sample_studio", "https://facebook.com/samplestudio" }, Host.OpenedUrls);

        PlayerPrefs.SetInt("World1End", 1);
        // resetPrefs clears saved progress; World1End reads back as 0 afterward.
        Scenes.menu.resetPrefs();
        Assert.Equal(0, PlayerPrefs.GetInt("World1End", 0));

        PlayerPrefs.SetInt("MainMenuStart", 4);
        Host.PressKey(KeyCode.Escape);
        Host.Frame(0.02f);
        Assert.True(Host.QuitRequested);
        Assert.Equal(0, PlayerPrefs.GetInt("MainMenuStart", -1));
    }

    // ---- M4 world background ----

    [Fact]
    public void M4_TheBackgroundFollowsTheCurrentWorld()
    {
        // CurrentWorld is 1-based while the background arrays are 0-based, so world 2 activates
        // index 1 of the four.
        PlayerPrefs.SetInt("CurrentWorld", 2);
        Build("Menu");
        Host.Frame(0.02f);
        Menu menu = Scenes.menu;
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(i == 1, menu.backgrounds[i].activeSelf);
            Assert.Equal(i == 1, menu.backgroundsElements[i].activeSelf);
        }
        Assert.Equal(menu.worldCamColors[1], Camera.main.backgroundColor);

        // selectWorld also takes a 1-based world: 1 switches to index 0 and applies that world's
        // camera colour immediately, without a frame.
        Scenes.levelMenu.selectWorld(1);
        Assert.True(menu.backgrounds[0].activeSelf);
        Assert.False(menu.backgrounds[1].activeSelf);
        Assert.Equal(menu.worldCamColors[0], Camera.main.backgroundColor);
    }

    // ---- M5 level menu ----

    static LevelMenuGUIElement LevelGUI(int world, int level) { return Scenes.levelMenu.worlds[world - 1].levels[level - 1].levelGUI; }

    [Fact]
    public void M5_TheLevelMenuShowsSavedProgressAndLoadsAPickedLevel()
    {
        // Levels 1 to 6 are saved as status 2 (done), level 7 as 1 (unlocked) and level 8 is left
        // at the default, giving the three tints checked below.
        for (int l = 1; l <= 6; l++)
            PlayerPrefs.SetInt("MenuSelectedLevelStatusW1L" + l, 2);
        PlayerPrefs.SetInt("MenuSelectedLevelStatusW1L7", 1);
        // World status 1 shows the unlocked sprite, the current world shows the active one and an
        // unset world shows the locked one.
        PlayerPrefs.SetInt("MenuSelectedWorldStatus2", 1);
        Build("Menu");
        Host.Frame(0.02f);
        LevelMenu levels = Scenes.levelMenu;

        Assert.Equal("WORLD 1", levels.worldName.text);
        Assert.Same(levels.worlds[0].worldGUI.levelActive, levels.worlds[0].worldGUI.GetComponent<Image>().sprite);
        Assert.Same(levels.worlds[1].worldGUI.levelUnlocked, levels.worlds[1].worldGUI.GetComponent<Image>().sprite);
        Assert.Same(levels.worlds[2].worldGUI.levelLocked, levels.worlds[2].worldGUI.GetComponent<Image>().sprite);
        AssertColor(1, 1, LevelGUI(1, 6).levelStatusImage.color);
        AssertColor(0.5f, 1, LevelGUI(1, 7).levelStatusImage.color);
        AssertColor(0.5f, 0.5f, LevelGUI(1, 8).levelStatusImage.color);
        AssertColor(1, 1, levels.helperLine.color);

        // selectLevel starts a scale-and-fade, and the scene changes between 0.9 s and 1.1 s. It
        // also saves CurrentLevel 7 and LoadType 1 for the loaded level to read.
        levels.selectLevel(7);
        Assert.True(levels.scaleAlpha.isStillScaling());
        Host.Run(0.9f);
        Assert.Equal("Menu", Scene);
        Host.Run(0.2f);
        Assert.Equal("World1_Level7", Scene);
        Assert.Equal(7, PlayerPrefs.GetInt("CurrentLevel", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("LoadType", 0));
    }

    [Fact]
    public void M5_DotsHelperLineBonusLevelAndUnlockNextLevel()
    {
        PlayerPrefs.SetInt("MenuSelectedLevelStatusW1L1", 2);
        // A dots value of 2 lights the first two of three dots white and leaves the third gray.
        PlayerPrefs.SetInt("MenuSelectedLevelW1L1Dots", 2);
        // Key index 11 addresses the world's bonus level; status 1 gives it the unlocked tint.
        PlayerPrefs.SetInt("MenuSelectedLevelStatusW1L11", 1);
        Build("Menu");
        Host.Frame(0.02f);
        LevelMenu levels = Scenes.levelMenu;

        Image[] dots = LevelGUI(1, 1).dotsImage;
        Assert.Equal(new[] { Color.white, Color.white, Color.gray }, new[] { dots[0].color, dots[1].color, dots[2].color });
        AssertColor(0.5f, 0.5f, levels.helperLine.color);
        AssertColor(0.5f, 1, levels.worlds[0].bonusLevel.levelGUI.levelStatusImage.color);
        // Locked level 2's number keeps red 1 but drops to half alpha.
        AssertColor(1, 0.5f, LevelGUI(1, 2).textNumber.color);

        // The level after the last completed one is saved directly as status 2 with 3 dots, not as
        // 1; level 3 stays unset.
        levels.unlockNextLevel();
        Assert.Equal(2, PlayerPrefs.GetInt("MenuSelectedLevelStatusW1L2", 0));
        Assert.Equal(3, PlayerPrefs.GetInt("MenuSelectedLevelW1L2Dots", 0));
        Assert.True(LevelGUI(1, 2).isUnlocked());
        Assert.Equal(0, PlayerPrefs.GetInt("MenuSelectedLevelStatusW1L3", 0));

        // The first level of world 1 plays its intro until the cutscene has marked it seen.
        levels.selectLevel(1);
        // With no Intro1 flag saved, picking world 1's first level loads cutscene1 instead of the
        // level.
        Host.Run(1.1f);
        Assert.Equal("cutscene1", Scene);
    }

    [Fact]
    public void M5_World4AndTheLockedBonusLevelShowTheirNotices()
    {
        PlayerPrefs.SetInt("MenuSelectedWorldStatus4", 1);
        Build("Menu");
        // 3.5 s lets the entry animations finish before worlds are picked.
        Host.Run(3.5f);
        LevelMenu levels = Scenes.levelMenu;

        levels.selectWorld(3);
        // Neither pick changes CurrentWorld from its default 1: world 3 has no saved status, and
        // world 4, although marked 1, only brings up the coming-soon notice.
        levels.selectWorld(4);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentWorld", 1));
        Image soon = levels.newWorldSoonInfo.GetComponent<Image>();
        Host.Run(1.1f);
        Assert.Equal(1f, soon.color.a);
        // The notice is fully shown by 1.1 s and has disabled its Image within a further 2.5 s.
        Host.Run(2.5f);
        Assert.False(soon.enabled);

        // Level 11 is the bonus level, which here has no saved status, so its info notice appears
        // and the scene stays on Menu.
        levels.selectLevel(11);
        Host.Run(1.1f);
        Assert.Equal(1f, levels.bonusLevelInfo.GetComponent<Image>().color.a);
        Assert.Equal("Menu", Scene);
    }

    // ---- M6 extras ----

    static ExtrasElement[] BuildExtras(ExtrasMenu[] menu, ExtrasShowImage[] show)
    {
        // The menu and image viewer are returned through one-slot arrays because they are created
        // inside the setup lambda that Host.Build runs.
        ExtrasElement[] elements = new ExtrasElement[2];
        Host.Build("Menu", () =>
        {
            menu[0] = Parts.Add<ExtrasMenu>("Extras");
            menu[0].wallpapers = new GameObject("Wallpapers");
            menu[0].sketches = new GameObject("Sketches");
            menu[0].click = Parts.Add<AudioSource>("Click");
            menu[0].infoText = Parts.Add<Text>("Info");
            menu[0].infoText.enabled = false;
            show[0] = Parts.Add<ExtrasShowImage>("Show");
            show[0].showImageObj = new GameObject("ShowImage");
            show[0].showImageObj.SetActive(false);
            show[0].sketchSaveObj = new[] { new GameObject("Save") };
            // Two wallpaper sprites of 64x32 and two sketch sprites of 16x16; element index
            // selects among them.
            show[0].textures = new[] { Host.CreateSprite(64, 32), Host.CreateSprite(64, 32) };
            show[0].texturesSketches = new[] { Host.CreateSprite(16, 16), Host.CreateSprite(16, 16) };
            show[0].currentImage = Parts.Add<Image>("Current");
            for (int i = 0; i < 2; i++)
            {
                elements[i] = Parts.Add<ExtrasElement>("Extra" + i);
                elements[i].index = i;
                elements[i].showImage = show[0];
                elements[i].extras = menu[0];
                elements[i].click = menu[0].click;
                elements[i].lockImage = new GameObject("Lock" + i);
                elements[i].wallpaperMini = Parts.Add<Image>("Mini" + i);
                elements[i].toUnlockText = "FINISH BONUS LEVEL " + (i + 1);
            }
            // Only element 1 gets a puzzle counter text; element 0 has none.
            elements[1].puzzleText = Parts.Add<Text>("Puzzle");
        });
        // One frame lets the elements read their saved unlock state before the caller inspects
        // them.
        Host.Frame(0.02f);
        return elements;
    }

    [Fact]
    public void M6_AnUnlockedExtraOpensItsImageWhichIsSavedToTheGallery()
    {
        // A fresh folder per run keeps saved images from earlier runs from satisfying the file
        // checks.
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "extras-" + System.Guid.NewGuid());
        PlayerPrefs.SetInt("ExtrasElement0", 1);
        ExtrasMenu[] menu = new ExtrasMenu[1];
        ExtrasShowImage[] show = new ExtrasShowImage[1];
        ExtrasElement[] extras = BuildExtras(menu, show);
        Assert.False(extras[0].lockImage.activeSelf);

        extras[0].onClick();
        Assert.True(show[0].showImageObj.activeSelf);
        Assert.Same(show[0].textures[0], show[0].currentImage.sprite);
        show[0].onSave();
        // Wallpaper 0 is written to Scrap/Scrap_wp_0.png under the persistent path; the first four
        // bytes 137 80 78 71 open the PNG file signature.
        byte[] png = File.ReadAllBytes(Path.Combine(Host.PersistentDataPath, "Scrap", "Scrap_wp_0.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);

        // Showing a sketch hides the first save object, yet onSave still writes the sketch as
        // Scrap_sketch_1.png.
        show[0].showSketch(1);
        Assert.False(show[0].sketchSaveObj[0].activeSelf);
        show[0].onSave();
        Assert.True(File.Exists(Path.Combine(Host.PersistentDataPath, "Scrap", "Scrap_sketch_1.png")));
        show[0].onReturn();
        Assert.False(show[0].showImageObj.activeSelf);
        Directory.Delete(Host.PersistentDataPath, true);
    }

    [Fact]
    public void M6_ALockedExtraShowsItsHintForTwoSecondsAndThePuzzleCounter()
    {
        // A saved count of 5 renders as "5/8" on the puzzle element.
        PlayerPrefs.SetInt("PuzzleCount", 5);
        ExtrasMenu[] menu = new ExtrasMenu[1];
        ExtrasShowImage[] show = new ExtrasShowImage[1];
        ExtrasElement[] extras = BuildExtras(menu, show);
        Assert.Equal("5/8", extras[1].puzzleText.text);
        Assert.True(extras[1].lockImage.activeSelf);
        // A locked extra shows its lock object and dims its thumbnail to half alpha.
        Assert.Equal(0.5f, extras[1].wallpaperMini.color.a);

        // Element 0 is locked here because ExtrasElement0 is unset; the click shows its unlock
        // hint instead of the viewer, and the hint is gone by 2.1 s.
        extras[0].onClick();
        Assert.False(show[0].showImageObj.activeSelf);
        Assert.True(menu[0].infoText.enabled);
        Assert.Equal("FINISH BONUS LEVEL 1", menu[0].infoText.text);
        Host.Run(2.1f);
        Assert.False(menu[0].infoText.enabled);

        // The two group objects are shown one at a time: opening either hides the other.
        menu[0].showSketches();
        Assert.True(menu[0].sketches.activeSelf);
        Assert.False(menu[0].wallpapers.activeSelf);
        menu[0].showWallpapers();
        Assert.True(menu[0].wallpapers.activeSelf);
        Assert.False(menu[0].sketches.activeSelf);
    }

    [Fact]
    public void M6_EightPuzzlePiecesUnlockTheirExtra()
    {
        // A count of 8 is enough for startup to write ExtrasElement1 as 1 and hide its lock.
        PlayerPrefs.SetInt("PuzzleCount", 8);
        ExtrasElement[] extras = BuildExtras(new ExtrasMenu[1], new ExtrasShowImage[1]);
        Assert.Equal(1, PlayerPrefs.GetInt("ExtrasElement1", 0));
        Assert.False(extras[1].lockImage.activeSelf);
    }

    // ---- M7 world carousel ----

    static MenuPanelController BuildCarousel(PanelsMenu[] drag, int worldCount = 4)
    {
        MenuPanelController carousel = null;
        Host.Build("Worlds", () =>
        {
            carousel = Parts.Add<MenuPanelController>("Strip");
            // A speed of 5000 makes each slide finish well inside the 0.5 s the tests wait.
            carousel.moveSpeed = 5000;
            GameObject[] panels = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                panels[i] = Parts.Add<MenuPanelElement>("Panel" + i).gameObject;
                panels[i].transform.SetParent(carousel.transform);
                // Slots start at x -1000, 0 and 1000, one panel width apart, parented under the
                // strip.
                panels[i].transform.localPosition = new Vector2((i - 1) * 1000, 0);
                panels[i].GetComponent<MenuPanelElement>().localOffset = new Vector2(0, 50);
            }
            carousel.prevPanel = panels[0];
            carousel.currentPanel = panels[1];
            carousel.nextPanel = panels[2];
            carousel.worlds = new WorldElement[worldCount];
            for (int w = 0; w < worldCount; w++)
                carousel.worlds[w] = new WorldElement { worldObj = new GameObject("World" + (w + 1)), worldScene = "Middle" + (w + 1) };
            drag[0] = Parts.Add<PanelsMenu>("Drag");
            drag[0].panelControl = carousel;
            drag[0].main = new GameObject("Main");
        });
        Host.Frame(0.02f);
        return carousel;
    }

    static void Drag(PanelsMenu drag, float distance)
    {
        // A began touch at (600,300) and a moved touch shifted by distance in x are fed in, and
        // the drag handlers are called directly after each frame.
        Host.Touches(new Touch { position = new Vector2(600, 300), phase = TouchPhase.Began });
        Host.Frame(0.02f);
        drag.onDragStart();
        Host.Touches(new Touch { position = new Vector2(600 + distance, 300), phase = TouchPhase.Moved });
        Host.Frame(0.02f);
        drag.onDrag();
        drag.onDragEnd();
    }

    /// <summary>
    /// Reports which world object a slot shows, by name.
    /// </summary>
    static string Shown(GameObject panel) { return panel.GetComponent<MenuPanelElement>().currentElement.worldObj.name; }

    [Fact]
    public void M7_ASwipeMovesTheCarouselToTheNextWorldAndPlayLoadsIt()
    {
        PlayerPrefs.SetInt("World2CollectedStars", 7);
        PlayerPrefs.SetInt("World2LevelsCount", 5);
        // The saved selected world is a 0-based index: 1 puts World2 in the middle slot.
        PlayerPrefs.SetInt("Kite_WorldMenuSelectedWorld", 1);
        PanelsMenu[] drag = new PanelsMenu[1];
        MenuPanelController carousel = BuildCarousel(drag);
        Assert.Equal(7, carousel.worlds[1].collectedStars);
        // The star maximum is three per level: 5 levels give 15.
        Assert.Equal(15, carousel.worlds[1].maxStars);
        Assert.Equal(new[] { "World1", "World2", "World3" }, new[] { Shown(carousel.prevPanel), Shown(carousel.currentPanel), Shown(carousel.nextPanel) });
        // The shown world's object is reparented into the current slot.
        Assert.Same(carousel.currentPanel.transform, carousel.worlds[1].worldObj.transform.parent);

        Drag(drag[0], -200);
        // While dragging, the current slot follows the touch exactly: a -200 move leaves it at x
        // -200.
        Assert.Equal(-200f, carousel.currentPanel.transform.localPosition.x, 3);
        Host.Run(0.5f);
        Assert.False(carousel.isStillMoving());
        Assert.Equal(2, carousel.currentWorld);
        Assert.Equal(0f, carousel.currentPanel.transform.localPosition.x);
        // After the slide, the slots hold the next three worlds in turn and are put back at 0 and
        // 1000.
        Assert.Equal(new[] { "World2", "World3", "World4" }, new[] { Shown(carousel.prevPanel), Shown(carousel.currentPanel), Shown(carousel.nextPanel) });
        Assert.Equal(1000f, carousel.nextPanel.transform.localPosition.x);

        carousel.currentPanel.GetComponent<MenuPanelElement>().onPlay();
        Host.Frame(0.02f);
        Assert.Equal("Middle3", Scene);
    }

    [Fact]
    public void M7_ASwipeBegunMidSlideLeavesTheSlideAsItIs()
    {
        PlayerPrefs.SetInt("Kite_WorldMenuSelectedWorld", 1);
        PanelsMenu[] drag = new PanelsMenu[1];
        MenuPanelController carousel = BuildCarousel(drag);
        Drag(drag[0], -200);
        // The second swipe starts while the first slide is still running and is ignored, so the
        // carousel advances by one world, not two.
        Drag(drag[0], -200);
        Host.Run(0.5f);
        Assert.Equal(2, carousel.currentWorld);
        Assert.Equal(new[] { "World2", "World3", "World4" }, new[] { Shown(carousel.prevPanel), Shown(carousel.currentPanel), Shown(carousel.nextPanel) });
    }

    [Fact]
    public void M7_TheCarouselWrapsAroundAndAShortDragSnapsBack()
    {
        PlayerPrefs.SetInt("Kite_WorldMenuSelectedWorld", 3);
        PanelsMenu[] drag = new PanelsMenu[1];
        MenuPanelController carousel = BuildCarousel(drag);
        // From the last world, the next slot wraps to World1.
        Assert.Equal("World1", Shown(carousel.nextPanel));

        Drag(drag[0], -400);
        Host.Run(0.5f);
        Assert.Equal(3, carousel.currentWorld);
        // A 50-unit drag is too short to change worlds and the panel returns to x 0.
        Drag(drag[0], -50);
        Host.Run(0.5f);
        Assert.Equal(3, carousel.currentWorld);
        Assert.Equal(0f, carousel.currentPanel.transform.localPosition.x);

        Drag(drag[0], -300);
        Host.Run(0.5f);
        // Swiping left from index 3 wraps to index 0, and the previous slot shows World4.
        Assert.Equal(0, carousel.currentWorld);
        Assert.Equal(new[] { "World4", "World1", "World2" }, new[] { Shown(carousel.prevPanel), Shown(carousel.currentPanel), Shown(carousel.nextPanel) });
        // A rightward drag goes back, wrapping from 0 to 3.
        Drag(drag[0], 300);
        Host.Run(0.5f);
        Assert.Equal(3, carousel.currentWorld);
    }

    [Fact]
    public void M7_WithTwoWorldsASwipeKeepsTheShownWorldOnItsSlot()
    {
        PanelsMenu[] drag = new PanelsMenu[1];
        // With two worlds the previous and next slots refer to the same world; after the swipe
        // world 1's object must still end up under the current slot.
        MenuPanelController carousel = BuildCarousel(drag, 2);
        Drag(drag[0], -200);
        Host.Run(0.5f);
        Assert.Equal(1, carousel.currentWorld);
        Assert.Same(carousel.currentPanel.transform, carousel.worlds[1].worldObj.transform.parent);
    }

    // ---- M8 middle scene ----

    [Fact]
    public void M8_TheMiddleSceneWritesItsWorldAndALevelButtonLoadsTheLevel()
    {
        MiddleSceneController middle = null;
        Host.Build("Middle2", () =>
        {
            middle = Parts.Add<MiddleSceneController>("Middle");
            // World 2 is written to CurrentWorld; LevelsCount is the element count, 3, and
            // CollectedStars is 0 with no saved level progress.
            middle.world = 2;
            middle.elements = new MiddleSceneElement[3];
            for (int i = 0; i < 3; i++)
            {
                MiddleSceneElement e = middle.elements[i] = Parts.Add<MiddleSceneElement>("Level" + (i + 1));
                e.stars = new[] { new GameObject("Star1"), new GameObject("Star2"), new GameObject("Star3") };
                e.button = Parts.Add<Button>("Button" + (i + 1));
                e.button.interactable = false;
                e.levelIndex = i + 1;
                e.levelName = "World2_Level" + (i + 1);
            }
        });
        Host.Frame(0.02f);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentWorld", 0));
        Assert.Equal(3, PlayerPrefs.GetInt("World2LevelsCount", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("World2CollectedStars", -1));
        // With no saved progress every element comes up interactable with status 1 and no stars
        // shown, overriding the disabled buttons set above.
        Assert.All(middle.elements, e => Assert.True(e.button.interactable && e.status == 1 && !e.stars[0].activeSelf));

        // Element 1 has levelIndex 2, so CurrentLevel becomes 2 and its levelName scene loads on
        // the next frame.
        middle.elements[1].onClick();
        Host.Frame(0.02f);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel", 0));
        Assert.Equal("World2_Level2", Scene);
    }

    // ---- M9 cutscene ----

    [Fact]
    public void M9_TheCutsceneMutesByTheSoundFlagAndMovesOnAfterItsTime()
    {
        // With sounds off the cutscene zeroes the listener volume at startup.
        PlayerPrefs.SetInt("SoundEnabled", 0);
        Build("cutscene1");
        Host.Frame(0.02f);
        Assert.Equal(0f, AudioListener.volume);
        // Still playing at about 5.92 s and gone by 6.12 s; Intro1 is written as 1 only when the
        // cutscene moves on.
        Host.Run(5.9f);
        Assert.Equal("cutscene1", Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("Intro1", 0));
        Host.Run(0.2f);
        Assert.Equal("MidLoading", Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("Intro1", 0));
    }

    [Fact]
    public void M9_ATapBringsTheSkipButtonForThreeSecondsAndSkipMovesOn()
    {
        Build("cutscene1");
        Host.Frame(0.02f);
        Assert.Equal(1f, AudioListener.volume);
        MovingElementMenu skip = Scenes.cutscene.skipButton;
        // The skip button rests off to the side at x 10 until a touch calls it in.
        AssertAt(10, -4, skip);

        // A began touch brings it to x 7; it is still there at about 2.9 s and back at 10 by about
        // 3.9 s.
        Host.Touches(new Touch { phase = TouchPhase.Began });
        Host.Frame(0.02f);
        Host.Run(1);
        AssertAt(7, -4, skip);
        Host.Run(1.9f);
        AssertAt(7, -4, skip);
        Host.Run(1);
        AssertAt(10, -4, skip);

        Scenes.cutscene.onClick();
        Assert.True(Scenes.cutscene.audioClick.isPlaying);
        Host.Frame(0.02f);
        Assert.Equal("MidLoading", Scene);
    }

    [Fact]
    public void M9_SkipMutesAfterAMomentWhereNoSceneFollows()
    {
        CutSceneMenu cutscene = null;
        Host.Build("cutscene4", () =>
        {
            cutscene = Parts.Add<CutSceneMenu>("CutScene");
            // Index 3 with a 60 s load time ensures that the timer cannot fire during the test and
            // that skip is what acts.
            cutscene.cutSceneIndex = 3;
            cutscene.loadTime = 60;
            cutscene.audioClick = Parts.Add<AudioSource>("Click");
        });
        Host.Frame(0.02f);
        cutscene.onClick();
        // After skip the volume is still 1 at 0.6 s and 0 by 0.8 s, while the scene stays
        // cutscene4.
        Host.Run(0.6f);
        Assert.Equal(1f, AudioListener.volume);
        Host.Run(0.2f);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("cutscene4", Scene);
    }

    // ---- M10 loading scene ----

    [Fact]
    public void M10_TheLoadingSceneLoadsTheSavedLevelAtNormalSpeed()
    {
        PlayerPrefs.SetInt("CurrentWorld", 2);
        PlayerPrefs.SetInt("CurrentLevel", 5);
        // A slowed time scale before the build shows that the loading scene restores it to 1
        // during Build, before any frame runs.
        Time.timeScale = 0.01f;
        Build("MidLoading");
        Assert.Equal(1f, Time.timeScale);
        Host.Frame(0.02f);
        // The level scene is named from the saved world and level: 2 and 5 give World2_Level5.
        Assert.Equal("World2_Level5", Scene);
    }

    [Fact]
    public void M10_WithoutResetTimeScaleTheImageBlinks()
    {
        Image image = null;
        Host.Build("Loading", () => image = Parts.Add<TextBlinking>("Loading").GetComponent<Image>());
        // The alpha values fit a ramp of one unit per second that turns back at 1: 0.3 s gives
        // 0.3, and at 1.2 s it has come down to 2 - 1.2 = 0.8.
        Host.Run(0.3f, 0.1f);
        Assert.Equal(0.3f, image.color.a, 3);
        Host.Run(0.9f, 0.1f);
        Assert.Equal(0.8f, image.color.a, 3);
        Assert.Equal("Loading", Scene);
    }
}
