/*
 * Exercises level objects end to end: each test builds objects through the Parts helpers, either
 * inside a Host.Build scene callback or on a running LevelScene. It then advances simulated time
 * with Host.Frame and Host.Run and asserts positions, sounds, flags and destruction at chosen
 * moments. The tests share no state with each other. BuildCamera, Missile and BuildLaser assemble
 * the recurring pieces, and because each expected value depends on time already elapsed, the order
 * of the Run calls inside a test matters. Checks such as `x == null` use Unity's overloaded
 * equality, which is true once the object has been destroyed.
 */
using mivoza;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs O1 to O7: level objects, on the shared level scene where they need the game.</summary>
public class ObjectTests : GameTest
{
    /// <summary>
    /// Adds a tagged main camera to the named scene. Orthographic size 3.75 makes the view 7.5
    /// units tall, and other tests derive edge positions from it. The local is assigned only inside
    /// the callback, so the returned camera relies on Host.Build having run the callback before it
    /// returns.
    /// </summary>
    static Camera BuildCamera(string scene)
    {
        Camera camera = null;
        Host.Build(scene, () =>
        {
            camera = Parts.Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographicSize = 3.75f;
        });
        return camera;
    }

    /// <summary>
    /// Builds a missile that moves at 5 units per second and is tagged "Missile" so tests can find
    /// a fired copy. The hit component only reacts to "LevelCollider" tags on the floor layer.
    /// </summary>
    static ElectricMissle Missile(string name)
    {
        ElectricMissle missile = Parts.Add<SpriteRenderer>(name).gameObject.AddComponent<ElectricMissle>();
        missile.tag = "Missile";
        missile.speed = 5;
        missile.destroyEffect = Parts.Add<ParticleSystem>("Sparks", missile);
        DestroyOnTriggerEnter hit = missile.gameObject.AddComponent<DestroyOnTriggerEnter>();
        hit.tagHit = "LevelCollider";
        // This is a bit mask with only the floor layer's bit set, so colliders on other layers
        // fall outside it.
        hit.maskLayer = 1 << LevelScene.FloorLayer;
        return missile;
    }

    // ---- O1 flying enemy and missiles ----

    [Fact]
    public void O1_AFlyingEnemyFliesToTheEdgeShootsMissilesAndLeaves()
    {
        // The camera starts away from the enemy at x = 10; the enemy reacts only once the camera
        // is moved close to it.
        Camera camera = BuildCamera("Enemy");
        FlyingEnemy enemy = null;
        Host.Build("Enemy", () =>
        {
            enemy = Parts.Add<Animator>("Enemy").gameObject.AddComponent<FlyingEnemy>();
            enemy.transform.position = new Vector2(10, 0);
            // Setting the minimum and maximum equal gives a fixed one-second shot interval.
            enemy.minShootTimeFreq = enemy.maxShootTimeFreq = 1;
            // A curve that is flat at zero adds no vertical offset while the enemy flies in.
            enemy.moveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
            enemy.startMoveSound = Parts.Sound("Start", enemy);
            enemy.shootSound = Parts.Sound("Shoot", enemy);
            enemy.missleInitPos = Parts.Object("Muzzle", enemy, -0.5f, 0).transform;
            enemy.misslePrefab = Host.Prefab(Missile("Missile").gameObject);
        });
        // Half a second with the camera still distant must not start the enemy.
        Host.Run(0.5f);
        Assert.False(enemy.startMoveSound.isPlaying);
        // Moving the camera to x = 8 brings the enemy within reach, and a single frame is enough
        // to start its sound and rotation.
        camera.transform.position = new Vector3(8, 0, -10);
        Host.Frame(0.02f);
        Assert.True(enemy.startMoveSound.isPlaying);
        Assert.True(enemy.GetComponent<Animator>().GetBool("setRotating"));
        Host.Run(0.5f);
        // The enemy is attached to the camera and from then on is measured in camera-local
        // coordinates.
        Assert.Same(camera.transform, enemy.transform.parent);
        Host.Run(1.04f);
        // The expected local x is 85% of the view's half-width, 3.75 × 1334 / 750 × 0.85 ≈ 5.670.
        Assert.Equal(3.75f * 1334 / 750 * 0.85f, enemy.transform.localPosition.x, 3);

        Host.Run(1.3f);
        Assert.True(enemy.shootSound.isPlaying);
        // The missile is found by the tag that the Missile helper set.
        ElectricMissle shot = GameObject.FindGameObjectWithTag("Missile").GetComponent<ElectricMissle>();
        float x = shot.transform.position.x;
        Host.Run(0.2f);
        // At speed 5, 0.2 s moves the missile 5 × 0.2 = 1 unit to the left.
        Assert.Equal(x - 1, shot.transform.position.x, 3);

        Host.Run(5);
        float y = enemy.transform.position.y;
        Host.Run(1);
        // Rising 2 units in one second means the enemy leaves upward at 2 units per second; the
        // check uses one decimal of tolerance.
        Assert.Equal(y + 2, enemy.transform.position.y, 1);
        Host.Run(5.1f);
        Assert.True(enemy == null);
    }

    /// <summary>
    /// Timeline for the lonely missile: 0.02 + 0.7 + 0.02 + 0.02 = 0.76 s, then 3.1 s more gives
    /// 3.86 s (still alive), then 0.2 s more gives 4.06 s (gone).
    /// </summary>
    [Fact]
    public void O1_AMissileEndsAfterFourSecondsAndHitsOnlyTaggedLevelCollidersOnItsLayersAfterItsDelay()
    {
        BuildCamera("Missiles");
        ElectricMissle missile = null, lonely = null;
        BoxCollider2D wall = null, otherTag = null, otherLayer = null;
        Host.Build("Missiles", () =>
        {
            missile = Missile("Missile");
            lonely = Missile("Lonely");
            // All three boxes overlap at x = 5. Only the wall has both the "LevelCollider" tag and
            // the floor layer; the crate lacks the tag and the sky is on another layer.
            wall = Parts.Box("Wall", null, 5, 0, 1, 1, LevelScene.FloorLayer);
            wall.tag = "LevelCollider";
            otherTag = Parts.Box("Crate", null, 5, 0, 1, 1, LevelScene.FloorLayer);
            otherLayer = Parts.Box("Sky", null, 5, 0, 1, 1, LevelScene.UpperLayer);
            otherLayer.tag = "LevelCollider";
        });
        Host.Frame(0.02f);
        // A hit this early, one frame in, must be ignored because the missile's delay has not
        // passed.
        missile.SendMessage("OnTriggerEnter2D", wall);
        Host.Run(0.7f);
        Assert.False(missile == null);
        // After the delay, a wrong tag or a wrong layer still leaves the missile alive.
        missile.SendMessage("OnTriggerEnter2D", otherTag);
        missile.SendMessage("OnTriggerEnter2D", otherLayer);
        Host.Frame(0.02f);
        Assert.False(missile == null);
        missile.SendMessage("OnTriggerEnter2D", wall);
        Host.Frame(0.02f);
        Assert.True(missile == null);

        // The effect is captured before the missile goes so it can still be checked afterwards.
        ParticleSystem sparks = lonely.destroyEffect;
        Host.Run(3.1f);
        Assert.False(lonely == null);
        Host.Run(0.2f);
        Assert.True(lonely == null);
        Assert.True(sparks.isPlaying);
        // The sparks are detached from the missile, so they keep playing after it is destroyed and
        // are removed about two seconds later.
        Assert.Null(sparks.transform.parent);
        Host.Run(2.1f);
        Assert.True(sparks == null);
    }

    // ---- O2 laser turret ----

    static Laser BuildLaser(float x)
    {
        // Builds a laser at height 0.5 whose ray checks only layer 0 (mask 1). One beam sprite
        // serves as the whole element list, the beam transform and the renderer. The loading
        // object gets its own hidden renderer; the tests poll that renderer to see when charging
        // has begun.
        Laser laser = Parts.Add<Laser>("Laser");
        laser.transform.position = new Vector2(x, 0.5f);
        laser.rayLayerMask = 1;
        laser.laserElements = new[] { Parts.Add<SpriteRenderer>("Beam", laser) };
        laser.laserBeam = laser.laserElements[0].transform;
        laser.laserBeamSprite = laser.laserElements[0];
        // A 256 × 32 sprite; the beam-length check in the firing test divides by 2.56.
        laser.laserBeamSprite.sprite = Host.CreateSprite(256, 32);
        laser.laserLoad = Parts.Add<LaserLoading>("Loading", laser);
        laser.laserLoad.gameObject.AddComponent<Animator>();
        laser.laserLoad.gameObject.AddComponent<SpriteRenderer>().enabled = false;
        laser.laserLoad.mainSpriteAnimator = laser.gameObject.AddComponent<Animator>();
        laser.eyeSprite = Parts.Add<SpriteRenderer>("Eye", laser);
        return laser;
    }

    [Fact]
    public void O2_ALaserChargesFiresAndKillsThePlayerInItsRay()
    {
        // The laser is placed 4 units to the right of the player's body.
        LevelScene level = LevelScene.Running();
        Laser laser = BuildLaser(level.body.transform.position.x + 4);
        Host.Frame(0.02f);
        // Polls at most 100 frames (2 s) for the loading renderer to switch on, so a laser that
        // never charges fails the assertions instead of looping forever.
        for (int f = 0; f < 100 && !laser.laserLoad.GetComponent<SpriteRenderer>().enabled; f++) Host.Frame(0.02f);
        Assert.True(laser.laserLoad.GetComponent<Animator>().GetBool("laserActive"));
        Assert.True(laser.laserLoad.mainSpriteAnimator.GetBool("loadingActive"));
        Assert.True(laser.eyeSprite.enabled);
        Assert.False(level.settings.isDead);

        // 0.8 s after charging begins, the beam has fired and killed the player with the laser
        // death type.
        Host.Run(0.8f);
        Assert.True(level.settings.isDead);
        Assert.Equal(PlayerDeadFall.DeadType.DT_LASER, level.controller.lastDeadType);
        Assert.True(laser.laserElements[0].enabled);
        // The distance from the laser back to the camera view's left edge, which lies 3.75 × 1334
        // / 750 = 6.67 units left of the camera.
        float distance = laser.transform.position.x - (level.camera.transform.position.x - 3.75f * 1334 / 750);
        // The expected beam scale is that distance × 2 / 2.56; for example, a distance of 10 gives
        // about 7.81. The check uses one decimal of tolerance.
        Assert.Equal(distance * 2 / 2.56f, laser.laserBeam.localScale.x, 1);
    }

    [Fact]
    public void O2_TheBeamSparesAProtectedPlayerAndAGravityChangeResetsIt()
    {
        LevelScene level = LevelScene.Running();
        level.settings.isAfterDeadProtectionActive = true;
        Laser laser = BuildLaser(level.body.transform.position.x + 4);
        // This waits for the beam itself, not the loading renderer, so the protection check below
        // happens while the beam is on.
        for (int f = 0; f < 100 && !laser.laserElements[0].enabled; f++) Host.Frame(0.02f);
        Assert.True(laser.laserElements[0].enabled);
        Host.Run(0.2f);
        Assert.False(level.settings.isDead);

        // A gravity change switches the beam off at once. Removing protection afterwards must not
        // lead to a kill within the next half second.
        laser.onGravityChange();
        Assert.False(laser.laserElements[0].enabled);
        level.settings.isAfterDeadProtectionActive = false;
        Host.Run(0.5f);
        Assert.False(level.settings.isDead);
    }

    // ---- O3 mines, spikes, saws and movers ----

    [Fact]
    public void O3_MinesExplodeOnThePlayerAndABouncingMineIsThrownAtIt()
    {
        LevelScene level = LevelScene.Running();
        float x = level.body.transform.position.x;
        // The landmine sits 2 units ahead of the player; the flying mine starts 6 ahead and 2 up,
        // and the bouncing mine 15 ahead.
        PlayerDeadFall hazard = Parts.Hazard("Landmine", null, x + 2, 0.5f, PlayerDeadFall.DeadType.DT_OBSTACLE);
        Landmine mine = hazard.gameObject.AddComponent<Landmine>();
        mine.effectsParent = Parts.Object("Explosion", mine);
        mine.effectsParent.SetActive(false);
        mine.anim = Parts.Add<Animator>("Blink", mine);
        mine.sr = mine.gameObject.AddComponent<SpriteRenderer>();
        mine.disableSpriteOnHit = true;
        mine.effector = Parts.Object("Effector", mine);
        FlyingLandmine flying = Parts.Add<SpriteRenderer>("FlyingMine").gameObject.AddComponent<FlyingLandmine>();
        flying.transform.position = new Vector2(x + 6, 2);
        flying.partsParent = Parts.Object("Parts", flying);
        flying.partsParent.SetActive(false);
        flying.exploAnim = flying.gameObject.AddComponent<Animator>();
        BouncingLandmine bouncing = Parts.Add<Rigidbody2D>("BouncingMine").gameObject.AddComponent<BouncingLandmine>();
        bouncing.transform.position = new Vector2(x + 15, 0.5f);
        Host.Run(1);
        // The flying mine must have moved, but by no more than 3 units, during the first second.
        Assert.InRange(Vector2.Distance(flying.transform.position, new Vector2(x + 6, 2)), 0.01f, 3);
        // A leftward speed of 80 to 120 throws the bouncing mine back toward the player, who is to
        // its left.
        Assert.InRange(bouncing.GetComponent<Rigidbody2D>().velocity.x, -120, -80);

        level.Touch(mine);
        Assert.True(level.settings.isDead);
        Assert.True(mine.effectsParent.activeSelf);
        // Touching the mine kills the player, shows the explosion, stops and hides the blink
        // animator, and hides the mine's sprite because disableSpriteOnHit is set.
        Assert.True(Host.IsStopped(mine.anim));
        Assert.False(mine.anim.gameObject.activeSelf);
        Assert.False(mine.sr.enabled);
        Host.Run(0.6f);
        // The effector stays on briefly after the explosion and is off by 0.6 s.
        Assert.False(mine.effector.activeSelf);

        flying.OnPlayerHit();
        Assert.False(flying.GetComponent<SpriteRenderer>().enabled);
        Assert.True(flying.exploAnim.GetBool("Explode"));
        GameObject parts = flying.partsParent;
        // The parts are detached from the flying mine, so they outlive it: the mine is gone within
        // 1.1 s and the parts within a further 2 s.
        Assert.Null(parts.transform.parent);
        Host.Run(1.1f);
        Assert.True(flying == null);
        Assert.False(parts == null);
        Host.Run(2);
        Assert.True(parts == null);
    }

    /// <summary>
    /// Runs in quarter-second steps. Hiding begins between 1 s and 1.75 s: y = −0.5 at 1.75 s is a
    /// quarter second of travel at speed 2. The spikes reach the hidden point by 3.25 s, start
    /// showing between 3.25 s and 4.25 s, and are back at 0 by 5 s.
    /// </summary>
    [Fact]
    public void O3_SpikesHideWaitShowAndWaitAgain()
    {
        DynamicSpikes spikes = null;
        Host.Build("Spikes", () =>
        {
            spikes = Parts.Add<DynamicSpikes>("Spikes");
            spikes.transform.position = new Vector2(5, 0);
            spikes.hidePos = Parts.Object("Hidden", null, 5, -1).transform;
            spikes.moveSpeed = 2;
            spikes.hideSpikesSound = Parts.Sound("Hide", spikes);
            spikes.showSpikesSound = Parts.Sound("Show", spikes);
        });
        Host.Run(1, 0.25f);
        Assert.False(spikes.hideSpikesSound.isPlaying);
        Host.Run(0.75f, 0.25f);
        Assert.True(spikes.hideSpikesSound.isPlaying);
        Assert.Equal(-0.5f, spikes.transform.position.y, 3);
        Host.Run(1.5f, 0.25f);
        Assert.Equal(-1f, spikes.transform.position.y, 3);
        Assert.False(spikes.showSpikesSound.isPlaying);
        Host.Run(1, 0.25f);
        Assert.True(spikes.showSpikesSound.isPlaying);
        Host.Run(0.75f, 0.25f);
        Assert.Equal(0f, spikes.transform.position.y, 3);
    }

    /// <summary>
    /// With the game speed multiplier at 0.5, the saw's 90°/s gives 45° in one second. The
    /// spinners' 45°/s shows no halving, since they reach 45° after 1 s and the mover reaches 90°
    /// after 2 s.
    /// </summary>
    [Fact]
    public void O3_SawsSpinWithTheGameSpeedAndMoversShuttleBetweenTheirPoints()
    {
        LevelScene level = LevelScene.Running();
        SawStatic saw = Parts.Add<SawStatic>("Saw");
        saw.rotSpeed = 90;
        level.settings.GameSpeedMultiplier = 0.5f;
        GameObject track = Parts.Object("Track", null);
        // The mover is parented under a track so the test can check where its end points end up.
        MovingRotElement mover = Parts.Add<MovingRotElement>("Mover", track.transform);
        mover.startMove = Parts.Object("From", mover, 0, 0).transform;
        mover.targetMove = Parts.Object("To", mover, 2, 0).transform;
        mover.movingSpeed = 4;
        mover.rotSpeed = 45;
        MovingRotElement spinner = Parts.Add<MovingRotElement>("Spinner");
        spinner.rotSpeed = 45;
        Host.Run(1);
        Assert.Equal(45f, spinner.transform.eulerAngles.z, 1);
        Assert.Equal(45f, saw.transform.eulerAngles.z, 1);
        // The end point has moved from the mover to the mover's parent, so it no longer travels
        // with the mover.
        Assert.Same(track.transform, mover.targetMove.parent);
        // The mover is at its target after the first second and back at its start after the
        // second.
        Assert.Equal(2f, mover.transform.position.x, 3);
        Host.Run(1);
        Assert.Equal(0f, mover.transform.position.x, 3);
        Assert.Equal(90f, mover.transform.eulerAngles.z, 1);
    }

    // ---- O4 platforms, buttons and bridge ----

    [Fact]
    public void O4_AButtonCallsItsListenersAndTheBridgeSwingsToItsAngle()
    {
        // The button is a trigger-type hazard, so touching it must not kill the player.
        LevelScene level = LevelScene.Running();
        PlayerDeadFall trigger = Parts.Hazard("Button", null, 8, 0.5f, PlayerDeadFall.DeadType.DT_TRIGGER);
        ButtonBase button = trigger.gameObject.AddComponent<ButtonBase>();
        button.sr = trigger.gameObject.AddComponent<SpriteRenderer>();
        button.onClickSwitch = Host.CreateSprite(32, 32);
        button.toOff = Parts.Add<SpriteRenderer>("Light", button);
        DrawBridge bridge = Parts.Add<DrawBridge>("Bridge");
        // The bridge starts at 10° and turns at 45°/s in the negative direction; targetAngle 90
        // acts as the size of the swing.
        bridge.transform.localEulerAngles = new Vector3(0, 0, 10);
        bridge.targetAngle = 90;
        bridge.rotSpeed = 45;
        bridge.rotDir = -1;
        bridge.deathSystem = Parts.Object("Pit", bridge);
        bridge.colliderSystem = Parts.Object("Road", bridge);
        bridge.colliderSystem.SetActive(false);
        bridge.bridgeLoop = Parts.Sound("Loop", bridge);
        bridge.bridgeEnd = Parts.Sound("End", bridge);
        button.listeners = new OnButtonClick[] { bridge };
        Host.Frame(0.02f);

        level.Touch(trigger);
        Assert.False(level.settings.isDead);
        Assert.Same(button.onClickSwitch, button.sr.sprite);
        Assert.False(button.toOff.enabled);
        Assert.False(bridge.deathSystem.activeSelf);
        Assert.True(bridge.colliderSystem.activeSelf);
        Assert.True(bridge.bridgeLoop.isPlaying);
        Host.Run(1);
        // After 1 s the angle is 10 − 45 = −35, which reads as 325.
        Assert.Equal(325f, bridge.transform.localEulerAngles.z, 1);
        Host.Run(1.5f);
        // After 1.5 s more, unchecked turning would reach 257.5. The bridge stops at 10 − 90 =
        // −80, which reads as 280, and swaps the loop sound for the end sound.
        Assert.Equal(280f, bridge.transform.localEulerAngles.z, 1);
        Assert.False(bridge.bridgeLoop.isPlaying);
        Assert.True(bridge.bridgeEnd.isPlaying);
    }

    [Fact]
    public void O4_APlatformTurnsSolidUnderThePlayerPushesItDownWhileSinkingAndTurnsBack()
    {
        LevelScene level = LevelScene.Running();
        // The platform is a trigger above the player at y = 3. The control turns it solid when the
        // player's tagged helper collider enters.
        BoxCollider2D box = Parts.Box("Platform", null, 0, 3, 4, 0.5f, LevelScene.UpperLayer);
        box.isTrigger = true;
        PlatformControl control = Parts.Add<PlatformControl>("Control", box);
        control.controledCollider = box;
        control.makePlayerChild = true;
        Collider2D helper = Parts.Add<BoxCollider2D>("PlatformHelper", level.body);
        helper.tag = "PlayerPlatformHelper";
        Host.Frame(0.02f);

        control.OnTriggerEnter2D(helper);
        Assert.False(box.isTrigger);
        // The body is made kinematic and stopped, so any velocity read afterwards was set by the
        // platform control during the next frame.
        level.body.isKinematic = true;
        level.body.velocity = Vector2.zero;
        box.transform.position = new Vector2(0, 2.9f);
        Host.Frame(0.02f);
        // Both with the platform moved down to 2.9 and up to 3.2, the body is pushed down at −20.
        Assert.Equal(-20f, level.body.velocity.y, 3);
        box.transform.position = new Vector2(0, 3.2f);
        Host.Frame(0.02f);
        Assert.Equal(-20f, level.body.velocity.y, 3);

        // Leaving the helper's trigger turns the platform back into a trigger.
        control.OnTriggerExit2D(helper);
        Assert.True(box.isTrigger);
    }

    [Fact]
    public void O4_ADestructiblePlatformCollapsesFrameByFrameUnderAGroundedPlayer()
    {
        LevelScene level = LevelScene.Running();
        DestructablePlatform platform = Parts.Add<SpriteRenderer>("Crumbling").gameObject.AddComponent<DestructablePlatform>();
        platform.platformCollider = Parts.Box("Box", platform, 0, 0, 2, 0.5f, LevelScene.UpperLayer);
        platform.platformCollider.isTrigger = true;
        platform.partsParent = Parts.Object("Debris", platform);
        platform.partsParent.SetActive(false);
        platform.destroySprites = new[] { Host.CreateSprite(64, 16), Host.CreateSprite(64, 16), Host.CreateSprite(64, 16) };
        platform.destroyAudio = Parts.Sound("Crack", platform);
        SpriteRenderer look = platform.GetComponent<SpriteRenderer>();
        // While the collider is a trigger, no crumble frame is shown.
        Host.Run(0.1f);
        Assert.Null(look.sprite);

        // Making the collider solid starts the collapse: the first sprite and the crack sound come
        // after one frame.
        platform.platformCollider.isTrigger = false;
        Host.Frame(0.02f);
        Assert.Same(platform.destroySprites[0], look.sprite);
        Assert.True(platform.destroyAudio.isPlaying);
        Host.Frame(0.02f);
        Host.Frame(0.02f);
        // The second sprite comes two frames later, and by 0.1 s more the platform is hidden, its
        // collider is off and the debris is shown.
        Assert.Same(platform.destroySprites[1], look.sprite);
        Host.Run(0.1f);
        Assert.False(look.enabled);
        Assert.False(platform.platformCollider.enabled);
        Assert.True(platform.partsParent.activeSelf);
    }

    // ---- O5 shield break and body parts ----

    [Fact]
    public void O5_ABrokenShieldsPiecesFlyAndAreResetAfterThreeSeconds()
    {
        LevelScene level = LevelScene.Running();
        ShieldDestroyedController shield = level.player.shieldDestroy;
        Transform piece = shield.destroyedElements[0];
        Vector3 home = piece.localPosition;
        // Collecting the shield here both makes it active and breaks it, detaching the break
        // effect from the player and scattering its pieces.
        level.settings.collectedShield = true;
        Assert.True(level.settings.isShieldActive());
        Assert.True(shield.isDestroyed);
        Assert.Null(shield.transform.parent);
        Assert.True(piece.gameObject.activeSelf);
        Host.Run(1);
        Assert.NotEqual(home, piece.localPosition);
        // A total of 3.1 s passes, and by then the effect is back under the player, with each
        // piece at its saved local position and inactive.
        Host.Run(2.1f);
        Assert.False(shield.isDestroyed);
        Assert.Same(level.player.transform, shield.transform.parent);
        Assert.Equal(home, piece.localPosition);
        Assert.False(piece.gameObject.activeSelf);
    }

    /// <summary>
    /// Travel covers the same three-second reset, but checks that the effect's own local position
    /// on the player is restored.
    /// </summary>
    [Fact]
    public void O5_AResetShieldEffectSitsOnThePlayerAgain()
    {
        LevelScene level = LevelScene.Running();
        ShieldDestroyedController shield = level.player.shieldDestroy;
        Vector3 home = shield.transform.localPosition;
        level.settings.collectedShield = true;
        Assert.True(level.settings.isShieldActive());
        level.Travel(3.1f);
        Assert.False(shield.isDestroyed);
        Assert.Equal(home, shield.transform.localPosition);
    }

    [Fact]
    public void O5_DeadPartsAreShownOnDeathAndDrawnBackOnRevive()
    {
        LevelScene level = LevelScene.Running();
        DeadPartsController parts = level.player.deadController;
        Vector3 home = parts.fragments[1].localPosition;
        level.controller.playerIsDead(PlayerDeadFall.DeadType.DT_OBSTACLE);
        Assert.True(parts.fragments[1].gameObject.activeSelf);
        Assert.True(parts.effect1.isPlaying);
        // A fragment is displaced by (3, 1) so the revive can be seen pulling it back.
        parts.fragments[1].localPosition = home + new Vector3(3, 1, 0);

        level.settings.revivePlayer();
        Assert.True(parts.isReviving());
        Assert.True(parts.RevivingEffect.activeSelf);
        Host.Run(0.1f);
        // After 0.1 s the fragment's x is one unit right of home, down from three.
        Assert.Equal(home.x + 1, parts.fragments[1].localPosition.x, 3);
        Host.Run(0.1f);
        // By 0.2 s the revive is done: the fragment is at home, hidden and non-kinematic again.
        Assert.False(parts.isReviving());
        Assert.Equal(home, parts.fragments[1].localPosition);
        Assert.False(parts.fragments[1].gameObject.activeSelf);
        Assert.False(parts.fragments[1].GetComponent<Rigidbody2D>().isKinematic);
    }

    // ---- O6 audio helpers ----

    [Fact]
    public void O6_TheGlobalVolumeFadesInRealTimeUnlessSoundIsOff()
    {
        GlobalAudioController fades = null;
        Host.Build("Audio", () => fades = Parts.Add<GlobalAudioController>("Fades"));
        // With time scale 0, any fade that still progresses must be using real time.
        Time.timeScale = 0;
        fades.fadeOutVolume(1);
        // A one-second fade-out is half done at 0.5 s; the fade-in given 2 s reaches 0.5 at 1 s.
        Host.Run(0.5f, 0.125f);
        Assert.Equal(0.5f, AudioListener.volume);
        Host.Run(0.5f, 0.125f);
        Assert.Equal(0f, AudioListener.volume);
        fades.fadeInVolume(2);
        Host.Run(1, 0.125f);
        Assert.Equal(0.5f, AudioListener.volume);
        Host.Run(1, 0.125f);
        Assert.Equal(1f, AudioListener.volume);

        // With this preference at 0, fadeOutVolume leaves the volume at 1.
        PlayerPrefs.SetInt("SoundEnabled", 0);
        fades.fadeOutVolume(1);
        Host.Run(1);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void O6_FadeInFadeOutRisesForTwoSecondsThenFallsToSilence()
    {
        AudioSource source = null;
        // FadeInFadeOut rises at 0.3 per second: it reaches 0.3 at 1 s and 0.3 + 0.75 × 0.3 =
        // 0.525 at 1.75 s.
        Host.Build("Audio", () => source = Parts.Add<AudioSource>("Music").gameObject.AddComponent<FadeInFadeOut>().GetComponent<AudioSource>());
        Host.Run(1, 0.25f);
        Assert.True(source.isPlaying);
        Assert.Equal(0.3f, source.volume, 3);
        Host.Run(0.75f, 0.25f);
        Assert.Equal(0.525f, source.volume, 3);
        // From 0.6 at 2 s it falls at 0.5 per second: 0.6 − 0.75 × 0.5 = 0.225 at 2.75 s. A
        // further second would go below zero, and the volume is expected to stop at 0.
        Host.Run(1, 0.25f);
        Assert.Equal(0.225f, source.volume, 3);
        Host.Run(1, 0.25f);
        Assert.Equal(0f, source.volume);
    }

    [Fact]
    public void O6_SoundsPlayOnLevelCollidersAndOncePerTiltAngle()
    {
        SoundOnTagHit crate = null;
        SoundOnTilt hinge = null;
        BoxCollider2D ground = null, other = null;
        Host.Build("Audio", () =>
        {
            crate = Parts.Add<SoundOnTagHit>("Crate");
            crate.onHitSound = Parts.Sound("Thud", crate);
            ground = Parts.Box("Ground", null, 0, 0, 5, 1, 0);
            ground.tag = "LevelCollider";
            other = Parts.Box("Ball", null, 0, 0, 1, 1, 0);
            hinge = Parts.Add<SoundOnTilt>("Hinge");
            hinge.audio = Parts.Sound("Creak", hinge);
            hinge.angleForSound = 15;
        });
        // Only collisions with a "LevelCollider" object play the thud, with its pitch between 0.9
        // and 1.1.
        crate.SendMessage("OnCollisionEnter2D", Host.Collision(other));
        Assert.False(crate.onHitSound.isPlaying);
        crate.SendMessage("OnCollisionEnter2D", Host.Collision(ground));
        Assert.True(crate.onHitSound.isPlaying);
        Assert.InRange(crate.onHitSound.pitch, 0.9f, 1.1f);

        Host.Frame(0.02f);
        // With a 15° threshold, 10° is silent and 20° plays. After a manual stop, turning on to
        // 30° must not play again.
        hinge.transform.Rotate(new Vector3(0, 0, 1), 10);
        Host.Frame(0.02f);
        Assert.False(hinge.audio.isPlaying);
        hinge.transform.Rotate(new Vector3(0, 0, 1), 10);
        Host.Frame(0.02f);
        Assert.True(hinge.audio.isPlaying);
        hinge.audio.Stop();
        hinge.transform.Rotate(new Vector3(0, 0, 1), 10);
        Host.Frame(0.02f);
        Assert.False(hinge.audio.isPlaying);
    }

    [Fact]
    public void O6_AHitSoundPlaysAgainOnALaterHitOnceItHasEnded()
    {
        SoundOnTagHit crate = null;
        BoxCollider2D ground = null;
        Host.Build("Audio", () =>
        {
            crate = Parts.Add<SoundOnTagHit>("Crate");
            crate.onHitSound = Parts.Sound("Thud", crate);
            // The clip lasts 0.5 s. A second hit at 0.2 s lands while it is playing, and the clip
            // has ended by 0.6 s; had that hit restarted it, the clip would still play until 0.7
            // s.
            crate.onHitSound.clip = Host.CreateClip("Thud", 0.5f);
            ground = Parts.Box("Ground", null, 0, 0, 5, 1, 0);
            ground.tag = "LevelCollider";
        });
        crate.SendMessage("OnCollisionEnter2D", Host.Collision(ground));
        Host.Run(0.2f);
        crate.SendMessage("OnCollisionEnter2D", Host.Collision(ground));
        Host.Run(0.4f);
        Assert.False(crate.onHitSound.isPlaying);
        crate.SendMessage("OnCollisionEnter2D", Host.Collision(ground));
        Assert.True(crate.onHitSound.isPlaying);
    }

    [Fact]
    public void O6_TheAudioControllerPausesAmbientAndSoundsAndHandsOutLoadedClips()
    {
        AudioController audio = null;
        AudioSource button = null;
        // Two distinct clips share the name "Jump", so Assert.Same shows which one getClip
        // returned.
        AudioClip jump = Host.CreateClip("Jump", 1), fromFile = Host.CreateClip("Jump", 1);
        Host.Build("Audio", () =>
        {
            audio = Parts.Add<AudioController>("Audio");
            audio.tag = "AudioController";
            audio.ambient = Parts.Sound("Ambient", audio);
            audio.specialAmbient = Parts.Sound("Special", audio);
            button = Parts.Sound("Button", audio);
            audio.audioElements = new System.Collections.Generic.List<AudioElement> { new AudioElement(jump) };
            audio.audioCallers = new System.Collections.Generic.List<CallerSetter> { new CallerSetter(audio.audioElements[0], button, true) };
        });
        Assert.Same(audio, AudioController.Instance);
        Assert.True(audio.ambient.ignoreListenerVolume);
        audio.playAmbient();
        audio.setAmbientPlay(false);
        Assert.False(audio.ambient.isPlaying);
        audio.setAmbientPlay(true);
        Assert.True(audio.ambient.isPlaying);
        // setSoundsPlay(true) pauses the listener, and false unpauses it.
        audio.setSoundsPlay(true);
        Assert.True(AudioListener.pause);
        audio.setSoundsPlay(false);
        Assert.False(AudioListener.pause);
        audio.stopAmbient();
        Assert.False(audio.specialAmbient.isPlaying);

        // getClip gives null until the element holds a loaded file clip. After that it returns the
        // file clip, and set() puts that clip on the button source and plays it.
        Assert.Null(audio.getClip("Jump", button));
        audio.audioElements[0].clipFromFile = fromFile;
        audio.audioElements[0].clipLoaded = true;
        Assert.Same(fromFile, audio.getClip("Jump", button));
        audio.audioCallers[0].set();
        Assert.Same(fromFile, button.clip);
        Assert.True(button.isPlaying);
    }

    // ---- O7 UI effects ----

    [Fact]
    public void O7_AnImageFadesAlongItsCurveInRealTimeAndHidesAtTheEnd()
    {
        ScaleImageAlpha fader = null;
        Host.Build("UI", () => fader = Parts.Fader("Fade", null));
        Image image = fader.GetComponent<Image>();
        // With the time scale at 0, the fade must run in real time. The false argument keeps the
        // image enabled at full alpha.
        Time.timeScale = 0;
        fader.scaleAlpha(0, 1, false);
        Host.Run(0.5f, 0.125f);
        Assert.Equal(0.5f, image.color.a);
        Host.Run(0.5f, 0.125f);
        Assert.False(fader.isStillScaling());
        Assert.True(fader.targetAlpaReached(1));
        Assert.True(image.enabled);

        // Speed 2 halves the fade to 0.5 s. Fading to 0 without the extra argument disables the
        // image at the end.
        fader.scaleSpeed = 2;
        fader.scaleAlpha(1, 0);
        Host.Run(0.25f, 0.125f);
        Assert.Equal(0.5f, image.color.a);
        Host.Run(0.25f, 0.125f);
        Assert.Equal(0f, image.color.a);
        Assert.False(image.enabled);
    }

    [Fact]
    public void O7_GreyTextFpsLabelAndUnscaledParticles()
    {
        GreyTextOnClick grey = null;
        ParticleSystem particles = null;
        Host.Build("UI", () =>
        {
            grey = Parts.Add<GreyTextOnClick>("Number");
            Parts.Add<FPSCounter>("Fps");
            particles = Parts.Add<UnscaledTimeParticles>("Sparks").GetComponent<ParticleSystem>();
        });
        // Quarter-second steps of 0.125 s give a label of 125.0 ms and 1 / 0.125 = 8 fps.
        Host.Run(1, 0.125f);
        Assert.Equal("125.0 ms (8 fps)", Host.Labels[0]);
        // A click greys the text to half alpha, and a frame later it is white again.
        grey.OnClick();
        Assert.Equal(0.5f, grey.GetComponent<Text>().color.a);
        Host.Frame(0.02f);
        Assert.Equal(Color.white, grey.GetComponent<Text>().color);

        Assert.Equal(0f, Host.SimulatedTime(particles));
        // With the time scale at 0, the particles still advance 0.5 s of simulation over 0.5 s of
        // unscaled time.
        Time.timeScale = 0;
        Host.Run(0.5f, 0.1f);
        Assert.Equal(0.5f, Host.SimulatedTime(particles), 3);
    }
}
