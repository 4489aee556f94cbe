/*
 * Exercises the level-building editor tools, layout helpers, logging, the games-service wrapper,
 * native capture responses and sound-file loading through Host and Parts. Each test builds its
 * objects inside a Host.Build callback and sometimes advances one frame with Host.Frame. It then
 * calls the tool methods in the order the editor or game would and asserts positions, sizes and
 * recorded calls. Printed captures console output around an action so warnings can be checked.
 * BuildFragmentCreator and BuildMenu set up shared fixtures, and Response lays out a fake native
 * response block.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GooglePlayGames;
using GooglePlayGames.Native.Cwrapper;
using GooglePlayGames.Native.PInvoke;
using mivoza;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Jobs T1 to T6: the level tools as the editor calls them, and the services.</summary>
public class ToolTests : GameTest
{
    /// <summary>What the game prints through Debug.Log while the action runs.</summary>
    static string Printed(Action action)
    {
        // The current writer is kept so the finally block can put it back even when the action
        // throws, so later tests don't keep printing into a discarded StringWriter.
        TextWriter console = System.Console.Out;
        StringWriter captured = new StringWriter();
        System.Console.SetOut(captured);
        try { action(); }
        finally { System.Console.SetOut(console); }
        return captured.ToString();
    }

    // ---- T1 level fragment editor ----

    static LevelFragmentCreator BuildFragmentCreator(Component parent = null)
    {
        // The creator is assigned inside the Build callback, so it is declared out here and read
        // back after Build returns.
        LevelFragmentCreator creator = null;
        Host.Build("Editor", () =>
        {
            creator = Parts.Add<LevelFragmentCreator>("FragmentCreator", parent);
            GameObject templates = Parts.Object("Templates", creator);
            // Six named SpriteRenderers are placed under a Templates child of the creator before
            // any generation runs.
            foreach (string name in new[] { "platforma_podloga_srodek", "platforma_podloga_zakonczenie_lewa", "platforma_podloga_zakonczenie_prawa", "platforma1_srodek", "platforma1_zakonczenie_lewa", "platforma1_zakonczenie_prawa" })
                Parts.Add<SpriteRenderer>(name, templates.transform);
            // These sprite sizes drive every expected number in the T1 tests: floor middles
            // 128×64, floor caps 64×64, upper middles 128×32 and upper caps 64×32, with both ends
            // of a row sharing one sprite.
            creator.floorMiddleElement = Host.CreateSprite(128, 64);
            creator.floorLeftEnd = creator.floorRightEnd = Host.CreateSprite(64, 64);
            creator.upperMiddleElement = Host.CreateSprite(128, 32);
            creator.upperLeftEnd = creator.upperRightEnd = Host.CreateSprite(64, 32);
            // Five floor and three upper elements per fragment, collider multipliers of 1 and a
            // zero end offset keep the expected collider widths plain sums of sprite widths.
            creator.LevelElementsPerFragment = 5;
            creator.upperElementsPerFragment = 3;
            creator.floorColliderSizeMul = creator.upperColliderSizeMul = 1;
            creator.endsOffset = Vector2.zero;
            creator.playerStartPos = new Vector3(1, 2, 0);
            // The trigger prefab carries a PlatformControl, and T1 checks that the generated upper
            // collider gets one whose controledCollider points back at that collider.
            BoxCollider2D trigger = Parts.Add<BoxCollider2D>("PlatformTrigger");
            trigger.isTrigger = true;
            trigger.gameObject.AddComponent<PlatformControl>();
            creator.platformTriggerPrefab = Host.Prefab(trigger.gameObject);
        });
        return creator;
    }

    static BoxCollider2D[] Colliders(GameObject parent)
    {
        // Only BoxCollider2Ds tagged LevelCollider are counted, so other box colliders among the
        // children don't change the counts below.
        return parent.GetComponentsInChildren<BoxCollider2D>().Where(c => c.CompareTag("LevelCollider")).ToArray();
    }

    [Fact]
    public void T1_GenerateLevelBuildsAFragmentWithMarkersElementsCapsAndColliders()
    {
        LevelFragmentCreator creator = BuildFragmentCreator();
        creator.generateLevel();
        GameObject fragment = creator.levelParent;
        Assert.Equal("LevelParent", fragment.tag);
        FragmentInfo info = fragment.GetComponent<FragmentInfo>();
        // The player-start marker takes creator.playerStartPos as its local position.
        Assert.Equal(new Vector3(1, 2, 0), info.levelParams.playerStartPos.localPosition);
        Assert.Equal("EndLevelPosition", info.levelParams.endLevelPos.name);
        Assert.Same(creator.backParent.transform, info.levelParams.background);
        Assert.Same(creator.LevelElements[4].Middle, info.rightElement);
        // Middles sit 1.28 apart, so element 4 lands at 4 × 1.28 = 5.12. Each cap sits 0.96 from
        // its middle, which is half a middle (0.64) plus half a cap (0.32).
        Assert.Equal(5.12f, creator.LevelElements[4].Middle.transform.localPosition.x, 4);
        Assert.Equal(-0.96f, creator.LevelElements[0].LeftEnd.transform.localPosition.x, 4);
        Assert.Equal(0.96f, creator.LevelElements[4].RightEnd.transform.localPosition.x, 4);
        Assert.Equal("Left", creator.LevelElements[0].LeftEnd.tag);

        // One floor collider spans the whole run: five middles (6.4) plus two caps (1.28) give
        // 7.68, centred at 2.56, halfway between elements 0 and 4.
        BoxCollider2D floor = Assert.Single(Colliders(creator.floorParent));
        Assert.Equal(7.68f, floor.size.x, 4);
        Assert.Equal(2.56f, floor.transform.localPosition.x, 4);
        Assert.Equal(9, floor.gameObject.layer);

        BoxCollider2D upper = Assert.Single(Colliders(creator.upperParent));
        // The upper run is three middles (3.84) plus two caps (1.28), giving 5.12. Unlike the
        // floor collider, it is a trigger.
        Assert.Equal(5.12f, upper.size.x, 4);
        Assert.True(upper.isTrigger);
        Assert.Equal(8, upper.gameObject.layer);
        PlatformControl control = upper.GetComponentsInChildren<PlatformControl>()[0];
        Assert.Same(upper, control.controledCollider);
        EdgeCollider2D edge = upper.GetComponentsInChildren<EdgeCollider2D>()[0];
        // The edge's second point at 2.56 is half the upper run width.
        Assert.Equal(2.56f, edge.points[1].x, 4);
        Assert.Equal(-22529, edge.GetComponent<PlatformEffector2D>().colliderMask);
        Assert.Equal(16, edge.gameObject.layer);
    }

    [Fact]
    public void T1_AHiddenElementSplitsTheRunWithNewCapsAndReconnectFindsTheFragmentAgain()
    {
        LevelFragmentCreator creator = BuildFragmentCreator();
        creator.generateLevel();
        // Hiding the middle of element 2 splits the floor into elements 0–1 and 3–4, and
        // UpdateLevel gives each run its own caps.
        creator.LevelElements[2].Middle.SetActive(false);
        creator.UpdateLevel();
        Assert.Equal(0.96f, creator.LevelElements[1].RightEnd.transform.localPosition.x, 4);
        Assert.Equal(-0.96f, creator.LevelElements[3].LeftEnd.transform.localPosition.x, 4);
        BoxCollider2D[] floor = Colliders(creator.floorParent);
        // Each run is two middles plus two caps, 2.56 + 1.28 = 3.84. The first run spans -1.28 to
        // 2.56 (centre 0.64) and the second spans 2.56 to 6.4 (centre 4.48).
        Assert.Equal(new[] { 3.84f, 3.84f }, floor.Select(c => (float)Math.Round(c.size.x, 4)));
        Assert.Equal(new[] { 0.64f, 4.48f }, floor.Select(c => (float)Math.Round(c.transform.localPosition.x, 4)));

        creator.LevelElements[2].Middle.SetActive(true);
        creator.UpdateLevel();
        // This uses == rather than Assert.Null because Unity overloads == so that a destroyed
        // object compares equal to null while the C# reference is still set.
        Assert.True(creator.LevelElements[1].RightEnd == null);
        Assert.Single(Colliders(creator.floorParent));

        // After DisconnectLevel the creator holds no fragment. ReconnectLevel then refills five
        // elements, three upper elements, caps and one collider per row without generateLevel
        // being called again.
        creator.DisconnectLevel();
        Assert.Null(creator.levelParent);
        creator.ReconnectLevel();
        Assert.Equal(5, creator.LevelElements.Length);
        Assert.Equal(3, creator.upperElements.Length);
        Assert.Equal("Left", creator.LevelElements[0].LeftEnd.tag);
        Assert.Single(Colliders(creator.floorParent));
        Assert.Single(Colliders(creator.upperParent));

        // With elementsCount 3 and a 512-pixel background sprite, tiles sit 5.12 apart, so the
        // third child lands at 2 × 5.12 = 10.24.
        creator.elementsCount = 3;
        creator.backgroundSprite = Host.CreateSprite(512, 256);
        creator.addBackgroundLayer();
        Transform layer = creator.backParent.transform.FindChild("BackgroundLayer");
        Assert.Equal(10.24f, layer.GetChild(2).localPosition.x, 4);

        // clearLevel leaves levelParent equal to null and LevelElements null.
        creator.clearLevel();
        Assert.True(creator.levelParent == null);
        Assert.Null(creator.LevelElements);
    }

    [Fact]
    public void T1_TheUpperRowKeepsItsPlaceAtAnyPixelScale()
    {
        LevelFragmentCreator creator = BuildFragmentCreator();
        // At pixelScale 200 the 40-pixel sprite offset adds 40 / 200 = 0.2, so the upper row sits
        // at 2 + 0.2 = 2.2. A later UpdateLevel must not shift it.
        creator.pixelScale = 200;
        creator.heightOffsetUpper = 2;
        creator.upperPlatformSpriteOffset = 40;
        creator.generateLevel();
        Assert.Equal(2.2f, creator.upperParent.transform.localPosition.y, 4);
        creator.UpdateLevel();
        Assert.Equal(2.2f, creator.upperParent.transform.localPosition.y, 4);
    }

    [Fact]
    public void T1_TheGlobalControlerSetsEveryFragmentsOffsetsAndScales()
    {
        LevelFragmentGlobalControler global = null;
        Host.Build("Editor", () => global = Parts.Add<LevelFragmentGlobalControler>("Level"));
        // Both creators are built under the global controller, and findLevelFragments is expected
        // to count exactly these two.
        LevelFragmentCreator first = BuildFragmentCreator(global);
        LevelFragmentCreator second = BuildFragmentCreator(global);
        first.generateLevel();
        second.generateLevel();
        global.findLevelFragments();
        Assert.Equal(2, global.count);
        global.globalFloorOffset = -1;
        global.globalUpperOffset = 3;
        global.globalFloorCollidersScale = 0.5f;
        // Each set call pushes one global value into every found fragment. A collider scale of 0.5
        // halves the 0.64 floor height to 0.32.
        global.setFloorOffset();
        global.setUpperOffset();
        global.setFloorCollidersScale();
        foreach (LevelFragmentCreator creator in new[] { first, second })
        {
            Assert.Equal(-1f, creator.floorParent.transform.localPosition.y);
            Assert.Equal(3f, creator.upperParent.transform.localPosition.y);
            Assert.Equal(0.32f, Colliders(creator.floorParent)[0].size.y, 4);
        }
        // reconnectAll reconnects each fragment again, and the second one must still end with a
        // single floor collider, not a duplicate.
        global.reconnectAll();
        Assert.Single(Colliders(second.floorParent));
    }

    [Fact]
    public void T1_FragmentEdgesComeFromTheirEndSpritesAndElementSizes()
    {
        FragmentInfo info = null;
        LevelFragmentInfo sized = null;
        Host.Build("Editor", () =>
        {
            info = Parts.Add<FragmentInfo>("Fragment");
            sized = Parts.Add<LevelFragmentInfo>("Sized");
            sized.left = Parts.Add<ElementSize>("Left");
            sized.right = Parts.Add<ElementSize>("Right");
        });
        // With no end elements assigned, the right end reads as 0.
        Assert.Equal(0f, info.getRightEnd());
        // Left end: centre 10 minus half of a 2-wide sprite, plus leftOffsetToNextFragment 0.5,
        // gives 9.5. Right end: 30 plus half of a 4-wide sprite gives 32.
        info.leftElement = Parts.Object("LeftEnd", null, 10, 0);
        info.leftElement.AddComponent<SpriteRenderer>().sprite = Host.CreateSprite(200, 50);
        info.rightElement = Parts.Object("RightEnd", null, 30, 0);
        info.rightElement.AddComponent<SpriteRenderer>().sprite = Host.CreateSprite(400, 50);
        info.leftOffsetToNextFragment = 0.5f;
        Assert.Equal(9.5f, info.getLeftEnd());
        Assert.Equal(32f, info.getRightEnd());

        // The sized variant takes each end as position plus the stored min or max: 10 + (-2) = 8
        // and 10 + 3 = 13.
        sized.left.transform.position = new Vector2(10, 0);
        sized.left.minPosition = new Vector2(-2, 0);
        sized.right.transform.position = new Vector2(10, 0);
        sized.right.maxPosition = new Vector2(3, 0);
        Assert.Equal(8f, sized.getLeftEnd());
        Assert.Equal(13f, sized.getRightEnd());
    }

    // ---- T2 layout helpers ----

    [Fact]
    public void T2_AlignElementsAndRotateAroundPivot()
    {
        AlignElements row = null;
        Host.Build("Editor", () =>
        {
            row = Parts.Add<AlignElements>("Row");
            Parts.Object("A", row, 1, 2);
            Parts.Object("B", row, 3, -1);
        });
        // Horizontal alignment writes its value into each child's y, and vertical alignment writes
        // its value into each child's x.
        row.horizontalAlignValue = 5;
        row.allignChildsHorizontally();
        Assert.All(row.transform.Cast<Transform>(), t => Assert.Equal(5f, t.position.y));
        row.verticalAlignValue = -2;
        row.allignChildsVertically();
        Assert.All(row.transform.Cast<Transform>(), t => Assert.Equal(-2f, t.position.x));

        // Rotating (2,0,0) by 90° about z around (1,0,0) turns the offset (1,0) into (0,1), giving
        // (1,1). The Transform overload moves (0,1) around the origin to (-1,0).
        Vector3 point = new Vector3(2, 0, 0).RotateAroundPivot(new Vector3(1, 0, 0), new Vector3(0, 0, 90));
        Assert.Equal(1f, point.x, 4);
        Assert.Equal(1f, point.y, 4);
        Transform a = row.transform.GetChild(0);
        a.position = new Vector3(0, 1, 0);
        a.RotateAroundPivot(Vector3.zero, Quaternion.Euler(0, 0, 90));
        Assert.Equal(-1f, a.position.x, 4);
        Assert.Equal(0f, a.position.y, 4);
    }

    /// <summary>
    /// Each side puts the element's centre 4 units from the target's centre at (10,10): Left and
    /// Down subtract, Right and Up add.
    /// </summary>
    [Theory]
    [InlineData(AttachTo.AttachSide.Left, 6, 10)]
    [InlineData(AttachTo.AttachSide.Right, 14, 10)]
    [InlineData(AttachTo.AttachSide.Up, 10, 14)]
    [InlineData(AttachTo.AttachSide.Down, 10, 6)]
    public void T2_AttachToPutsAnElementAgainstEachSideOfItsTarget(AttachTo.AttachSide side, float x, float y)
    {
        AttachTo me = null;
        ElementSize target = null;
        Host.Build("Editor", () =>
        {
            target = Parts.Box("Target", null, 10, 10, 4, 4, 0).gameObject.AddComponent<ElementSize>();
            me = Parts.Box("Me", null, 0, 0, 4, 4, 0).gameObject.AddComponent<AttachTo>();
        });
        Host.Frame(0.02f);
        me.attachTo = target;
        me.whereToAttach = side;
        me.attachElement();
        Assert.Equal(x, me.transform.position.x, 4);
        Assert.Equal(y, me.transform.position.y, 4);
    }

    [Fact]
    public void T2_AttachToWithoutATargetStaysAndWarns()
    {
        AttachTo me = null;
        Host.Build("Editor", () => me = Parts.Add<AttachTo>("Me"));
        me.transform.position = new Vector2(3, 4);
        // Without a target, attachElement only prints its warning and leaves the position
        // untouched.
        string printed = Printed(me.attachElement);
        Assert.Contains("AttachTo.attachElement(): Attach target is null", printed);
        Assert.Equal(new Vector3(3, 4, 0), me.transform.position);
    }

    [Fact]
    public void T2_ElementSizeComesFromCollidersSpriteOrChildren()
    {
        ElementSize boxed = null, sprite = null, parent = null;
        Host.Build("Editor", () =>
        {
            // Boxed sits at (2,1) with a 2×2 box child at local (1,0). Its centre is expected at
            // (3,1), and the box collider ends up disabled because disableBoxCollidersInGame is
            // set.
            boxed = Parts.Add<ElementSize>("Boxed");
            boxed.transform.position = new Vector2(2, 1);
            Parts.Box("Box", boxed, 1, 0, 2, 2, 0);
            boxed.disableBoxCollidersInGame = true;
            sprite = Parts.Add<SpriteRenderer>("Sprite").gameObject.AddComponent<ElementSize>();
            sprite.GetComponent<SpriteRenderer>().sprite = Host.CreateSprite(512, 256);
            sprite.sizeFromSprite = true;
            parent = Parts.Add<ElementSize>("Parent");
            parent.sizeFromChilds = true;
            parent.offsetX = 1;
            for (int i = 0; i < 2; i++)
            {
                ElementSize child = Parts.Add<SpriteRenderer>("Child" + i, parent).gameObject.AddComponent<ElementSize>();
                child.GetComponent<SpriteRenderer>().sprite = Host.CreateSprite(200, 100);
                child.transform.localPosition = new Vector2(i * 3, 0);
            }
        });
        Host.Frame(0.02f);
        Assert.Equal(new Vector2(2, 1), boxed.maxPosition);
        Assert.Equal(new Vector2(0, 1), boxed.minPosition);
        Assert.Equal(2f, boxed.ElementWidth);
        Assert.Equal(2f, boxed.ElementHeight);
        Assert.Equal(new Vector2(3, 1), boxed.getCenterPos());
        Assert.Equal(new Vector3(2, 2, 0), boxed.getCorners()[0]);
        Assert.False(boxed.GetComponentsInChildren<BoxCollider2D>()[0].enabled);

        // A 512×256 sprite measures 5.12 by 2.56.
        Assert.Equal(5.12f, sprite.ElementWidth, 4);
        Assert.Equal(2.56f, sprite.ElementHeight, 4);

        // Parent is measured from two 200×100 sprite children at local x 0 and 3, with offsetX 1,
        // and is expected to be 6 wide with its centre at (1,0).
        Assert.Equal(new Vector2(4, 0.5f), parent.maxPosition);
        Assert.Equal(new Vector2(2, 0.5f), parent.minPosition);
        Assert.Equal(6f, parent.ElementWidth);
        Assert.Equal(new Vector2(1, 0), parent.getCenterPos());
    }

    // ---- T3 logging ----

    [Fact]
    public void T3_TheLoggerKeepsAndShowsEachLogAndConsoleLogHandsOnToIt()
    {
        string printed = Printed(() =>
        {
            // Console here is not System.Console, which the class names in full elsewhere. Both
            // Console.Log and DevConsoleLogger.addLog must reach the captured output.
            Console.Log("All files loaded!");
            DevConsoleLogger.Instance.addLog("GameSettings warning", mivoza.LogType.LT_WARNING, Color.gray);
        });
        Assert.Contains("All files loaded!", printed);
        Assert.Contains("GameSettings warning", printed);

        LevelScene level = LevelScene.Load();
        // An unknown settings key reads as false and prints a warning, and setting it prints one
        // as well. A known key stores and returns the new value.
        printed = Printed(() => Assert.False(level.settings.getBoolValue("NoSuchValue")));
        Assert.Contains("GameSettings.getBoolValue(): value for param NoSuchValue doesn't exist.", printed);
        printed = Printed(() => level.settings.setBoolValue("NoSuchValue", true));
        Assert.Contains("GameSettings.setBoolValue(): value for param NoSuchValue doesn't exist.", printed);
        level.settings.setBoolValue("AutoAlignWorking", false);
        Assert.False(level.settings.getBoolValue("AutoAlignWorking"));
    }

    // ---- T4 games service ----

    static void BuildMenu() { Host.Build("Menu", () => Scenes.Build("Menu")); }

    [Fact]
    public void T4_TheServiceSignsInLoadsEarnedAchievementsReportsScoresAndShowsItsUI()
    {
        // With these counters seeded, signing in is expected to report exactly four achievements
        // in the order asserted below, each at 100 percent.
        PlayerPrefs.SetInt("GlobalDiedTimes", 10);
        PlayerPrefs.SetInt("World1End", 1);
        PlayerPrefs.SetInt("GlobalCollectedCells", 642);
        PlayerPrefs.SetInt("SocialLoginTry", 1); // as a run killed before its quit hook left it
        BuildMenu();
        Host.Frame(0.02f);
        PlayGamesPlatform games = PlayGamesPlatform.Instance;
        Assert.Same(games, Social.Active);
        Assert.True(AchievementsLeaderboard.isLogged);
        // Exactly one sign-in happens even though a SocialLoginTry flag was left set beforehand.
        Assert.Equal(1, games.SignIns);
        Assert.Equal(new[] { "collect_all_cells", "first_death", "die_10", "complete_world1" }, games.Progress.Keys);
        Assert.All(games.Progress.Values, p => Assert.Equal(100.0, p));

        // The score lands under leaderboard_distance, and loadAchivs opens the achievements UI
        // exactly once.
        AchievementsLeaderboard.instance.OnAddScoreToLeaderBoard(120);
        Assert.Equal(120, games.Scores["leaderboard_distance"]);
        Scenes.menu.loadAchivs();
        Assert.Equal(1, games.AchievementsUIShown);
    }

    [Fact]
    public void T4_ASignInThatAnswersLaterStillLoadsTheEarnedAchievements()
    {
        PlayerPrefs.SetInt("World1End", 1);
        // This flag holds the sign-in answer back until AnswerSignIn. The earned achievement must
        // only be loaded once that answer arrives, not when the menu starts.
        PlayGamesPlatform.Activate().SignInAnswersLater = true;
        BuildMenu();
        Host.Frame(0.02f);
        Assert.False(AchievementsLeaderboard.isLogged);
        PlayGamesPlatform.Instance.AnswerSignIn();
        Assert.Equal(new[] { "complete_world1" }, PlayGamesPlatform.Instance.Progress.Keys);
    }

    [Fact]
    public void T4_SignInIsTriedOnceARunAndNothingIsReportedWhileTheServiceIsOff()
    {
        BuildMenu();
        Host.Frame(0.02f);
        // The try flag is set after the first menu, and a second menu build doesn't sign in again.
        // Application.Quit clears the flag for the next run.
        Assert.True(AchievementsLeaderboard.socialLoginTry);
        BuildMenu();
        Host.Frame(0.02f);
        Assert.Equal(1, PlayGamesPlatform.Instance.SignIns);
        Application.Quit();
        Assert.False(AchievementsLeaderboard.socialLoginTry);

        // With gpActive off, reporting an achievement, adding a score and showing the leaderboard
        // all leave the platform's records empty.
        AchievementsLeaderboard.instance.gpActive = false;
        AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.FIRST_LEVEL);
        AchievementsLeaderboard.instance.OnAddScoreToLeaderBoard(5);
        AchievementsLeaderboard.instance.OnShowLeaderBoard();
        Assert.Empty(PlayGamesPlatform.Instance.Progress);
        Assert.Empty(PlayGamesPlatform.Instance.Scores);
        Assert.Equal(0, PlayGamesPlatform.Instance.AchievementsUIShown);
    }

    // ---- T5 capture capabilities ----

    static IntPtr Response(int status, IntPtr data)
    {
        // The fake response block is 16 bytes, with an int32 status at offset 0 and a data pointer
        // at offset 8. The caller passes it straight to FromPointer.
        IntPtr response = Marshal.AllocHGlobal(16);
        Marshal.WriteInt32(response, status);
        Marshal.WriteIntPtr(response, 8, data);
        return response;
    }

    [Fact]
    public void T5_ACaptureResponseReadsItsStatusAndDataAndIsFreedOnce()
    {
        IntPtr data = Marshal.AllocHGlobal(8);
        GetCaptureCapabilitiesResponse response = GetCaptureCapabilitiesResponse.FromPointer(Response(1, data));
        // Status 1 counts as a success.
        Assert.Equal((CommonErrorStatus.ResponseStatus)1, response.GetStatus());
        Assert.True(response.RequestSucceeded());
        Assert.Equal(data, response.GetData().SelfPtr().Handle);
        // A second Dispose must not fail, and afterwards the handle reads as zero. The data block
        // is separate and is freed here by the test.
        response.Dispose();
        response.Dispose();
        Assert.Equal(IntPtr.Zero, response.SelfPtr().Handle);
        Marshal.FreeHGlobal(data);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(-2)]
    public void T5_AZeroOrNegativeStatusFailsAndMissingPointersGiveNull(int status)
    {
        // A zero pointer yields no wrapper at all, a zero data pointer yields null data, and
        // statuses 0 and -2 both count as failures.
        Assert.Null(GetCaptureCapabilitiesResponse.FromPointer(IntPtr.Zero));
        using GetCaptureCapabilitiesResponse response = GetCaptureCapabilitiesResponse.FromPointer(Response(status, IntPtr.Zero));
        Assert.False(response.RequestSucceeded());
        Assert.Null(response.GetData());
    }

    // ---- T6 sound files ----

    [Fact]
    public void T6_SoundFilesReplaceTheClipsOfTheSameNameAndTheAmbientIsLoaded()
    {
        // Each run uses a fresh temp folder as the persistent data path, so files from other tests
        // can't leak in.
        string data = Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "sounds-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(data, "Sounds"));
        Directory.CreateDirectory(Path.Combine(data, "Ambient"));
        // Jump.ogg shares its name with the Jump clip, Notes.txt must not add a clip, and
        // Forest.wav in Ambient becomes the ambient clip.
        File.WriteAllBytes(Path.Combine(data, "Sounds", "Jump.ogg"), new byte[] { 1, 2, 3 });
        File.WriteAllBytes(Path.Combine(data, "Sounds", "Notes.txt"), new byte[] { 1 });
        File.WriteAllBytes(Path.Combine(data, "Ambient", "Forest.wav"), new byte[] { 1, 2 });
        AudioController audio = null;
        AudioSource jumpSource = null;
        AudioClip jump = Host.CreateClip("Jump", 1), land = Host.CreateClip("Land", 1);
        string printed = Printed(() => Host.Build("World1_Level1", () =>
        {
            audio = Parts.Add<AudioController>("Audio");
            audio.ambient = Parts.Sound("Ambient", audio);
            audio.ambient.loop = true;
            audio.specialAmbient = Parts.Sound("Special", audio);
            jumpSource = Parts.Sound("JumpSource", audio);
            audio.audioElements = new System.Collections.Generic.List<AudioElement> { new AudioElement(jump), new AudioElement(land) };
            audio.audioCallers = new System.Collections.Generic.List<CallerSetter> { new CallerSetter(audio.audioElements[0], jumpSource, false) };
        }));
        // The folder is deleted right after Build, so all loading has to be done by the time Build
        // returns.
        Directory.Delete(data, true);

        AudioClip loaded = Assert.Single(audio.loadedClips);
        Assert.Equal("Jump", loaded.name);
        // getClip returns the loaded replacement for Jump and null for Land, which has no file.
        // The caller's source now holds the replacement.
        Assert.Same(loaded, audio.getClip("Jump", jumpSource));
        Assert.Null(audio.getClip("Land", jumpSource));
        Assert.Same(loaded, jumpSource.clip);
        Assert.Equal("Forest", audio.ambient.clip.name);
        // The loaded ambient clip is also started playing.
        Assert.True(audio.ambient.isPlaying);
        Assert.Contains("All files loaded!", printed);
    }

    [Fact]
    public void T6_ACallerWhoseSoundHasNoFileKeepsItsClip()
    {
        string data = Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "sounds-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(data, "Sounds"));
        File.WriteAllBytes(Path.Combine(data, "Sounds", "Jump.ogg"), new byte[] { 1, 2, 3 });
        AudioClip land = Host.CreateClip("Land", 1);
        AudioSource landSource = null;
        Host.Build("World1_Level1", () =>
        {
            AudioController audio = Parts.Add<AudioController>("Audio");
            audio.ambient = Parts.Sound("Ambient", audio);
            landSource = Parts.Sound("LandSource", audio);
            landSource.clip = land;
            audio.audioElements = new System.Collections.Generic.List<AudioElement> { new AudioElement(Host.CreateClip("Jump", 1)), new AudioElement(land) };
            audio.audioCallers = new System.Collections.Generic.List<CallerSetter> { new CallerSetter(audio.audioElements[1], landSource, false) };
        });
        Directory.Delete(data, true);
        // The caller bound to Land keeps its original clip, because only Jump has a file.
        Assert.Same(land, landSource.clip);
    }

    [Fact]
    public void T6_WithoutSoundFoldersNothingIsLoaded()
    {
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "no-sounds-" + Guid.NewGuid());
        AudioController audio = null;
        Host.Build("World1_Level1", () =>
        {
            audio = Parts.Add<AudioController>("Audio");
            audio.ambient = Parts.Sound("Ambient", audio);
            audio.audioElements = new System.Collections.Generic.List<AudioElement>();
            audio.audioCallers = new System.Collections.Generic.List<CallerSetter>();
        });
        Host.Frame(0.02f);
        // Without Sounds or Ambient folders, loadedClips stays empty and the ambient gets no clip,
        // even after a frame.
        Assert.Empty(audio.loadedClips);
        Assert.Null(audio.ambient.clip);
    }
}
