/*
 * Drives the player character of an auto-running side scroller. FixedUpdate sets the horizontal
 * velocity from the game speed, probes for ground, counts distance, starts bonuses from pickup
 * flags in GameSettings and ends them when their timers run out. Update reads clicks, taps and
 * swipes into single and double jumps, jetpack thrust or drops through platforms, and also handles
 * revive protection, speed drift and idle animations. Most state is shared through
 * GameSettings.Instance flags that other code reads. Delayed steps run through Invoke with
 * method-name strings, so renaming those methods breaks them silently.
 */
using UnityEngine;
using UnityEngine.UI;

namespace mivoza
{
    /// <summary>
    /// Expects a Rigidbody2D, SpriteRenderer, Animator and CircleCollider2D components on the same
    /// object, fetched in Start.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [Header("Basic")]
        [Space(10)]
        public bool grounded;

        public FollowTarget cameraTarget;
        private Rigidbody2D rigid;
        public Transform groundCheck;
        /// <summary>
        /// While either auto-move flag is set, FixedUpdate only watches for x passing
        /// autoMovingTarget, and Update ignores clicks, taps and swipes.
        /// </summary>
        public bool isAutoMoving;
        public bool isAutoMovingStart;
        public float autoMovingTarget;
        public LayerMask whatIsGround;
        /// <summary>
        /// Radius of the OverlapCircleAll probe around groundCheck that decides grounded.
        /// </summary>
        public float groundRadius = 0.2f;
        /// <summary>
        /// Jump state: a jump may fire while either flag is false, so at most two jumps per
        /// airtime; both are cleared whenever the player is grounded.
        /// </summary>
        private bool doubleJump;
        private bool singleJump;
        /// <summary>
        /// True while standing on a collider in the "FloorPlatform" layer; a drop-through is
        /// refused there.
        /// </summary>
        private bool isOnFloor;

        /// <summary>
        /// Replaced in Start by every CircleCollider2D on this object; fall() turns them all into
        /// triggers so the body passes through platforms.
        /// </summary>
        public CircleCollider2D[] colliders;
        public LayerMask fallMask;
        /// <summary>
        /// isFalling marks an active drop-through; checkForFalling lets Update test when the drop
        /// has gone far enough to become solid again.
        /// </summary>
        private bool isFalling;
        private bool checkForFalling;
        private SpriteRenderer spriteRen;
        private Animator anim;
        public Animator smokeAnim;
        /// <summary>
        /// Counts scaled seconds toward the next special idle; the first one comes after 2, later
        /// ones after a random time between the min and max below.
        /// </summary>
        private float specialIdleTimer;
        private float specialIdleInvokeTime = 2;
        [Range(0.1f,5)]
        public float minSpecialIdleInvokeTime;
        [Range(0.1f, 10)]
        public float maxSpecialIdleInvokeTime;
        public GameObject jetParticle;
        public ParticleSystem runParticle;
        /// <summary>
        /// Set when a jump fires in Update so the next FixedUpdate does not count the player as
        /// grounded before lift-off; cleared right after the ground probe.
        /// </summary>
        private bool justJumped;
        public CircleCollider2D floorCollider;
        /// <summary>
        /// Whole world units travelled in x, built from distanceMoveOffset.
        /// </summary>
        public int currentDistance;
        private float lastPos;
        /// <summary>
        /// Fraction of a unit travelled that has not yet been counted into currentDistance.
        /// </summary>
        private float distanceMoveOffset;
        private bool downSwipe;
        private float lastJump;
        /// <summary>
        /// Set by tapped() and cleared at the end of every Update, so each tap is looked at once.
        /// </summary>
        private bool tappedScreen;
        /// <summary>
        /// Jetpack thrust mode: while true FixedUpdate pushes the body up whenever input is held;
        /// it ends on landing or when controlByForceTimer passes its limit.
        /// </summary>
        private bool controlByForce;
        private float controlByForceTimer;
        public float controlByForceTimerGlobal=3;
        public float engineForce = 20;
        /// <summary>
        /// Starts at -1 in Start; on mobile a jump needs the value 1, and any value other than -1
        /// counts as held input for jetpack thrust.
        /// </summary>
        public int tapStatus;
        public bool isJetpack = false;
        /// <summary>
        /// Scales the force passed to playerDied before it is applied to each body part.
        /// </summary>
        public float deadFlyForceMultiplier = 300;
        public GameObject animDead;
        public PhysicsMaterial2D floorMat;

        /// <summary>
        /// Rigidbodies of the body parts that are pushed away on death.
        /// </summary>
        public Rigidbody2D[] deadBodyRigids;






        [Header("Magnes")]
        [Space(10)]
        public float magnesDuration = 4f;
        private bool magnesActive;
        /// <summary>
        /// Seconds the magnet bonus has run, compared with magnesDuration in FixedUpdate.
        /// </summary>
        private float magnesTimer;

        public SpriteRenderer magnesEffect;
        public ParticleSystem[] magnesParticles;
        public SpriteRenderer magnesSprite_up, magnesSprite_down;


        [Header("Shield")]
        [Space(10)]
        public float shieldColorChangeSpeed = 5;
        public float shieldDuration = 1;
        private bool shieldActive;
        private float shieldTimer;
        public SpriteRenderer shieldEffect;
        public ShieldDestroyedController shieldDestroy;
        /// <summary>
        /// Copy of startColorShieldEffect taken in Start; used whenever the shield effect is reset.
        /// </summary>
        private Color startColor;
        public Color startColorShieldEffect;
        public Color endColorShieldEffect;
        public SpriteRenderer shieldSprite_up, shieldSprite_down;
        /// <summary>
        /// Blend factor from 0 to 1 between the start and end shield colours.
        /// </summary>
        private float valR;



        [Header("Slowmotion")]
        [Space(10)]
        public float targetSlowmotionTimeSale = 0.5f;
        public float slowmotionDuration = 4f;
        private bool slowmotionActive;
        private float slowmotionTimer;
        /// <summary>
        /// initTimeScale and oldGameSpeed hold the values saved at the slow-motion pickup and
        /// restored when it ends.
        /// </summary>
        private float initTimeScale;
        private float oldGameSpeed;
        public SpriteRenderer slowmotionSprite_up, slowmotionSprite_down;




        [Header("ExtraJump")]
        [Space(10)]
        public SpriteRenderer extraJumpSprite_up, extraJumpSprite_down;
        public float extraJumpDuration = 3;
        public float extraJumpMultiplier = 1.4f;
        private bool extraJumpActive;
        private float extraJumpTimer;


        [Header("SmallJump")]
        [Space(10)]
        public SpriteRenderer smallJumpSprite_up, smallJumpSprite_down;
        public float smallJumpDuration = 3;
        public float smallJumpMultiplier = 0.4f;
        /// <summary>
        /// This collider's offset is moved down by 0.1 while the small-jump bonus runs and set back
        /// to zero when it ends.
        /// </summary>
        public CircleCollider2D collierSmallJump;
        private bool smallJumpActive;
        private float smallJumpTimer;

        [Header("SpeedUp")]
        [Space(10)]
        public SpriteRenderer speedupSprite_up, speedupSprite_down;
        public float speedupDuration = 3f;
        public float speedUpMultiplier = 1.25f;
        private float speedupTimer ;
        private bool speedupActive;
        public float speedUpShieldDuration = 2;
        public GameObject speedUpEffect;
        public float smokeXOffset = 2;
        /// <summary>
        /// Scratch colour used to change only the alpha of the player sprite.
        /// </summary>
        private Color tempCol;
        /// <summary>
        /// Seconds spent airborne, reset on landing; over 0.3 a landing plays smoke and a sound,
        /// and from 0.15 on a downward fall shows the falling animation.
        /// </summary>
        private float notGroundedCounter;

        /// <summary>
        /// Shared by the slow-motion and speed-up fades: -1 means the fade has not started;
        /// otherwise it holds the Time.time at which it began.
        /// </summary>
        private float startTime;

        public DeadPartsController deadController;

        public Animator speedUp;
        public GameObject speedUpParticles;


        /// <summary>
        /// Revive point: while grounded, not dead and not reviving, the position is sampled every
        /// 0.5 seconds of ground time.
        /// </summary>
        private Vector2 lastGroundedPos;
        private float lastGroundedTimer;
        /// <summary>
        /// True from revivePlayer until deadController reports the revive done; FixedUpdate zeroes
        /// all velocity meanwhile.
        /// </summary>
        private bool isReviving;
        private Vector2 lastTapPos;
        /// <summary>
        /// While true, Update fades the sprite in and keeps the shield flag in GameSettings set.
        /// </summary>
        private bool isAfterDeadProtection;
        public float afterDeadProtectionTime=2;

        /// <summary>
        /// Set by addForceJump and cleared by a hard landing; while set, the next first jump keeps
        /// the current vertical speed and uses 0.8 of jumpForce.
        /// </summary>
        private bool specialJump;

        [Header("Sounds")]
        public AudioSource movingSound;
        public AudioSource hitGroundSound;
        public AudioSource jumpSound;
        public AudioSource saltoSound;
        public AudioSource[] blabbering;
        public AudioSource magnesEffectLoop;
        public AudioSource shieldEffectLoop;

        public AudioSource shieldCollected;
        public AudioSource shieldDestroyed;
        public AudioSource speedupCollected;
        public AudioSource magnesCollected;
        public AudioSource slowmotionCollected;
        public AudioSource extraJumpCollected;
        public AudioSource smallJumpCollected;
        public AudioSource speedUpEffectLoop;

        /// <summary>
        /// Set when the special idle trigger fires; Update then waits for the animator to reach
        /// "BlinkAnim" before playing a random voice clip.
        /// </summary>
        private bool waitForSpecialStart;

        /// <summary>
        /// Feet height that a drop-through is measured from.
        /// </summary>
        private float yJumpStart;


        /// <summary>
        /// Frame counter for the fps figure, which is refreshed once every 1/updateRate seconds.
        /// </summary>
        private int frameCount = 0;
        private float dt = 0f;
        private float fps = 0.0f;
        private float updateRate = 1f;

        /// <summary>
        /// Plays the pickup sound for the shield; the four methods below do the same for their own
        /// bonuses.
        /// </summary>
        public void playShieldCollected() {
            shieldCollected.Play();
        }

        public void playSpeedUpCollected()
        {
            speedupCollected.Play();
        }

        public void playMagnesCollected()
        {
            magnesCollected.Play();
        }

        public void playExtraJumpCollected()
        {
            extraJumpCollected.Play();
        }

        public void playSmallJumpCollected()
        {
            smallJumpCollected.Play();
        }

        /// <summary>
        /// Zeroes the alpha of every bonus overlay pair, all six of them, not only the pair of the
        /// bonus being ended; each disable method calls it.
        /// </summary>
        private void resetColors()
        {
            slowmotionSprite_up.color = new Color(1, 1, 1, 0);
            slowmotionSprite_down.color = new Color(1, 1, 1, 0);


            speedupSprite_up.color = new Color(1, 1, 1, 0);
            speedupSprite_down.color = new Color(1, 1, 1, 0);


            extraJumpSprite_down.color = new Color(1, 1, 1, 0);
            extraJumpSprite_up.color = new Color(1, 1, 1, 0);


            smallJumpSprite_down.color = new Color(1, 1, 1, 0);
            smallJumpSprite_up.color = new Color(1, 1, 1, 0);

            shieldSprite_down.color = new Color(1, 1, 1, 0);
            shieldSprite_up.color = new Color(1, 1, 1, 0);

            magnesSprite_down.color = new Color(1, 1, 1, 0);
            magnesSprite_up.color = new Color(1, 1, 1, 0);
        }

        /// <summary>
        /// Caches components and resets global state; Time.timeScale is static and outlives a
        /// scene, so it is set back to 1 here.
        /// </summary>
        private void Start()
        {
            rigid = GetComponent<Rigidbody2D>();
            colliders = GetComponents<CircleCollider2D>();
            spriteRen = GetComponent<SpriteRenderer>();
            anim = GetComponent<Animator>();
            tapStatus = -1;
            Time.timeScale = 1;

            // Seeds lastPos so the first distance step in FixedUpdate measures zero.
            lastPos = transform.position.x;
            startColor = startColorShieldEffect;
            resetColors();
            movingSound.Play();
           
        }

        public void PauseGame()
        {
            GameSettings.Instance.pauseGame();
        }

        /// <summary>
        /// disableShield(1) keeps the GameSettings shield flag set for one more second through
        /// Invoke, so the player stays protected just after the shield breaks, while the visual and
        /// loop sound stop at once.
        /// </summary>
        public void destroyShield()
        {
            shieldEffect.color = endColorShieldEffect;
            shieldEffect.enabled = false;
            shieldDestroy.destroyShield();
            shieldDestroyed.Play();
            valR = startColorShieldEffect.r ;
            tempCol = spriteRen.color;
            tempCol.a = 0.3f;
            spriteRen.color = tempCol;
            disableShield(1);
            
        }

        /// <summary>
        /// Starts or restarts the extra-jump bonus; resetting the timer lets a second pickup extend
        /// it to a full duration.
        /// </summary>
        public void activateExtraJumpEffect() {

            extraJumpActive = true;
            extraJumpTimer = 0;

            extraJumpSprite_up.enabled = true;
            extraJumpSprite_up.transform.localScale = new Vector3(1, 1, 1);

            extraJumpSprite_down.enabled = true;
            extraJumpSprite_down.transform.localScale = new Vector3(1, 1, 1);

            extraJumpSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);
            extraJumpSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);
            float w = extraJumpSprite_up.sprite.bounds.size.x;
            float h = extraJumpSprite_up.sprite.bounds.size.y;

            GameSettings.Instance.isExtraJumpBonusActive = true;
            // Fits each overlay to half the screen: with orthographicSize 5 on a 1920×1080 screen
            // the world view is 10 by about 17.78, so a 2×2 sprite gets scale x about 8.89 and y
            // 2.5; the lower one has negative y so it is mirrored.
            float worldScreenHeight = Camera.main.orthographicSize * 2;
            float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
            extraJumpSprite_up.transform.localScale = (new Vector2(worldScreenWidth / w, (worldScreenHeight / h) * 0.5f));
            extraJumpSprite_down.transform.localScale = (new Vector2(worldScreenWidth / w, (-worldScreenHeight / h) * 0.5f));
            // Local positions, relative to the sprite's parent: the overlays sit at plus and minus
            // orthographicSize, at z 10.
            extraJumpSprite_up.transform.localPosition = new Vector3(0, Camera.main.orthographicSize , 10f);
            extraJumpSprite_down.transform.localPosition = new Vector3(0, -Camera.main.orthographicSize, 10f);
        }

        /// <summary>
        /// Starts the small-jump bonus with the same half-screen overlays as extra jump, but placed
        /// at plus and minus half the orthographic size, and switches to the rolling animation.
        /// </summary>
        public void activateSmallJumpEffect()
        {

            smallJumpActive = true;
            smallJumpTimer = 0;

            smallJumpSprite_up.enabled = true;
            smallJumpSprite_up.transform.localScale = new Vector3(1, 1, 1);

            smallJumpSprite_down.enabled = true;
            smallJumpSprite_down.transform.localScale = new Vector3(1, 1, 1);

            GameSettings.Instance.isSmallJUmpBonusActive = true;

            float w = smallJumpSprite_up.sprite.bounds.size.x;
            float h = smallJumpSprite_up.sprite.bounds.size.y;

            smallJumpSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);
            smallJumpSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);

            float worldScreenHeight = Camera.main.orthographicSize * 2;
            float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
            smallJumpSprite_up.transform.localScale = (new Vector2(worldScreenWidth / w, (worldScreenHeight / h) * 0.5f));
            smallJumpSprite_down.transform.localScale = new Vector2(worldScreenWidth / w, (-worldScreenHeight / h) * 0.5f);
            smallJumpSprite_up.transform.localPosition = new Vector3(0, Camera.main.orthographicSize*0.5f, 10f);
            smallJumpSprite_down.transform.localPosition = new Vector3(0, -Camera.main.orthographicSize*0.5f, 10f);
            anim.SetTrigger("isRolling");
            collierSmallJump.offset = new Vector2(0, -0.1f);
        }

        /// <summary>
        /// Starts the speed-up bonus; the GameSettings flag is set by the caller in FixedUpdate,
        /// not here. Clearing both jump flags lets the player jump again in the air right away.
        /// </summary>
        public void activateSpeedupEffect()
        {
            speedupActive = true;
            speedupTimer = 0;
            speedUpEffectLoop.Play();
            speedUpParticles.SetActive(true);
            speedUp.SetTrigger("playSpeedUp");
            speedupSprite_up.enabled = true;
            speedupSprite_up.transform.localScale = new Vector3(1, 1, 1);

            speedupSprite_down.enabled = true;
            speedupSprite_down.transform.localScale = new Vector3(1, 1, 1);

            float w = speedupSprite_up.sprite.bounds.size.x;
            float h = speedupSprite_up.sprite.bounds.size.y;

           
            float worldScreenHeight = Camera.main.orthographicSize * 2;
            float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
            // Both speed-up overlays cover the full screen height and neither is mirrored, unlike
            // the other bonuses.
            speedupSprite_up.transform.localScale = (new Vector2(worldScreenWidth / w, (worldScreenHeight / h)));
            speedupSprite_down.transform.localScale = (new Vector2(worldScreenWidth / w, (worldScreenHeight / h)));
            doubleJump = false;
            singleJump = false;
        }

        public void cancelKinematic()
        {
            rigid.isKinematic = false;
        }

        /// <summary>
        /// Drops all upward motion and makes both jumps available again.
        /// </summary>
        public void cancelJump()
        {
            singleJump = false;
            doubleJump = false;
            rigid.velocity = new Vector2(rigid.velocity.x, 0);
        }

        /// <summary>
        /// Starts or restarts the shield bonus; the timer is reset so a second pickup gives a full
        /// shieldDuration. The GameSettings shield flag is not set here.
        /// </summary>
        public void activateShieldEffect() {
            shieldEffect.enabled = true;
            shieldEffect.color = startColor;
            shieldEffectLoop.Play();
            shieldActive = true;
            shieldTimer = 0;
            shieldSprite_up.enabled = true;
            shieldSprite_up.transform.localScale = new Vector3(1, 1, 1);

            shieldSprite_down.enabled = true;
            shieldSprite_down.transform.localScale = new Vector3(1, 1, 1);

            shieldSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);
            shieldSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);
            float w = shieldSprite_up.sprite.bounds.size.x;
            float h = shieldSprite_up.sprite.bounds.size.y;

            float worldScreenHeight = Camera.main.orthographicSize * 2;
            float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
            shieldSprite_up.transform.localScale = (new Vector2(worldScreenWidth / w, (worldScreenHeight / h) * 0.5f));
            shieldSprite_down.transform.localScale = new Vector2(worldScreenWidth / w, (-worldScreenHeight / h) * 0.5f);

            shieldSprite_up.transform.localPosition = new Vector3(0, Camera.main.orthographicSize * 0.5f, 10f);
            shieldSprite_down.transform.localPosition = new Vector3(0, -Camera.main.orthographicSize * 0.5f, 10f);
        }

        /// <summary>
        /// Upward push of 1.4 times jumpForce; the specialJump flag changes how the next tap jump
        /// behaves.
        /// </summary>
        public void addForceJump()
        {
            rigid.AddForce(new Vector2(0, GameSettings.Instance.gameParams.jumpForce * 1.4f));
            specialJump = true;
        }

        /// <summary>
        /// Ends the extra-jump bonus; overlays fade out through ScaleImageAlpha from alpha 1 to 0.
        /// </summary>
        public void disableExtraJump()
        {
            extraJumpActive = false;
            extraJumpTimer = 0;
            
            GameSettings.Instance.isExtraJumpBonusActive = false;
            resetColors();
            extraJumpSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(1,0);
            extraJumpSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
        }
        
        /// <summary>
        /// Ends the small-jump bonus; smallJumpActive stays true for one more second through
        /// Invoke, so jumps in that second still use smallJumpMultiplier.
        /// </summary>
        public void disableSmallJump()
        {
            smallJumpTimer = 0;
            anim.SetTrigger("isRolling");
            anim.ResetTrigger("doubleJump");
            collierSmallJump.offset = new Vector2(0, 0);
            Invoke("disableSmallJumpBool", 1);
            GameSettings.Instance.isSmallJUmpBonusActive = false;
            resetColors();
            smallJumpSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
            smallJumpSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
        }

        /// <summary>
        /// Called only through Invoke by name from disableSmallJump.
        /// </summary>
        private void disableSmallJumpBool()
        {
            smallJumpActive = false;
        }

        /// <summary>
        /// Ends the magnet bonus: clears the GameSettings flag, stops the particles and loop sound
        /// and fades the overlays out.
        /// </summary>
        public void disableMagnes()
        {
            magnesActive = false;
            GameSettings.Instance.isMagnesBonusActive = false;
            magnesEffect.enabled = false;
            foreach (ParticleSystem ps in magnesParticles) {
                ps.Stop();
            }
            magnesEffectLoop.Stop();
            resetColors();
            magnesSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
            magnesSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
            
        }

        /// <summary>
        /// Called through Invoke by name, so the protection flag can outlast the visual shield.
        /// </summary>
        private void disableShieldProtection()
        {
            GameSettings.Instance.isShieldBonusActive = false;
        }


        /// <summary>
        /// Ends the shield; the visuals stop at once and the protection flag clears after
        /// disableDelay seconds. Timer expiry passes 0, a broken shield passes 1.
        /// </summary>
        public void disableShield(float disableDelay)
        {
            shieldActive = false;
            shieldTimer = 0;
            Invoke("disableShieldProtection", disableDelay);
            shieldEffect.color = startColor;
            ScaleImageAlpha SIA = shieldEffect.GetComponent<ScaleImageAlpha>();
            SIA.scaleAlpha(1, 0, true);
            shieldEffectLoop.Stop();

            // Restores full sprite opacity.
            tempCol = spriteRen.color;
            tempCol.a = 1;
            spriteRen.color = tempCol;
            resetColors();
            shieldSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
            shieldSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(1, 0);
            
        }

        /// <summary>
        /// Called through Invoke by name 2.5 seconds after the end of the level is reached.
        /// </summary>
        void showEndLevelMenu() {
            GameSettings.Instance.showEndLevelMenu();
        }


        /// <summary>
        /// Ends the speed-up bonus: turns off jet, particles and the speed-up effect, hides both
        /// overlays and stops the loop sound.
        /// </summary>
        public void disableSpeedUp()
        {
            speedupActive = false;
            speedupTimer = 0;
            jetParticle.SetActive(false);
            speedUpParticles.SetActive(false);
            speedUpEffect.SetActive(false);
            tempCol = spriteRen.color;
            tempCol.a = 1;
            spriteRen.color = tempCol;
            speedupSprite_up.enabled = false;
            speedupSprite_down.enabled = false;
            speedupSprite_up.color = new Color(1,1,1,0);
            speedupSprite_down.color = new Color(1, 1, 1, 0);
            GameSettings.Instance.isSpeedupBonusActive = false;
            speedUpEffectLoop.Stop();
            resetColors();
        }

        /// <summary>
        /// Copies the bonus durations from the level parameters; timers are compared with these
        /// fields on each step, so a change also applies to a bonus already running.
        /// </summary>
        public void setGameSettings(GameParams param) {
            magnesDuration = param.magnesDuration;
            shieldDuration = param.shieldDuration;
            slowmotionDuration = param.slowmotionDuration;
            extraJumpDuration = param.extraJumpDuration;
            smallJumpDuration = param.smallJUmpDuration;
            speedupDuration = param.speedUpDuration;
        }

        /// <summary>
        /// Runs in a fixed order: level-side flags, end of level, bonus start from pickup flags,
        /// bonus timers, ground time, sound, distance, velocity, ground probe, then jetpack thrust.
        /// </summary>
        private void FixedUpdate()
        {
            // WasUp and WasDown are only recorded while grounded; a position exactly on the border
            // sets neither.
            if (transform.position.y > GameSettings.Instance.gameParams.upDownBorder.position.y && grounded)
            {
                GameSettings.Instance.WasUp = true;
            }

            if (transform.position.y < GameSettings.Instance.gameParams.upDownBorder.position.y && grounded)
            {
                GameSettings.Instance.WasDown = true;
            }

            if (isAutoMovingStart || isAutoMoving)
            {
                // Once x passes the target, auto-move ends and scrolling and camera follow resume
                // from the current position.
                if (transform.position.x > autoMovingTarget) {
                    isAutoMoving = false;
                    isAutoMovingStart = false;
                    GameController.Instance.getCreator().moveBackgroundScroll();
                    cameraTarget.moveCamera = true;
                    cameraTarget.setGetToTarget(transform.position);
                }

            }
            else
            {
                // Passing the end position starts auto-move with target 100000, so the branch
                // above keeps the player running; since isAutoMoving stays true, this branch and
                // its end sound and menu run only once.
                if (transform.position.x > GameSettings.Instance.gameParams.endLevelPos.position.x)
                {

                    isAutoMoving = true;
                    GameController.Instance.getCreator().stopBackgroundScroll(false);
                    cameraTarget.moveCamera = true;
                    cameraTarget.slowBrakeCamera();
                    autoMovingTarget = 100000;
                    GameSettings.Instance.playEndLevelSound();
                    GameSettings.Instance.isEnd = true;
                    Invoke("showEndLevelMenu", 2.5f);
                }

            }
            //pickups
            if (GameSettings.Instance.collectedSpeedup)
            {
                // This code reads the collected flags but never clears them, so activation repeats
                // on every step that a flag stays true. startTime -1 lets the speed-up fade start
                // fresh.
                startTime = -1;
                GameSettings.Instance.isSpeedupBonusActive = true;
                activateSpeedupEffect();
            }
            if (GameSettings.Instance.collectedExtraJump)
            {
                activateExtraJumpEffect();
            }
            if (GameSettings.Instance.collectedSmallJump)
            {
                activateSmallJumpEffect();
            }
            if (GameSettings.Instance.collectedSlowmotion)
            {
                // Saves the current time scale and game speed so the end of slow motion can
                // restore them.
                slowmotionActive = true;
                GameSettings.Instance.isSlowmotionBonusActive = true;
                slowmotionTimer = 0;
                initTimeScale = Time.timeScale;
                Time.timeScale = targetSlowmotionTimeSale;
                oldGameSpeed = GameSettings.Instance.gameParams.gameSpeed;
                GameSettings.Instance.gameParams.gameSpeed = GameSettings.Instance.gameParams.slowdownGameSpeed;

                slowmotionSprite_up.enabled = true;
                slowmotionSprite_up.transform.localScale = new Vector3(1, 1, 1);

                slowmotionSprite_down.enabled = true;
                slowmotionSprite_down.transform.localScale = new Vector3(1, 1, 1);

                float w = slowmotionSprite_up.sprite.bounds.size.x;
                float h = slowmotionSprite_up.sprite.bounds.size.y;

                float worldScreenHeight = Camera.main.orthographicSize * 2;
                float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
                // Full-screen overlays, using the same world-size sums as the other bonuses.
                slowmotionSprite_up.transform.localScale =( new Vector2(worldScreenWidth/w, worldScreenHeight/h));
                slowmotionSprite_down.transform.localScale = (new Vector2(worldScreenWidth / w, worldScreenHeight / h));
                // Resets the fade start that slow motion shares with the speed-up fade.
                startTime = -1;
                slowmotionCollected.Play();
            }
            // Bonus timers add fixedDeltaTime once per physics step, and those steps come less
            // often in real time under slow motion: at timeScale 0.5 a 3-second bonus lasts about
            // 6 real seconds.
            if (extraJumpActive) {
                extraJumpTimer += Time.fixedDeltaTime;
                if (extraJumpTimer >= extraJumpDuration) {
                    disableExtraJump();
                }
            }
            if (smallJumpActive) {
                smallJumpTimer += Time.fixedDeltaTime;

                if (smallJumpTimer >= smallJumpDuration) {
                    disableSmallJump();
                }
            }

            if (slowmotionActive) {
                slowmotionTimer += Time.fixedDeltaTime;
                // True during the last second only, because the bonus ends once the timer reaches
                // the duration; with duration 4 the fade runs from 3 to 4 seconds.
                if (Mathf.Abs(slowmotionTimer - slowmotionDuration) <= 1)
                {
                    if (startTime == -1)
                    {
                        startTime = Time.time;
                    }
                    // Fraction of the one-second fade that has passed; SmoothStep chases from the
                    // current value on each step, easing the time scale back to initTimeScale and
                    // the overlay alpha to 0.
                    float journeyFraction = (Time.time - startTime) / 1.0f;
                    Time.timeScale = Mathf.SmoothStep(Time.timeScale, initTimeScale, journeyFraction);
                    slowmotionSprite_up.color = new Color(1, 1, 1, Mathf.SmoothStep(slowmotionSprite_up.color.a, 0, journeyFraction));
                    slowmotionSprite_down.color = new Color(1, 1, 1, Mathf.SmoothStep(slowmotionSprite_down.color.a, 0, journeyFraction));
                }
                else
                {
                    // Fade-in before the last second: SmoothStep clamps t to 1, so after one
                    // second of the bonus the overlays are fully opaque.
                    slowmotionSprite_up.color = new Color(1, 1, 1, Mathf.SmoothStep(slowmotionSprite_up.color.a, 1, slowmotionTimer));
                    slowmotionSprite_down.color = new Color(1, 1, 1, Mathf.SmoothStep(slowmotionSprite_down.color.a, 1, slowmotionTimer));
                }
                    // Ending restores the speed and time scale saved at the pickup; CollectableElement
                    // raises no second slow motion while one runs.
                    if (slowmotionTimer >= slowmotionDuration) {
                    // Restores the speed and time scale saved at the pickup and hides the
                    // overlays.
                    GameSettings.Instance.gameParams.gameSpeed = oldGameSpeed;
                    Time.timeScale = initTimeScale;
                    slowmotionTimer = 0;
                    slowmotionActive = false;
                    GameSettings.Instance.isSlowmotionBonusActive = false;
                    GameSettings.Instance.slowmotionMusic(false);
                    slowmotionSprite_up.enabled = false;
                    slowmotionSprite_down.enabled = false;
                    slowmotionSprite_up.color = new Color(1, 1, 1, 0);
                    slowmotionSprite_down.color = new Color(1, 1, 1, 0);
                }
            }

            // Starts or restarts the magnet bonus, with the same half-screen overlay layout as the
            // shield.
            if (GameSettings.Instance.collectedMagnes) {
                magnesActive = true;
                GameSettings.Instance.isMagnesBonusActive = true;
                magnesEffect.enabled = true;
                foreach (ParticleSystem ps in magnesParticles) {
                    ps.Play();
                }
                magnesTimer = 0;
                magnesEffectLoop.Play();

                magnesSprite_up.enabled = true;
                magnesSprite_up.transform.localScale = new Vector3(1, 1, 1);

                magnesSprite_down.enabled = true;
                magnesSprite_down.transform.localScale = new Vector3(1, 1, 1);

                magnesSprite_up.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);
                magnesSprite_down.GetComponent<ScaleImageAlpha>().scaleAlpha(0, 1);

                float w = magnesSprite_up.sprite.bounds.size.x;
                float h = magnesSprite_up.sprite.bounds.size.y;

                float worldScreenHeight = Camera.main.orthographicSize * 2;
                float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
                magnesSprite_up.transform.localScale = (new Vector2(worldScreenWidth / w, (worldScreenHeight / h) * 0.5f));
                magnesSprite_down.transform.localScale = new Vector2(worldScreenWidth / w, (-worldScreenHeight / h) * 0.5f);

                magnesSprite_up.transform.localPosition = new Vector3(0, Camera.main.orthographicSize * 0.5f, 10f);
                magnesSprite_down.transform.localPosition = new Vector3(0, -Camera.main.orthographicSize * 0.5f, 10f);
            }

            if (speedupActive) {
                speedupTimer += Time.fixedDeltaTime;

                // Fade window of 0.5 seconds around the duration; since the bonus ends only when
                // the timer is above the duration, only the last 0.5 seconds are used. With
                // duration 3 the fade starts at 2.5.
                if (Mathf.Abs(speedupTimer - speedupDuration) <= 0.5f)
                {
                    // startTime is shared with the slow-motion fade; the "stopSpeedUp" trigger
                    // fires only when startTime is still -1.
                    if (startTime == -1)
                    {
                        startTime = Time.time;
                        speedUp.SetTrigger("stopSpeedUp");
                    }
                    
                    // Divided by 4, so over the 0.5-second window the fraction only reaches about
                    // 0.125, and the alpha falls partly before disableSpeedUp hides the overlays.
                    float journeyFraction =  (Time.time - startTime)/4.0f;
                    speedupSprite_up.color = new Color(1, 1, 1,Mathf.SmoothStep(speedupSprite_up.color.a, 0, journeyFraction));
                    speedupSprite_down.color = new Color(1, 1, 1, Mathf.SmoothStep(speedupSprite_down.color.a, 0, journeyFraction));
                }
                else
                {
                    speedupSprite_up.color = new Color(1, 1, 1, Mathf.SmoothStep(speedupSprite_up.color.a, 1, speedupTimer));
                    speedupSprite_down.color = new Color(1, 1, 1, Mathf.SmoothStep(speedupSprite_down.color.a, 1, speedupTimer));
                }

                if (speedupTimer > speedupDuration)
                {
                    disableSpeedUp();
                }
            }

            if (magnesActive) {

                magnesTimer += Time.fixedDeltaTime;
                // Spins the magnet effect at 300 degrees per second about the z axis.
                magnesEffect.transform.Rotate(new Vector3(0, 0, 1), Time.fixedDeltaTime * 300);
                if (magnesTimer >= magnesDuration) {

                    disableMagnes();
                }

            }

            // While the shield runs, only its timer moves; once it is inactive but its effect is
            // still enabled, the effect colour pulses between the two shield colours.
            if (shieldActive) {
                shieldTimer += Time.fixedDeltaTime;
                if (shieldTimer >= shieldDuration) {
                    disableShield(0);
                }
            }
            else if (shieldEffect.enabled) {
                // PingPong goes 0 to 1 and back: at speed 5 and Time.time 0.1 it gives 0.5, the
                // midpoint colour of a plain per-channel blend.
                valR = Mathf.PingPong(Time.time * shieldColorChangeSpeed, 1);
                shieldEffect.color = new Color(startColorShieldEffect.r *(1-valR)+endColorShieldEffect.r*valR , startColorShieldEffect.g * (1 - valR) + endColorShieldEffect.g * valR, startColorShieldEffect.b * (1 - valR) + endColorShieldEffect.b * valR);
            }

            // Airborne time grows each step; ground time feeds the revive point, sampled every 0.5
            // seconds.
            if (!grounded)
            {
                notGroundedCounter += Time.fixedDeltaTime;
            }
            else
            {
                lastGroundedTimer += Time.fixedDeltaTime;
                if ( lastGroundedTimer >= 0.5f && !isReviving && !GameSettings.Instance.isDead)
                {
                    lastGroundedTimer = 0;
                    lastGroundedPos = transform.position;
                }
                
            }
            // Moving sound plays while grounded and faster than 0.5, and pauses when airborne or
            // slower; at exactly 0.5 on the ground it is left as it is.
            if (grounded && GameSettings.Instance.CharacterSpeed> 0.5f)
            {
                movingSound.UnPause();
                if (!movingSound.isPlaying) {
                    movingSound.Play();
                }
            }
            else if ( !grounded || GameSettings.Instance.CharacterSpeed < 0.5f)
            {
                movingSound.Pause();
            }
            // Per-step x change; steps over 0.5 units, such as the teleport of a revive, are
            // ignored. At 0.3 per step, after 4 steps the offset is 1.2, so the distance rises by
            // 1 and 0.2 is carried over.
            float newOffset = (transform.position.x - lastPos);
            if (Mathf.Abs(newOffset) > 0.5f)
            {
                newOffset = 0;
            }
            lastPos = transform.position.x;
            distanceMoveOffset += newOffset;
            if (distanceMoveOffset >= 1)
            {

                currentDistance++;
                distanceMoveOffset--;
                
            }
            // Horizontal speed is forced on every step: game speed, times speedUpMultiplier during
            // speed-up, times 0 while reviving; vertical speed is kept except while reviving, when
            // it is zeroed.
            rigid.velocity  = new Vector2(GameSettings.Instance.getGameSpeed() * (speedupActive ? speedUpMultiplier : 1) * (isReviving? 0 :1), rigid.velocity.y*(isReviving ? 0 : 1));

            // Only the first non-trigger collider under groundCheck counts as floor; a
            // "DestroyingPlatform" tag on it suppresses the smoke and run particles.
            Collider2D[] groundCheckCollider = Physics2D.OverlapCircleAll(groundCheck.position, groundRadius, whatIsGround);
            bool hasSpeed = Mathf.Abs(rigid.velocity.y) > 0.2f;
            bool hasGround = false;
            bool canDestroy = true;
            Collider2D floor=null;
            if (groundCheckCollider != null && groundCheckCollider.Length > 0)
            {
                foreach (Collider2D col in groundCheckCollider)
                {
                    if (!col.isTrigger)
                    {
                        if (col.tag == "DestroyingPlatform") {
                            canDestroy = false;
                        }
                        hasGround = true;
                        floor = col;
                        break;
                    }
                }
            }
            

            // Landing needs ground, a vertical speed of at most 0.2 and no jump fired since the
            // last step.
            if (hasGround && !hasSpeed && !justJumped)
            {                
                // Smoke and the landing sound only follow more than 0.3 seconds in the air; smoke
                // sits smokeXOffset ahead, 0.1 above the closest floor point, and the sound gets a
                // random volume and pitch.
                if (!grounded && notGroundedCounter > 0.3f)
                {
                    specialJump = false;
                    if (canDestroy) {
                        smokeAnim.SetTrigger("showSmoke");
                    }
                    
                    Vector2 point = groundCheck.position;
                    smokeAnim.transform.parent.position = new Vector2(point.x + smokeXOffset, floor.bounds.ClosestPoint(point).y + 0.1f);

                    hitGroundSound.volume = Random.Range(0.9f, 1f);
                    hitGroundSound.pitch = Random.Range(0.85f, 1.15f);
                    hitGroundSound.Play();
                }
                grounded = true;
                notGroundedCounter = 0;
                if (floor.gameObject.layer != LayerMask.NameToLayer("FloorPlatform"))
                {
                    isOnFloor = false;
                }
                else {
                    isOnFloor = true;
                }
                // Run particles need a speed over 0.05, no speed-up bonus and a floor that is not
                // a destroying platform.
                if (GameSettings.Instance.CharacterSpeed > 0.05f && !GameSettings.Instance.isSpeedupBonusActive && canDestroy) {
                    runParticle.Play();
                }
                else {
                    runParticle.Stop();
                }
            }
            else
            {
                grounded = false;
                runParticle.Stop();
            }
            justJumped = false;
            anim.SetBool("isGrounded", grounded);
            // Landing gives both jumps back and ends jetpack thrust.
            if (grounded) {
                doubleJump = false;
                singleJump = false;
                controlByForce = false;
            }
            

            if (controlByForce)
            {
                
                // Inside FixedUpdate Time.deltaTime equals the fixed step. During speed-up the
                // thrust time limit becomes 100 seconds instead of controlByForceTimerGlobal.
                controlByForceTimer += Time.deltaTime;
                if (controlByForceTimer > (GameSettings.Instance.isSpeedupBonusActive ? 100 : controlByForceTimerGlobal))
                {
                    controlByForce = false;
                    controlByForceTimer = 0;
                }
                // Held mouse button or an active tap status sets the vertical speed to engineForce
                // and makes the body dynamic if it was kinematic.
                if (Input.GetMouseButton(0) || (tapStatus !=-1 && !isAutoMoving))
                {
                    jetParticle.SetActive(true);
                    rigid.velocity = new Vector2(rigid.velocity.x, engineForce);
                    if (rigid.isKinematic)
                    {
                        rigid.isKinematic = false;
                    }
                    
                }
                else
                {
                    jetParticle.SetActive(false);
                }
            }

        }

        /// <summary>
        /// Starts a drop-through: all circle colliders and the floor collider become triggers, and
        /// the sprite is drawn in front with sorting order 100.
        /// </summary>
        private void fall()
        {
            foreach (CircleCollider2D col in colliders) {
                col.isTrigger = true;
            }
            floorCollider.isTrigger = true;
            isFalling = true;
            // A drop from the ground is measured from the platform it leaves.
            if (grounded)
            {
                yJumpStart = floorCollider.transform.position.y;
            }
            spriteRen.sortingOrder = 100;
            setCheckFalling();
        }

        private void setCheckFalling()
        {
            checkForFalling = true;
        }

        /// <summary>
        /// Input hooks; the flags are read and cleared by the next Update.
        /// </summary>
        public void downSwipeDetected()
        {
            downSwipe = true;
        }

        public void tapped(Vector2 pos)
        {
            tappedScreen = true;
            lastTapPos = pos;
        }

        /// <summary>
        /// Records the death in GameSettings, clears shield and magnet, freezes the body as
        /// kinematic, swaps the sprite for the death animation and stops scrolling.
        /// </summary>
        public void playerDied(Vector2 force)
        {
            GameSettings.Instance.PlayerDiedOnce = true;
            GameSettings.Instance.writeDiedOnce();
            GameSettings.Instance.gotDeathGlobal();

            shieldActive = false;
            shieldTimer = 0;
            GameSettings.Instance.isShieldBonusActive = false;
            shieldEffect.color = startColor;
            shieldEffect.enabled = false;

            magnesActive = false;
            GameSettings.Instance.isMagnesBonusActive = false;
            magnesEffect.enabled = false;
            foreach (ParticleSystem ps in magnesParticles)
            {
                ps.Stop();
            }

            GetComponent<Rigidbody2D>().isKinematic = true;
            animDead.SetActive(true);
            GetComponent<SpriteRenderer>().enabled = false;

            GameController.Instance.getCreator().stopBackgroundScroll(false);
            deadController.playerDied();
            // Each body part gets the force times deadFlyForceMultiplier: a force of (1, 2) with
            // 300 gives (300, 600).
            foreach (Rigidbody2D bodyPart in deadBodyRigids){
                bodyPart.AddForce(force * deadFlyForceMultiplier);
            }
            floorMat.friction = 1;
            // Called through Invoke by name; hides the death animation after 0.8 seconds.
            Invoke("resetAnim", 0.8f);
            
            
        }

        /// <summary>
        /// Clears shield and magnet in GameSettings and in the visuals without any death handling.
        /// </summary>
        public void resetShieldMagnes() {
            shieldActive = false;
            shieldTimer = 0;
            GameSettings.Instance.isShieldBonusActive = false;
            shieldEffect.color = startColor;
            shieldEffect.enabled = false;

            magnesActive = false;
            GameSettings.Instance.isMagnesBonusActive = false;
            magnesEffect.enabled = false;
            foreach (ParticleSystem ps in magnesParticles) {
                ps.Stop();
            }
        }

        /// <summary>
        /// Unlike playerDied the body stays dynamic for one more second so it keeps falling, then
        /// StopDeadFalling freezes it.
        /// </summary>
        public void playerDiedByFall()
        {
            shieldActive = false;
            shieldTimer = 0;
            GameSettings.Instance.isShieldBonusActive = false;
            shieldEffect.color = startColor;
            shieldEffect.enabled = false;

            magnesActive = false;
            GameSettings.Instance.isMagnesBonusActive = false;
            magnesEffect.enabled = false;
            foreach (ParticleSystem ps in magnesParticles)
            {
                ps.Stop();
            }

            GameController.Instance.getCreator().stopBackgroundScroll(false);
            Invoke("StopDeadFalling", 1);
        }

        public void StopDeadFalling()
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
        }

        /// <summary>
        /// Moves the player back to the last sampled ground point; that jump is larger than 0.5
        /// units, so the distance count ignores it. isReviving zeroes velocity until Update sees
        /// the revive finish.
        /// </summary>
        public void revivePlayer()
        {
            transform.position = lastGroundedPos;
            deadController.revivePlayer();
            floorMat.friction = 1;
            isAfterDeadProtection = true;
            GameSettings.Instance.isShieldBonusActive = true;
            GameSettings.Instance.isAfterDeadProtectionActive = true;
            isReviving = true;
        }

        public void resetAnim()
        {
            animDead.SetActive(false);
        }

        /// <summary>
        /// Each call flips jetpack mode, which changes how taps act in Update.
        /// </summary>
        public void setJetpack()
        {
            isJetpack = !isJetpack;
        }

        /// <summary>
        /// Runs revive completion, protection fade, speed drift, fps count, animation parameters,
        /// tap and jump handling, drop-through and special idle, in that order.
        /// </summary>
        private void Update() {

            // Revive ends once deadController reports it done: physics resumes and the sprite
            // returns at alpha 0.2.
            if (isReviving && !deadController.isReviving())
            {
                GetComponent<Rigidbody2D>().isKinematic = false;
                spriteRen.enabled = true;
                isReviving = false;
                isAfterDeadProtection = true;
                GameSettings.Instance.isShieldBonusActive = true;
                GameSettings.Instance.isAfterDeadProtectionActive = true;
                spriteRen.color = new Color(1, 1, 1, 0.2f);
            }

            // Protection reuses shieldTimer; alpha rises by deltaTime/afterDeadProtectionTime, so
            // with 2 seconds it goes from 0.2 to 1 in 1.6 seconds and protection ends at 2.
            if (isAfterDeadProtection)
            {
                shieldTimer += Time.deltaTime;
                spriteRen.color = new Color(1, 1, 1, Mathf.Clamp01(spriteRen.color.a + (Time.deltaTime/afterDeadProtectionTime)));
                if (shieldTimer > afterDeadProtectionTime)
                {
                    isAfterDeadProtection = false;
                    GameSettings.Instance.isShieldBonusActive = false;
                    GameSettings.Instance.isAfterDeadProtectionActive = false;
                    shieldTimer = 0;
                    spriteRen.color = new Color(1, 1, 1, 1f);
                }
            }

            // Moves gameSpeedBooster toward 1 by one unit per second from either side.
            if (GameSettings.Instance.gameParams.gameSpeedBooster > 1) {
                GameSettings.Instance.gameParams.gameSpeedBooster -= Time.deltaTime;
            }
            else if (GameSettings.Instance.gameParams.gameSpeedBooster < 1) {
                GameSettings.Instance.gameParams.gameSpeedBooster += Time.deltaTime;
            }
            else {
                GameSettings.Instance.gameParams.gameSpeedBooster = 1;
            }

            frameCount++;
            dt += Time.deltaTime;
            // Frames divided by elapsed time, refreshed once every 1/updateRate seconds, which is
            // one second at the default.
            if (dt > 1.0 / updateRate)
            {
                fps = frameCount / dt;
                frameCount = 0;
                dt = 0;
            }

            // Game speed grows linearly while its flag is on and the game is not paused, dead or
            // reviving: a multiplier of 0.1 adds 0.1 per second.
            if (!isReviving && !GameSettings.Instance.isDead && !GameSettings.Instance.isPused && GameSettings.Instance.gameParams.isSpeedUpActive)
            {
                GameSettings.Instance.gameParams.gameSpeed += Time.deltaTime* GameSettings.Instance.gameParams.gameSpeedMultiplier;
            }
            // Published each frame; FixedUpdate reads it for the moving sound and run particles.
            GameSettings.Instance.CharacterSpeed = (rigid.velocity.x);
            anim.SetFloat("Speed", (rigid.velocity.x));
            // Falling animation needs a downward speed over 0.2 after at least 0.15 seconds in the
            // air.
            if (rigid.velocity.y < -0.2f && notGroundedCounter >= 0.15f)
            {
                anim.SetBool("isFalling", true);
            }
            else
            {
                anim.SetBool("isFalling", false);
            }

            lastJump -= Time.deltaTime;
            bool isValidTap = false;
            bool jumpedThisFrame = false;
            if (!GameSettings.Instance.isPused)
            {
                if (Input.GetMouseButtonDown(0) && !isAutoMoving)
                {

                    // Rejects clicks in a top-right box of 100 reference pixels scaled from
                    // 1334×750; on 2668×1500 that box is 200×200, and a click passes if it is left
                    // of 2468 or below 1300.
                    if (Input.mousePosition.x < (Screen.width - 100 * (Screen.width / 1334f)) || Input.mousePosition.y < (Screen.height - 100 * (Screen.height / 750f)))
                    {
                        isValidTap = true;
                    }
                }
                else if (tappedScreen && !isAutoMoving)
                {
                    // Same test for taps with a 150-pixel box; a mouse press is checked first and
                    // takes precedence over a tap.
                    if (lastTapPos.x < (Screen.width - 150 * (Screen.width / 1334f)) || lastTapPos.y < (Screen.height - 150 * (Screen.height / 750f)))
                    {
                        isValidTap = true;
                    }
                }
            }
            if (!GameSettings.Instance.isDead)
            {
                if (!singleJump || !doubleJump)
                {
                    if (isValidTap && !isFalling)
                    {
                        // On mobile platforms a jump also needs tapStatus 1; elsewhere any valid
                        // tap or click counts.
                        if (tapStatus == 1 || !Application.isMobilePlatform)
                        {
                            lastJump = 0.1f;
                            // Extra jump takes precedence over small jump when both are active.
                            float multiplier = 1;

                            if (extraJumpActive)
                            {
                                multiplier = extraJumpMultiplier;
                            }
                            else if (smallJumpActive)
                            {
                                multiplier = smallJumpMultiplier;
                            }

                            if (!singleJump)
                            {

                                // First jump in jetpack mode only zeroes the vertical speed and
                                // switches on thrust; FixedUpdate does the lifting.
                                if (isJetpack)
                                {
                                    rigid.velocity = new Vector2(rigid.velocity.x, 0);
                                    controlByForce = true;
                                }

                                else
                                {
                                    // Normal first jump: the vertical speed is zeroed, except
                                    // after a special jump, and then jumpForce times the
                                    // multiplier is added, so jumpForce 500 with extra jump 1.4
                                    // gives 700.
                                    rigid.velocity = new Vector2(rigid.velocity.x, specialJump ? rigid.velocity.y : 0);
                                    rigid.AddForce(new Vector2(0, specialJump ? GameSettings.Instance.gameParams.jumpForce * 0.8f : GameSettings.Instance.gameParams.jumpForce * multiplier));
                                    jumpSound.Play();
                                }

                            }
                            else
                            {
                                if (isJetpack)
                                {
                                    controlByForce = true;
                                }
                                else
                                {
                                    // Second jump uses jumpForceBig times the same multiplier,
                                    // with a random pitch and volume on its sound.
                                    rigid.velocity = new Vector2(rigid.velocity.x, 0);
                                    rigid.AddForce(new Vector2(0, GameSettings.Instance.gameParams.jumpForceBig * multiplier));
                                    saltoSound.pitch = Random.Range(0.9f, 1.1f);
                                    saltoSound.volume = Random.Range(0.95f, 1f);
                                    saltoSound.Play();
                                }
                            }
                            justJumped = true;
                            GameSettings.Instance.JumpsCount++;
                            GameSettings.Instance.gotAnotherGlobalJump();
                            // In jetpack mode controlByForce is already true here, so only
                            // singleJump is set and taps are never limited to two; walking off a
                            // ledge and tapping counts as the first jump.
                            if (!grounded && singleJump && !controlByForce)
                            {

                                doubleJump = true;
                                anim.SetTrigger("doubleJump");
                            }
                            else
                            {
                                singleJump = true;
                                // Records the feet height at the first jump; a later drop-through
                                // ends only once the feet are more than 0.5 units below this, or
                                // below the platform that a drop from the ground leaves.
                                yJumpStart = floorCollider.transform.position.y;
                                anim.SetTrigger("jumpStart");
                            }
                            jumpedThisFrame = true;
                        }
                    }
                }
            }

            // Drop-through by middle click or down swipe, never in the frame of a jump, and
            // refused on FloorPlatform ground or during a drop.
            if (!GameSettings.Instance.isDead && !jumpedThisFrame)
            {
                if (Input.GetMouseButtonDown(2) || (downSwipe && !isAutoMoving))
                {
                    if (!isOnFloor && !isFalling)
                    {
                        fall();
                    }
                }
            }
                // Swipe and tap flags are cleared every frame so each counts once.
                downSwipe = false;
            tappedScreen = false;
            
            if (isFalling && checkForFalling)
            {
                bool isGrounded = false;
                // The drop ends once the feet are more than 0.5 units below yJumpStart: from 2.0
                // the colliders turn solid again below 1.5.
                if (floorCollider.transform.position.y < yJumpStart -0.5f)
                {
                    isGrounded = true;
                }
                if (isGrounded)
                {
                    spriteRen.sortingOrder = 100;
                    isFalling = false;
                    checkForFalling = false;
                    foreach (CircleCollider2D col in colliders)
                    {
                        col.isTrigger = false;
                    }
                    floorCollider.isTrigger = false;
                }

            }

            // Idle time is scaled by the game speed multiplier; the next wait is random between
            // the inspector min and max.
            specialIdleTimer += Time.deltaTime* GameSettings.Instance.GameSpeedMultiplier;
            if (specialIdleTimer >= specialIdleInvokeTime)
            {
                specialIdleTimer = 0;
                specialIdleInvokeTime = Random.Range(minSpecialIdleInvokeTime, maxSpecialIdleInvokeTime);

                anim.SetTrigger("showSpecialIdle");
                waitForSpecialStart = true;
            }
            // The timer is held at 0 while waiting for "BlinkAnim" on layer 0; the clip index
            // comes from 0 up to Length-1, so blabbering needs at least one entry.
            if (waitForSpecialStart)
            {
                specialIdleTimer = 0;
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("BlinkAnim"))
                {
                    int rand = Random.Range(0, blabbering.Length);
                    blabbering[rand].Play();
                    waitForSpecialStart = false;
                }
            }
        }


    }
}
