using GooglePlayGames;
using mivoza;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs G1 to G10: gameplay, on the shared level scene.</summary>
public class GameplayTests : GameTest
{
    /// <summary>
    /// True once any progress was reported under the id that LevelScene.Id gives for the type; only
    /// whether the key exists is checked, not the progress value.
    /// </summary>
    static bool Reported(AchievementsLeaderboard.AchievType type)
    {
        return PlayGamesPlatform.Instance.Progress.ContainsKey(LevelScene.Id(type));
    }

    /// <summary>
    /// Zeroes the vertical speed but keeps the run speed, then places the player and steps one
    /// frame, so the next JumpSpeed call starts from ground contact rather than from the middle of
    /// a jump.
    /// </summary>
    static void Land(LevelScene level, float x, float y)
    {
        level.body.velocity = new Vector2(level.body.velocity.x, 0);
        level.Place(x, y);
        Host.Frame(0.02f);
    }

    /// <summary>
    /// Presses button 0 and steps one frame, then returns the vertical speed right after the jump;
    /// a grounded jump gives 74 in these tests.
    /// </summary>
    static float JumpSpeed(LevelScene level)
    {
        Host.Click(0);
        Host.Frame(0.02f);
        return level.body.velocity.y;
    }

    // ---- G1 level start ----

    [Fact]
    public void G1_AFreshStartTakesTheFragmentsParamsAndStartsAtTheBeginning()
    {
        // A stale cell count of 5 for this level, which a fresh start has to reset to 0.
        PlayerPrefs.SetInt("World1_Level1CollectedCells", 5);
        LevelScene level = LevelScene.FreshStart();
        GameParams p = level.settings.gameParams;
        // The params in use are the placed fragment's own, not the prefab's.
        Assert.NotSame(level.prefab.levelParams, p);
        Assert.Same(level.Fragment.levelParams, p);
        Assert.Equal(-20f, Physics2D.gravity.y);
        Assert.Equal("COLLECT ALL CELLS", p.achievements[0].achievText);
        Assert.Same(level.creator.runParticles[0].particleSystems[0], level.player.runParticle);
        Assert.True(level.player.runParticle.gameObject.activeSelf);
        Assert.True(level.creator.fogsForWorlds[0].activeSelf);
        Assert.False(level.creator.fogsForWorlds[1].activeSelf);
        Assert.Equal(level.settings.cameraColors[0], level.camera.backgroundColor);
        Assert.Same(level.camera.transform, p.background.parent);
        Assert.Equal(1f, level.player.shieldDuration);
        Assert.Equal(0, PlayerPrefs.GetInt("World1_Level1CollectedCells", -1));
        // Player at (0, 0.5, 0) and camera at x 3; the auto-run start heads for x 3 too.
        Assert.Equal(new Vector3(0, 0.5f, 0), level.body.transform.position);
        Assert.Equal(new Vector3(3, 0, -1), level.camera.transform.position);
        Assert.True(level.player.isAutoMovingStart);
        Assert.Equal(3f, level.player.autoMovingTarget);
        Assert.True(level.settings.worldAmbients[0].isPlaying);
        Assert.True(level.settings.world1Music[0].isPlaying);
        // The hills stay still until the player sets off.
        BackgroundScroller hills = p.background.GetComponentsInChildren<BackgroundScroller>()[0];
        Assert.False(hills.isActive);

        // One unit of travel ends the auto-run start, so the camera starts following and the hills
        // start scrolling.
        level.Travel(1);
        Assert.False(level.player.isAutoMovingStart);
        Assert.True(level.follow.moveCamera);
        Assert.True(hills.isActive);
    }

    /// <summary>
    /// The cases show the track band: levels 4 and 1 give track 0, level 5 gives track 1 and level
    /// 8 gives track 2; with MusicEnabled 0 nothing plays at all.
    /// </summary>
    [Theory]
    [InlineData(1, 4, 0, true)]
    [InlineData(1, 5, 1, true)]
    [InlineData(2, 8, 2, true)]
    [InlineData(3, 1, 0, true)]
    [InlineData(1, 1, 0, false)]
    public void G1_MusicFollowsTheWorldAndTheLevelBand(int world, int levelId, int track, bool musicOn)
    {
        PlayerPrefs.SetInt("CurrentWorld", world);
        PlayerPrefs.SetInt("CurrentLevel", levelId);
        PlayerPrefs.SetInt("MusicEnabled", musicOn ? 1 : 0);
        LevelScene level = LevelScene.FreshStart();
        AudioSource[][] music = { level.settings.world1Music, level.settings.world2Music, level.settings.world3Music };
        for (int w = 0; w < 3; w++)
        {
            // w counts from 0 and the world from 1, so world 2 plays ambient index 1 only, and
            // only when music is on.
            Assert.Equal(musicOn && w == world - 1, level.settings.worldAmbients[w].isPlaying);
            for (int i = 0; i < 3; i++)
                Assert.Equal(musicOn && w == world - 1 && i == track, music[w][i].isPlaying);
        }
        // World and level both count from 1, so world 2, level 8 picks
        // runParticles[1].particleSystems[7].
        Assert.Same(level.creator.runParticles[world - 1].particleSystems[levelId - 1], level.player.runParticle);
    }

    // ---- G2 run and jump ----

    [Fact]
    public void G2_ThePlayerRunsAtTheGameSpeedCountsDistanceAndJumpsOnAClick()
    {
        LevelScene level = LevelScene.Running();
        // Run speed 4, and already 3 to 4 units along after the start.
        Assert.Equal(4f, level.body.velocity.x);
        Assert.True(level.player.grounded);
        Assert.InRange(level.player.currentDistance, 3, 4);
        Assert.True(level.settings.WasDown);
        Assert.False(level.settings.WasUp);

        // The third argument rounds both values to 3 decimal places before they are compared.
        Assert.Equal(74f, JumpSpeed(level), 3);
        Assert.True(level.player.jumpSound.isPlaying);
        Assert.Equal(1, level.settings.JumpsCount);
        // The global jump count is kept in PlayerPrefs, apart from the per-run JumpsCount.
        Assert.Equal(1, PlayerPrefs.GetInt("jumpsGlobalCount", 0));
    }

    [Fact]
    public void G2_SingleAndDoubleJumpAndTheJumpMultipliers()
    {
        LevelScene level = LevelScene.Running();
        float x = level.body.transform.position.x;
        Assert.Equal(74f, JumpSpeed(level), 3);
        // Placed in the air at y 2, the next click is a double jump at 84 with the salto sound.
        level.Place(x, 2);
        Host.Frame(0.02f);
        Assert.Equal(84f, JumpSpeed(level), 3);
        Assert.True(level.player.saltoSound.isPlaying);
        // A third click in the air is not counted: JumpsCount stays 2 and the speed read back is
        // still 84.
        Assert.Equal(84f, JumpSpeed(level), 3);
        Assert.Equal(2, level.settings.JumpsCount);

        Land(level, x, 0);
        // The frame after setting the flag lets the player take it in before the jump; 74 × 0.4 =
        // 29.6 for the small jump, and 74 × 1.4 = 103.6 for the extra jump further down.
        level.settings.collectedSmallJump = true;
        Host.Frame(0.02f);
        Assert.Equal(74f * 0.4f, JumpSpeed(level), 3);
        Land(level, x, 0);
        level.settings.collectedExtraJump = true;
        Host.Frame(0.02f);
        Assert.Equal(74f * 1.4f, JumpSpeed(level), 3);
    }

    [Fact]
    public void G2_TheJetpackThrustsWhileTheButtonIsHeld()
    {
        LevelScene level = LevelScene.Running();
        level.player.setJetpack();
        // Holding the button gives no thrust on the first frame, where the speed is still 0; on
        // the second frame the vertical speed equals engineForce.
        Host.Mouse(0, true);
        Host.Frame(0.02f);
        Assert.Equal(0f, level.body.velocity.y);
        Host.Frame(0.02f);
        Assert.Equal(level.player.engineForce, level.body.velocity.y);
        Assert.True(level.player.jetParticle.activeSelf);
        // Letting go hides the jet particle again.
        Host.Mouse(0, false);
        Host.Frame(0.02f);
        Assert.False(level.player.jetParticle.activeSelf);
    }

    /// <summary>
    /// Worked case: the count is set to 98, so the first jump makes it 99 and reports nothing, and
    /// the second makes it 100 and reports JUMP_100.
    /// </summary>
    [Theory]
    [InlineData(99, AchievementsLeaderboard.AchievType.JUMP_100)]
    [InlineData(499, AchievementsLeaderboard.AchievType.JUMP_500)]
    [InlineData(999, AchievementsLeaderboard.AchievType.JUMP_1000)]
    public void G2_GlobalJumpsReportTheirAchievements(int before, AchievementsLeaderboard.AchievType type)
    {
        LevelScene level = LevelScene.Running();
        PlayerPrefs.SetInt("jumpsGlobalCount", before - 1);
        JumpSpeed(level);
        Assert.False(Reported(type));
        // Landing first makes the second click a grounded jump, so it is counted.
        Land(level, level.body.transform.position.x, 0);
        JumpSpeed(level);
        Assert.True(Reported(type));
    }

    [Fact]
    public void G2_AMiddleClickDropsThroughAPlatformButNeverThroughTheFloor()
    {
        LevelScene level = LevelScene.Running();
        // On the platform at y 4 WasUp is set, which is what lets a middle click drop through.
        Land(level, 10, 4);
        Assert.True(level.settings.WasUp);
        Host.Click(2);
        Host.Frame(0.02f);
        // After a drop the colliders stay triggers while the player is above the platform (y 3.6)
        // and turn solid again below it (y 3.4); the first drop ends solid for that reason.
        level.Place(10, 3.4f);
        Host.Frame(0.02f);
        Assert.False(level.player.floorCollider.isTrigger);
        // Jump off and land again, so the drop is tried a second time from fresh ground contact.
        JumpSpeed(level);
        Land(level, 10, 4);
        Host.Click(2);
        Host.Frame(0.02f);
        Assert.All(level.player.colliders, c => Assert.True(c.isTrigger));
        Assert.True(level.player.floorCollider.isTrigger);
        level.Place(10, 3.6f);
        Host.Frame(0.02f);
        Assert.True(level.player.floorCollider.isTrigger);
        level.Place(10, 3.4f);
        Host.Frame(0.02f);
        Assert.False(level.player.floorCollider.isTrigger);

        // On the floor at y 0 the same middle click leaves the floor collider solid.
        Land(level, 15, 0);
        Host.Click(2);
        Host.Frame(0.02f);
        Assert.False(level.player.floorCollider.isTrigger);
    }

    [Fact]
    public void G2_InputHelperTurnsTouchesIntoTapsJumpCancelsAndDownSwipes()
    {
        LevelScene level = LevelScene.Running();
        Land(level, 10, 4);
        // A touch that begins at (300, 300) sets tapStatus to 1.
        Host.Touches(new Touch { position = new Vector2(300, 300), phase = TouchPhase.Began });
        Host.Frame(0.02f);
        Assert.Equal(1, level.player.tapStatus);
        // Moving the touch 15 pixels down counts one jump but leaves the vertical speed at 0, and
        // tapStatus goes back to 0.
        Host.Touches(new Touch { position = new Vector2(300, 285), phase = TouchPhase.Moved });
        Host.Frame(0.02f);
        Assert.Equal(1, level.settings.JumpsCount);
        Assert.Equal(0f, level.body.velocity.y);
        Assert.Equal(0, level.player.tapStatus);
        // Ending the touch 50 pixels below its start sets tapStatus to -1, and on the next frame
        // the player drops through.
        Host.Touches(new Touch { position = new Vector2(300, 250), phase = TouchPhase.Ended });
        Host.Frame(0.02f);
        Assert.Equal(-1, level.player.tapStatus);
        Host.Frame(0.02f);
        Assert.True(level.player.floorCollider.isTrigger);
    }

    [Fact]
    public void G2_OnAMobilePlatformATapJumpsOnlyWithTapStatusOne()
    {
        LevelScene level = LevelScene.Running();
        // On a mobile platform, calling tapped without a touch in progress jumps nothing; after a
        // Began touch, two frames give one jump.
        Host.MobilePlatform = true;
        level.player.tapped(new Vector2(300, 300));
        Host.Frame(0.02f);
        Assert.Equal(0, level.settings.JumpsCount);
        Host.Touches(new Touch { position = new Vector2(300, 300), phase = TouchPhase.Began });
        Host.Frame(0.02f);
        Host.Frame(0.02f);
        Assert.Equal(1, level.settings.JumpsCount);
    }

    // ---- G3 collectables and power-ups ----

    [Fact]
    public void G3_ACellCountsOnTheHudAndAShieldStartsAndEnds()
    {
        LevelScene level = LevelScene.Running();
        // A plain cell at x 8 and a shield at x 9, both at y 1, ahead of the running player.
        CollectableElement cell = LevelScene.Collectable(CollectableElement.ElementType.ET_DEFAULT, 8, 1);
        CollectableElement shield = LevelScene.Collectable(CollectableElement.ElementType.ET_SHIELD, 9, 1);
        Host.Frame(0.02f);
        level.Touch(cell);
        Host.Frame(0.02f);
        Assert.Equal(1, level.settings.CollectedElementsType0);
        // The HUD counts out of 20, and the picked-up cell compares equal to null once it is
        // destroyed.
        Assert.Equal("1/20", level.settings.collectedItemsText.text);
        Assert.True(cell == null);

        level.Touch(shield);
        Host.Frame(0.02f);
        Assert.True(level.settings.isShieldBonusActive);
        Assert.True(level.player.shieldEffect.enabled);
        Assert.Equal(1, level.settings.CollectedPowerups);
        // The shield lasts shieldDuration, which is 1 (see G1), so it is over after 1.1.
        Host.Run(1.1f);
        Assert.False(level.settings.isShieldBonusActive);
    }

    /// <summary>
    /// Each case gives a power-up and its duration in seconds.
    /// </summary>
    [Theory]
    [InlineData(CollectableElement.ElementType.ET_MAGNES, 8)]
    [InlineData(CollectableElement.ElementType.ET_SHIELD, 1)]
    [InlineData(CollectableElement.ElementType.ET_SLOWMOTION, 4)]
    [InlineData(CollectableElement.ElementType.ET_SPEEDUP, 3)]
    [InlineData(CollectableElement.ElementType.ET_EXTRAJUMP, 6)]
    [InlineData(CollectableElement.ElementType.ET_SMALLJUMP, 2.8f)]
    public void G3_EachPowerUpStartsAndEndsAfterItsDuration(CollectableElement.ElementType type, float duration)
    {
        LevelScene level = LevelScene.Running();
        CollectableElement item = LevelScene.Collectable(type, 8, 1);
        Host.Frame(0.02f);
        level.Touch(item);
        Host.Frame(0.02f);
        GameSettings s = level.settings;
        // Picks the flag for the type, and adds the side effect for two of them: slow motion
        // halves the time scale, and speed-up makes the run speed 5 instead of 4. The last arm is
        // ET_SMALLJUMP.
        System.Func<bool> active = () => type switch
        {
            CollectableElement.ElementType.ET_MAGNES => s.isMagnesBonusActive,
            CollectableElement.ElementType.ET_SHIELD => s.isShieldBonusActive,
            CollectableElement.ElementType.ET_SLOWMOTION => s.isSlowmotionBonusActive && Time.timeScale == 0.5f,
            CollectableElement.ElementType.ET_SPEEDUP => s.isSpeedupBonusActive && level.body.velocity.x == 5f,
            CollectableElement.ElementType.ET_EXTRAJUMP => s.isExtraJumpBonusActive,
            _ => s.isSmallJUmpBonusActive,
        };
        Assert.True(active());
        // Checked at half the duration, then after a further 1.5 × duration + 1; for magnet (8)
        // that is at 4 and at 17 seconds.
        Host.Run(duration * 0.5f);
        Assert.True(active());
        Host.Run(duration * 1.5f + 1);
        Assert.False(active());
        // Every power-up leaves the time scale at 1 when it ends.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void G3_SlowMotionWorksWithMusicOff()
    {
        PlayerPrefs.SetInt("MusicEnabled", 0);
        LevelScene level = LevelScene.Running();
        CollectableElement item = LevelScene.Collectable(CollectableElement.ElementType.ET_SLOWMOTION, 8, 1);
        Host.Frame(0.02f);
        level.Touch(item);
        Host.Frame(0.02f);
        Assert.True(item == null);
        Assert.Equal(1, level.settings.CollectedPowerups);
        Assert.Equal(0.5f, Time.timeScale);
        // Seven seconds is past the 4-second slow motion, so the time scale is back to 1.
        Host.Run(7);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void G3_TheMagnetPullsCellsWithinFiveUnitsAndPuzzlePiecesAreSaved()
    {
        LevelScene level = LevelScene.Running();
        float x = level.body.transform.position.x;
        // One cell 4 units ahead, inside the magnet's 5-unit reach, and one 6 units ahead, outside
        // it.
        CollectableElement near = LevelScene.Collectable(CollectableElement.ElementType.ET_DEFAULT, x + 4, 0.5f);
        CollectableElement far = LevelScene.Collectable(CollectableElement.ElementType.ET_DEFAULT, x + 6, 0.5f);
        level.settings.collectedMagnes = true;
        Host.Run(0.2f);
        // In 0.2 the near cell is pulled back to between the player's start and 2.5 ahead of it,
        // while the far one has not moved.
        Assert.InRange(near.transform.position.x, x, x + 2.5f);
        Assert.Equal(x + 6, far.transform.position.x, 3);

        PuzzleElement piece = Parts.Add<PuzzleElement>("Puzzle");
        piece.puzzleIndex = 3;
        piece.collectEffect = Parts.Add<ParticleSystem>("Effect", piece);
        ParticleSystem effect = piece.collectEffect;
        // The collect effect lasts 0.5, so it outlives the piece by a short while only.
        Host.SetDuration(effect, 0.5f);
        Host.Frame(0.02f);
        // A crate touching the piece does not collect it; only the player does.
        piece.SendMessage("OnTriggerEnter2D", Parts.Box("Crate", null, 8, 0, 1, 1, 0));
        Host.Frame(0.02f);
        Assert.True(piece != null);
        level.Touch(piece);
        Host.Frame(0.02f);
        // Collecting saves the piece under its index (Puzzle3) and adds one to PuzzleCount.
        Assert.Equal(1, PlayerPrefs.GetInt("Puzzle3", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("PuzzleCount", 0));
        Assert.True(piece == null);
        Assert.True(effect != null);
        Host.Run(0.4f);
        Assert.True(effect == null);

        // A second piece with the already saved index 3 is removed on its first frame.
        PuzzleElement again = Parts.Add<PuzzleElement>("Puzzle");
        again.puzzleIndex = 3;
        again.collectEffect = Parts.Add<ParticleSystem>("Effect", again);
        Host.Frame(0.02f);
        Assert.True(again == null);
    }

    // ---- G4 hazards, death and revive ----

    [Fact]
    public void G4_AnObstacleKillsTheDeathSequenceRunsAndTheSceneReloads()
    {
        LevelScene level = LevelScene.Running();
        // Spikes at x 8, y 0.5 that kill on contact.
        PlayerDeadFall spikes = Parts.Hazard("Spikes", null, 8, 0.5f, PlayerDeadFall.DeadType.DT_OBSTACLE);
        Host.Frame(0.02f);
        level.Touch(spikes);
        Assert.True(level.settings.isDead);
        Assert.True(spikes.onHit.isPlaying);
        Assert.True(level.player.deadController.effector.activeSelf);
        Assert.Equal(Vector2.zero, level.body.velocity);
        Assert.Equal(1, PlayerPrefs.GetInt("World1_Level1DiedOnce", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("GlobalDiedTimes", 0));
        Assert.True(Reported(AchievementsLeaderboard.AchievType.FIRST_DEATH));
        // LoadType 2 makes the reload resume at the last checkpoint (see G5).
        Assert.Equal(2, PlayerPrefs.GetInt("LoadType", 0));

        // The image scaler has not started 0.9 after the death but is running by 1.1.
        Host.Run(0.9f);
        Assert.False(level.controller.imageScaller.isStillScaling());
        Host.Run(0.2f);
        Assert.True(level.controller.imageScaller.isStillScaling());
        Host.Run(1.8f);
        // The scene is still there at 2.9 and has been replaced by a reload of World1_Level1 by
        // 3.1.
        Assert.False(level.settings == null);
        Host.Run(0.2f);
        Assert.True(level.settings == null);
        Assert.Equal("World1_Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void G4_AShieldAbsorbsAllButAFallAndATriggerOnlySendsOnPlayerHit()
    {
        LevelScene level = LevelScene.Running();
        PlayerDeadFall spikes = Parts.Hazard("Spikes", null, 8, 0.5f, PlayerDeadFall.DeadType.DT_OBSTACLE);
        PlayerDeadFall pit = Parts.Hazard("Pit", null, 9, -3, PlayerDeadFall.DeadType.DT_FALL);
        // A DT_TRIGGER hazard with a Landmine only sets off the explosion effects; it does not
        // kill.
        PlayerDeadFall mine = Parts.Hazard("Mine", null, 10, 0.5f, PlayerDeadFall.DeadType.DT_TRIGGER);
        Landmine landmine = mine.gameObject.AddComponent<Landmine>();
        landmine.effectsParent = Parts.Object("Explosion", mine);
        landmine.effectsParent.SetActive(false);
        Host.Frame(0.02f);

        level.Touch(mine);
        Assert.True(landmine.effectsParent.activeSelf);
        Assert.False(level.settings.isDead);

        // The shield absorbs the spikes and is used up; the fall below kills even with a fresh
        // shield.
        level.settings.collectedShield = true;
        level.Touch(spikes);
        Assert.False(level.settings.isDead);
        Assert.True(level.player.shieldDestroy.isDestroyed);

        level.settings.collectedShield = true;
        level.Touch(pit);
        Assert.True(level.settings.isDead);
        Assert.Equal(PlayerDeadFall.DeadType.DT_FALL, level.controller.lastDeadType);
        Assert.True(level.controller.fallingDeadActive);
    }

    /// <summary>
    /// The stored count is set to before, and one death adds 1; for example 9 becomes 10 and
    /// reports DIE_10.
    /// </summary>
    [Theory]
    [InlineData(0, AchievementsLeaderboard.AchievType.FIRST_DEATH)]
    [InlineData(9, AchievementsLeaderboard.AchievType.DIE_10)]
    [InlineData(99, AchievementsLeaderboard.AchievType.DIE_100)]
    [InlineData(299, AchievementsLeaderboard.AchievType.DIE_300)]
    public void G4_DeathsReportTheirAchievementsAtTheirCounts(int before, AchievementsLeaderboard.AchievType type)
    {
        LevelScene level = LevelScene.Running();
        PlayerPrefs.SetInt("GlobalDiedTimes", before);
        level.controller.playerIsDead(PlayerDeadFall.DeadType.DT_FALL);
        Assert.True(Reported(type));
        // FIRST_DEATH is reported only in its own case, so each achievement fires at its exact
        // count and not on later deaths.
        Assert.Equal(type == AchievementsLeaderboard.AchievType.FIRST_DEATH, Reported(AchievementsLeaderboard.AchievType.FIRST_DEATH));
        Assert.Equal(before + 1, PlayerPrefs.GetInt("GlobalDiedTimes", 0));
    }

    [Fact]
    public void G4_TheDeathMenuShowsTheRunRevivesWithProtectionAndRestarts()
    {
        LevelScene level = LevelScene.Running();
        Vector3 ground = level.body.transform.position;
        // Travels 0.6 from the start and records that grounded spot before dying.
        level.Travel(0.6f);
        Vector3 grounded = level.body.transform.position;
        level.settings.CollectedElementsType0 = 4;
        PlayerDeadFall spikes = Parts.Hazard("Spikes", null, 8, 0.5f, PlayerDeadFall.DeadType.DT_OBSTACLE);
        Host.Frame(0.02f);
        level.Touch(spikes);
        // The body is moved 3 units further on, so the revive below has to move it back to between
        // the start and the recorded spot.
        level.Place(grounded.x + 3, 0);
        level.settings.showDeathMenu();
        // The menu shows the run's distance and the number of collected cells, here set to 4.
        Assert.Equal("<color=#ffffffff>DISTANCE: </color>" + level.player.currentDistance + " METRES", level.deathMenu.distance.text);
        Assert.Equal("<color=#ffffffff>COLLECTED POTS: </color>4", level.deathMenu.collectedFlasks.text);

        level.deathMenu.revivePlayer();
        Assert.False(level.settings.isDead);
        Assert.False(level.deathMenu.gameObject.activeSelf);
        Assert.InRange(level.body.transform.position.x, ground.x, grounded.x);
        Assert.True(level.settings.isAfterDeadProtectionActive);
        // After 0.5 the death fragments are hidden, and the spikes do not kill while protection
        // lasts.
        Host.Run(0.5f);
        Assert.All(level.player.deadController.fragments, f => Assert.False(f.gameObject.activeSelf));
        level.Touch(spikes);
        Assert.False(level.settings.isDead);
        // The protection has ended 2.7 after the revive.
        Host.Run(2.2f);
        Assert.False(level.settings.isAfterDeadProtectionActive);

        // Restarting from the death menu moves to MidLoading within one frame, unlike the in-game
        // menu in G6.
        level.deathMenu.restartLevel();
        Host.Frame(0.02f);
        Assert.Equal("MidLoading", SceneManager.GetActiveScene().name);
    }

    // ---- G5 checkpoints ----

    [Fact]
    public void G5_ACheckpointSavesTheProgressAndTheLevelResumesThere()
    {
        LevelScene level = LevelScene.Running();
        // A checkpoint starts with its deactivated sprite.
        Checkpoint checkpoint = level.Fragment.GetComponentsInChildren<Checkpoint>()[0];
        Assert.Same(checkpoint.checkpointDeactivated, checkpoint.sr.sprite);
        level.settings.CollectedElementsType0 = 3;
        level.Touch(checkpoint);
        Assert.Equal(3, PlayerPrefs.GetInt("World1_Level1CollectedCells", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("World1_Level1_CurrentCheckpoint", 0));
        Assert.Same(checkpoint.checkpointActive, checkpoint.sr.sprite);
        // Touching the same checkpoint again with 5 cells leaves the saved 3 in place.
        level.settings.CollectedElementsType0 = 5;
        level.Touch(checkpoint);
        Assert.Equal(3, PlayerPrefs.GetInt("World1_Level1CollectedCells", 0));

        // LoadType 2 resumes at the checkpoint: at (20, 0.5, 0) with 3 cells, no auto-run start,
        // the music at 42 seconds and the checkpoint shown active.
        PlayerPrefs.SetInt("LoadType", 2);
        level = LevelScene.Reload();
        Assert.Equal(new Vector3(20, 0.5f, 0), level.body.transform.position);
        Assert.Equal(3, level.settings.CollectedElementsType0);
        Assert.Equal("3/20", level.settings.collectedItemsText.text);
        Assert.False(level.player.isAutoMovingStart);
        Assert.Equal(42f, level.settings.world1Music[0].time);
        Checkpoint reloaded = level.Fragment.GetComponentsInChildren<Checkpoint>()[0];
        Assert.Same(reloaded.checkpointActive, reloaded.sr.sprite);
    }

    // ---- G6 pause and in-game menu ----

    [Fact]
    public void G6_PauseFreezesTheGameShowsTheMenuAndResumes()
    {
        LevelScene level = LevelScene.Running();
        MovingElementMenu panel = level.menu.GetComponentsInChildren<MovingElementMenu>()[0];
        // Pausing sets the time scale to 0, hides the HUD and pauses all audio.
        level.player.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(level.settings.isPused);
        Assert.False(level.settings.hudMenu.activeSelf);
        Assert.Equal("PAUSE", level.menu.menuTitle.text);
        Assert.Same(level.menu.pauseSprite, level.menu.mainButton.sprite);
        Assert.True(AudioListener.pause);
        // The panel slides in to y 0 while the time scale is 0, so its motion does not depend on
        // the scaled time.
        Host.Run(0.5f);
        Assert.Equal(0f, panel.transform.localPosition.y, 1);

        level.menu.returnToGame();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(level.settings.hudMenu.activeSelf);
        Assert.False(AudioListener.pause);
        Assert.Equal(1f, AudioListener.volume);
        Host.Run(0.5f);
        // Resuming slides the panel back out to y 10.
        Assert.Equal(10f, panel.transform.localPosition.y, 1);
    }

    [Fact]
    public void G6_PauseKeepsTheTimeScaleAndIsIgnoredAtTheEndOrWhenDead()
    {
        LevelScene level = LevelScene.Running();
        MovingElementMenu panel = level.menu.GetComponentsInChildren<MovingElementMenu>()[0];
        Time.timeScale = 0.5f;
        // Two calls pause and then resume, and the resume restores the earlier scale of 0.5 rather
        // than 1.
        level.settings.pauseGame();
        level.settings.pauseGame();
        Assert.Equal(0.5f, Time.timeScale);
        // The menu was still sliding in: it is put in place at once and slides out again.
        Assert.Equal(0f, panel.transform.localPosition.y);
        Assert.True(panel.isElemMoving());
        Host.Run(0.5f);
        Assert.Equal(10f, panel.transform.localPosition.y, 1);

        // Pausing does nothing once the level has ended or the player is dead.
        level.settings.isEnd = true;
        level.settings.pauseGame();
        Assert.False(level.settings.isPused);
        level.settings.isEnd = false;
        level.settings.isDead = true;
        level.settings.pauseGame();
        Assert.False(level.settings.isPused);
    }

    [Fact]
    public void G6_TheInGameMenuReturnsToTheMenuOrRestartsTheLevel()
    {
        LevelScene level = LevelScene.Running();
        PlayerPrefs.SetInt("World1_Level1_CurrentCheckpoint", 1);
        // Restarting clears the saved checkpoint to 0 and sets LoadType 1; the scene is still the
        // level at 2.9 and MidLoading by 3.1.
        level.menu.restartLevel();
        Assert.Equal(0, PlayerPrefs.GetInt("World1_Level1_CurrentCheckpoint", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("LoadType", 0));
        Host.Run(2.9f);
        Assert.Equal("World1_Level1", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("MidLoading", SceneManager.GetActiveScene().name);

        level = LevelScene.Load();
        level.player.PauseGame();
        // Going back to the menu sets MainMenuStart to 4, and the Menu scene is loaded within 2.6.
        level.menu.returnToMenu();
        Assert.Equal(4, PlayerPrefs.GetInt("MainMenuStart", 0));
        Host.Run(2.6f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    // ---- G7 end of level ----

    [Fact]
    public void G7_PassingTheEndOpensTheEndMenuWhichScoresAndMovesOn()
    {
        LevelScene level = LevelScene.Running();
        while (!level.settings.isEnd) level.Travel(0.02f);
        Assert.InRange(level.body.transform.position.x, 50, 50.2f);
        Assert.True(level.player.isAutoMoving);
        Assert.True(level.settings.endLevelSound.isPlaying);
        // The time scale is still 1 at 2.4 after the end and 0 by 2.6, when the end menu shows.
        level.Travel(2.4f);
        Assert.Equal(1f, Time.timeScale);
        level.Travel(0.2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("LEVEL 1", level.menu.menuTitle.text);
        Assert.Same(level.menu.endLevelSprite, level.menu.mainButton.sprite);
        Achievement[] scored = level.settings.gameParams.achievements;
        // With no cells, achievement 0 scores 0 and the other two score 2 each, as new; the
        // level's 2 dots match the two that scored.
        Assert.Equal(new[] { 0, 2, 2 }, new[] { scored[0].value, scored[1].value, scored[2].value });
        Assert.Equal(2, PlayerPrefs.GetInt("MenuSelectedLevelStatusW1L1", 0));
        Assert.Equal(2, PlayerPrefs.GetInt("MenuSelectedLevelW1L1Dots", 0));
        // The level is marked finished (2) and the next one unlocked (1).
        Assert.Equal(1, PlayerPrefs.GetInt("MenuSelectedLevelStatusW1L2", 0));
        Assert.True(Reported(AchievementsLeaderboard.AchievType.FIRST_LEVEL));

        // The menu shows the achievements one at a time: after 2.5 the second one and its effect,
        // and after showing the menu again, the third.
        Host.Run(2.5f);
        Assert.True(level.menu.achievementsActive[1].gameObject.activeSelf);
        Assert.True(level.menu.particleEffects[2].activeSelf);
        Assert.False(level.menu.particleEffects[0].activeSelf);
        level.menu.OnShowMenu(true);
        Host.Run(2.5f);
        Assert.True(level.menu.achievementsActive[2].gameObject.activeSelf);

        // On the end menu returnToGame moves on to level 2 through MidLoading.
        level.menu.returnToGame();
        Host.Run(3.1f);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentLevel", 0));
        Assert.Equal("MidLoading", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void G7_ScoringGivesTwoForNewAndOneForOwnedAndKeepsTheBestDots()
    {
        // The finish achievement is already owned, so it scores 1; with all 20 cells, achievement
        // 0 scores 2 as new.
        PlayerPrefs.SetInt("World1_Level1LevelFinished_achiev", 1);
        PlayerPrefs.SetInt("MenuSelectedLevelW1L1Dots", 3);
        LevelScene level = LevelScene.Running();
        level.settings.CollectedElementsType0 = 20;
        level.settings.showEndLevelMenu();
        Achievement[] scored = level.settings.gameParams.achievements;
        Assert.Equal(new[] { 2, 1, 2 }, new[] { scored[0].value, scored[1].value, scored[2].value });
        // The stored best of 3 dots is kept.
        Assert.Equal(3, PlayerPrefs.GetInt("MenuSelectedLevelW1L1Dots", 0));
    }

    [Fact]
    public void G7_TheTenthLevelUnlocksTheNextWorldAndThirtyDotsTheBonusLevel()
    {
        PlayerPrefs.SetInt("CurrentLevel", 10);
        // Nine levels at 3 dots make 27; this level's 3 make the 30 that unlock bonus level 11.
        for (int l = 1; l <= 9; l++) PlayerPrefs.SetInt("MenuSelectedLevelW1L" + l + "Dots", 3);
        LevelScene level = LevelScene.Running();
        level.settings.CollectedElementsType0 = 20;
        level.settings.showEndLevelMenu();
        Assert.Equal(1, PlayerPrefs.GetInt("MenuSelectedWorldStatus2", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("MenuSelectedLevelStatusW2L1", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("World1End", 0));
        Assert.True(Reported(AchievementsLeaderboard.AchievType.COMPLETE_WORLD1));
        Assert.Equal(1, PlayerPrefs.GetInt("MenuSelectedLevelStatusW1L11", 0));

        // Moving on after level 10 plays the next world's cutscene and stores world 2, level 1.
        level.settings.loadNextLevel();
        Host.Frame(0.02f);
        Assert.Equal("cutscene2", SceneManager.GetActiveScene().name);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentWorld", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel", 0));
    }

    [Fact]
    public void G7_TheBonusLevelEndsItsWorldWithAnExtra()
    {
        // Level 11 is the bonus level: finishing it marks Bonus1 done and unlocks extra 0.
        PlayerPrefs.SetInt("CurrentLevel", 11);
        LevelScene level = LevelScene.Running();
        level.settings.showEndLevelMenu();
        Assert.Equal(1, PlayerPrefs.GetInt("Bonus1Status", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("ExtrasElement0", 0));
        Assert.True(Reported(AchievementsLeaderboard.AchievType.COMPLETE_BONUS1));
        Assert.False(level.menu.achivObjects[0].activeSelf);
    }

    [Theory]
    [InlineData(1, 10, 1, "MidLoading")]
    [InlineData(2, 10, 0, "cutscene3")]
    [InlineData(3, 10, 0, "Menu")]
    [InlineData(1, 3, 0, "MidLoading")]
    public void G7_MovingOnPlaysAWorldsIntroOnceAndLeavesAfterTheLastWorld(int world, int levelId, int introSeen, string next)
    {
        PlayerPrefs.SetInt("CurrentWorld", world);
        PlayerPrefs.SetInt("CurrentLevel", levelId);
        // The key is for the next world's intro: after world 1 a seen Intro2 skips the cutscene,
        // after world 2 an unseen Intro3 plays cutscene3, after world 3 the game goes to the Menu,
        // and a level before 10 ignores the flag.
        PlayerPrefs.SetInt("Intro" + (world + 1), introSeen);
        LevelScene level = LevelScene.Running();
        level.settings.showEndLevelMenu();
        level.menu.returnToGame();
        Host.Run(3.1f);
        Assert.Equal(next, SceneManager.GetActiveScene().name);
    }

    // ---- G8 special levels ----

    [Fact]
    public void G8_ATeleportLeadsToASpecialLevelAndADeathThereReturnsAlive()
    {
        LevelScene level = LevelScene.Running();
        TeleportTrigger teleport = Parts.Add<TeleportTrigger>("Teleport");
        // Coming back puts the player at this object, at x 30.
        teleport.enterPosition = Parts.Object("Return", null, 30, 0.5f).transform;
        Host.Frame(0.02f);
        level.Touch(teleport);
        Assert.True(level.controller.isInSpecialLevel);
        Assert.True(level.special.gameObject.activeSelf);
        // The special level sits 100 units down: the player lands at (1, -99.5, 0) and the camera
        // at y -100.
        Assert.Equal(new Vector3(1, -99.5f, 0), level.body.transform.position);
        Assert.Equal(-100f, level.camera.transform.position.y);
        level.Travel(1);
        FragmentInfo specialFragment = GameObject.FindGameObjectWithTag("SpecialFragment").GetComponent<FragmentInfo>();
        Assert.Equal(-100f, specialFragment.transform.position.y);

        // Spikes in the special level end it instead of killing: no death is counted, and the
        // player is back at x 30 with the camera at y 0.
        level.Touch(specialFragment.transform.FindChild("Spikes"));
        Host.Frame(0.02f);
        Assert.False(level.settings.isDead);
        Assert.False(level.controller.isInSpecialLevel);
        Assert.False(level.special.gameObject.activeSelf);
        Assert.Equal(30f, level.body.transform.position.x);
        Assert.Equal(0f, level.camera.transform.position.y);
        Assert.True(specialFragment == null);
        Assert.Equal(0, PlayerPrefs.GetInt("GlobalDiedTimes", 0));
    }

    [Fact]
    public void G8_ASpecialLevelKeepsTheMainLevelsSettingsAndStreamsAnewOnTheNextVisit()
    {
        LevelScene level = LevelScene.Running();
        GameParams main = level.settings.gameParams;
        level.settings.CollectedElementsType0 = 3;
        // Builds a fresh teleport and return point on each call, so the level can be entered
        // twice.
        System.Action enter = () =>
        {
            TeleportTrigger teleport = Parts.Add<TeleportTrigger>("Teleport");
            teleport.enterPosition = Parts.Object("Return", null, 30, 0.5f).transform;
            Host.Frame(0.02f);
            level.Touch(teleport);
            Host.Frame(0.02f);
        };
        enter();
        // The main level's params and cell count carry over into the special level.
        Assert.Same(main, level.settings.gameParams);
        Assert.Equal(3, level.settings.CollectedElementsType0);
        Assert.Equal(new Vector2(1, -99.5f), level.special.getPlayerStartPos());

        level.Touch(GameObject.FindGameObjectWithTag("SpecialFragment").transform.FindChild("Spikes"));
        Host.Frame(0.02f);
        enter();
        // The second visit adds a new fragment, so two are present afterwards.
        Assert.Equal(2, level.special.GetComponentsInChildren<FragmentInfo>().Length);
    }

    // ---- G9 camera ----

    [Fact]
    public void G9_TheCameraEasesToItsOffsetFollowsAndBrakesOnDeath()
    {
        LevelScene level = LevelScene.Running();
        // Three units into the run the camera is still easing in; one more and it has settled 2
        // ahead of the player.
        level.Travel(3);
        Assert.True(level.follow.getToTarget);
        level.Travel(1);
        Assert.False(level.follow.getToTarget);
        Assert.Equal(level.body.transform.position.x + 2, level.camera.transform.position.x, 3);
        level.follow.offsetX = -2;
        // Giving it a new target starts the easing again.
        level.follow.setGetToTarget(level.body.transform.position + new Vector3(5, 0, 0));
        Host.Frame(0.02f);
        Assert.True(level.follow.getToTarget);

        float x = level.camera.transform.position.x;
        level.controller.playerIsDead(PlayerDeadFall.DeadType.DT_OBSTACLE);
        // After an obstacle death the camera brakes, moving only about 1 unit in 2.5.
        level.Travel(2.5f);
        Assert.Equal(x + 1, level.camera.transform.position.x, 1);

        // A fall death ends the falling state once the player is placed below, at y -2.
        level.controller.fallingDeadActive = true;
        level.controller.playerIsDead(PlayerDeadFall.DeadType.DT_FALL);
        level.Place(level.body.transform.position.x, -2);
        Host.Frame(0.02f);
        Assert.False(level.controller.fallingDeadActive);
    }

    [Fact]
    public void G9_TheCameraSizeFollowsTheScreenAndElementsSitAtItsEdges()
    {
        Camera camera = null;
        SetElementAtCameraBounds left = null, up = null;
        Host.SetScreen(1920, 1080);
        Host.Build("Camera", () =>
        {
            camera = Parts.Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.gameObject.AddComponent<ScaleWidthCamera>();
            left = Parts.Add<SetElementAtCameraBounds>("Left", camera);
            left.side = SetElementAtCameraBounds.Side.s_left;
            left.offset = new Vector2(1, 0);
            up = Parts.Add<SetElementAtCameraBounds>("Up", camera);
            up.side = SetElementAtCameraBounds.Side.s_up;
        });
        // The camera keeps its half-width at about 6.67: 3.75 × 1920/1080 here and 5 × 1334/1000
        // below.
        Assert.Equal(3.75f, camera.orthographicSize);
        Host.Frame(0.02f);
        // The left element sits at the left edge plus its offset of 1: -6.667 + 1 = -5.667.
        Assert.Equal(-3.75f * 1920 / 1080 + 1, left.transform.localPosition.x, 3);
        Assert.Equal(3.75f, up.transform.localPosition.y, 3);
        Host.SetScreen(1334, 1000);
        Host.Frame(0.02f);
        Assert.Equal(5f, camera.orthographicSize);
    }

    // ---- G10 level streaming and background ----

    [Fact]
    public void G10_TheLevelStreamsItsFragmentsAsTheCameraPasses()
    {
        LevelScene level = LevelScene.FreshStart();
        FragmentInfo first = level.Fragment;
        // Turning on the controller appends one fragment at x 56.
        level.creator.enableLevelController();
        Host.Frame(0.02f);
        FragmentInfo[] appended = level.creator.GetComponentsInChildren<FragmentInfo>();
        Assert.Single(appended);
        Assert.Equal(56f, appended[0].transform.position.x);

        // At camera x 60 a second fragment is added while the first is kept; at x 70 the first is
        // gone.
        level.camera.transform.position = new Vector3(60, 0, -1);
        Host.Frame(0.02f);
        Assert.Equal(2, level.creator.GetComponentsInChildren<FragmentInfo>().Length);
        Assert.False(first == null);
        level.camera.transform.position = new Vector3(70, 0, -1);
        Host.Frame(0.02f);
        Assert.True(first == null);
    }

    [Fact]
    public void G10_PastTheLastFragmentTheLevelDropsWhatIsBehindTheCamera()
    {
        LevelScene level = LevelScene.FreshStart();
        FragmentInfo first = level.Fragment;
        level.creator.enableLevelController();
        // With the camera far past the last fragment, everything behind it is dropped and no
        // fragment is left.
        level.camera.transform.position = new Vector3(10000, 0, -1);
        Host.Run(0.5f);
        Assert.True(first == null);
        Assert.Empty(level.creator.GetComponentsInChildren<FragmentInfo>());
    }

    [Fact]
    public void G10_TheBackgroundScrollsRecyclesAndSlowsToAStop()
    {
        LevelScene level = LevelScene.Running();
        BackgroundScroller hills = level.settings.gameParams.background.GetComponentsInChildren<BackgroundScroller>()[0];
        ElementSize[] parts = hills.scrollingElements;
        float start = hills.movingPoint.localPosition.x;
        level.Travel(0.5f);
        // The moving point goes left at 4 units a second, so it shifts 2 in 0.5; element 0 is
        // recycled to 10 to the right of element 2.
        Assert.Equal(start - 4 * 0.5f, hills.movingPoint.localPosition.x, 1);
        Assert.Equal(parts[2].transform.localPosition.x + 10, parts[0].transform.localPosition.x, 3);

        // After a stop the scroller is still running at 3.2 and has stopped by 3.4, with its speed
        // at 0.
        level.creator.stopBackgroundScroll();
        level.Travel(3.2f);
        Assert.True(hills.isActive);
        level.Travel(0.2f);
        Assert.False(hills.isActive);
        Assert.Equal(0f, hills.movingSpeed);
    }

    [Fact]
    public void G10_TheRandomBackgroundNeverRepeatsAnElementInARow()
    {
        LevelScene level = LevelScene.Running();
        BackgroundScrollerRandomOffset clouds = Parts.Add<BackgroundScrollerRandomOffset>("Clouds", level.camera);
        clouds.movingPoint = Parts.Object("MovingPoint", clouds).transform;
        // Two clouds of width 4, so each recycle has to pick the cloud that was not picked last.
        clouds.scrollingElements = new ElementSize[2];
        for (int i = 0; i < 2; i++)
        {
            clouds.scrollingElements[i] = Parts.Add<ElementSize>("Cloud" + i, clouds);
            clouds.scrollingElements[i].elementWidth = 4;
        }
        Host.Frame(0.02f);
        Transform[] cloud = { clouds.scrollingElements[0].transform, clouds.scrollingElements[1].transform };
        Assert.Same(clouds.movingPoint, cloud[0].parent);
        Transform lastAdded = cloud[0];
        int adds = 0;
        // 300 steps of 0.02 give 6 units of time, in which at least 4 recycles have to happen.
        for (int f = 0; f < 300; f++)
        {
            float[] before = { cloud[0].position.x, cloud[1].position.x };
            level.Travel(0.02f);
            for (int i = 0; i < 2; i++)
            {
                // An element is added when it jumps to the right edge under the moving point.
                if (cloud[i].position.x <= before[i] + 1 || cloud[i].parent != clouds.movingPoint) continue;
                Assert.NotSame(lastAdded, cloud[i]);
                lastAdded = cloud[i];
                adds++;
            }
        }
        Assert.True(adds >= 4);
    }
}
