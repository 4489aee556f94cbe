/*
 * Holds per-scene game state and settings behind a lazily found singleton, and persists per-level
 * progress in PlayerPrefs under keys built from the stored CurrentWorld and CurrentLevel. Other
 * scripts set the collected, jump and direction flags during play. showEndLevelMenu turns those
 * flags into achievement results, unlocks the next levels and worlds, and shows the end menu.
 * Music is picked per world and level band by setMusic, sought again 0.4 s later and faded by
 * Update on unscaled time, so it keeps working while pauseGame or the end menu hold Time.timeScale
 * at 0. The Instance getter must run once before members that use controller or the bool table,
 * because it fills both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace mivoza
{
    /// <summary>
    /// Scene-wide component that other scripts reach through Instance. It keeps run state in fields
    /// and progress in PlayerPrefs keys such as "World2_Level5CollectedCells", read from and
    /// written to the current world and level.
    /// </summary>
    public class GameSettings : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton. It stays null until the Instance getter finds a GameObject tagged
        /// "GameSettings" that carries this component.
        /// </summary>
        static GameSettings instance;

        /// <summary>
        /// Finds the instance on first access and caches it. After that every call returns the
        /// cached component without searching the scene again.
        /// </summary>
        public static GameSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    // Searches the scene by tag only while nothing is cached. If the tagged object
                    // has no GameSettings component, the check below returns null and the next
                    // access searches again.
                    instance = GameObject.FindGameObjectWithTag("GameSettings").GetComponent<GameSettings>();
                    if (instance == null)
                    {
                        return null;
                    }

                    // Runs only on the first successful lookup, because later calls find instance
                    // already set. That matters because addDefaultValues uses Dictionary.Add,
                    // which throws on a key that is already present.
                    instance.addDefaultValues();
                }

                return instance;
            }
        }
        //---------------------------
        public AudioSource[] worldAmbients;
        /// <summary>
        /// Three tracks per world, chosen by level band in setMusic: levels 1-4 use index 0, levels
        /// 5-7 use index 1, and later levels use index 2. worldAmbients is indexed by world minus
        /// one.
        /// </summary>
        public AudioSource[] world1Music;
        public AudioSource[] world2Music;
        public AudioSource[] world3Music;
        public AudioSource endLevelSound;
        /// <summary>
        /// Listener volume restored when pauseGame resumes. Start sets it to 0 when the
        /// SoundEnabled pref is 0, so resuming then stays silent.
        /// </summary>
        [Range(0,1)]
        public float audioVolume=1;

        public GameParams gameParams;
        public Rigidbody2D playerBody;
        public Achievements achievements;
        public bool isEnd;
        public Color[] cameraColors;

        /// <summary>
        /// When either test ID is not -1, setMusic uses it in place of the stored CurrentWorld or
        /// CurrentLevel pref when choosing tracks.
        /// </summary>
        public int testMusicWorldID = -1;
        public int testMusicLevelID = -1;


        public float minCollectableSpeed = 1;
        public float maxCollectableSpeed = 2;
        public float minDistanceCollectable = 0.01f;
        public float maxDistanceCollectable = 0.07f;
        //--------------------
        private int collectedElementsType0;
        private int collectedPowerups;
        private int jumpsCount;
        private bool wasDown;
        private bool wasUp;
        private bool diedOnce;
        /// <summary>
        /// While true, getGameSpeed returns 0 and pauseGame does nothing.
        /// </summary>
        public bool isDead;
        
        public FollowTarget cameraSettings;

        

        
        /// <summary>
        /// Backing flags for the collected* properties. Their getters return the flag once and then
        /// clear it, so each pickup is seen by one read.
        /// </summary>
        private bool justCollectedShield;
        private bool justCollectedMagnes;
        private bool justCollectedSlowmotion;
        private bool justCollectedSpeedup;
        private bool justCollectedExtraJump;
        private bool justCollectedSmallJump;

        /// <summary>
        /// Named switches read and written through getBoolValue and setBoolValue. Only names added
        /// with addBoolValue exist, and addDefaultValues adds "AutoAlignWorking".
        /// </summary>
        private Dictionary<string, bool> m_boolValues = new Dictionary<string, bool>();

        /// <summary>
        /// Toggled by pauseGame and forced on by showEndLevelMenu. It is exposed read-only through
        /// isPused.
        /// </summary>
        private bool gamePaused;

        public Text collectedItemsText;

        public bool isMagnesBonusActive;
        public bool isShieldBonusActive;
        public bool isSlowmotionBonusActive;
        public bool isSpeedupBonusActive;
        public bool isAfterDeadProtectionActive;
        public bool isExtraJumpBonusActive;
        public bool isSmallJUmpBonusActive;

        /// <summary>
        /// Assigned only in addDefaultValues, from the PlayerController on playerBody. The
        /// collected* setters, revivePlayer and isShieldActive need it to be set.
        /// </summary>
        private PlayerController controller;

        public LevelPartsCreator mainLevelController;
        public LevelPartsCreator[] specialLevelControllers;

        public GameObject deathMenu;
        public GameObject inGameMenu;
        public GameObject hudMenu;

        /// <summary>
        /// Menu elements found under inGameMenu in Start. moveInGameMenu and hideInGameMenu step
        /// through them.
        /// </summary>
        private MovingElementMenu[] elemsInGameMenu;

        /// <summary>
        /// Plays the clip on the endLevelSound source. The source must be assigned in the scene.
        /// </summary>
        public void playEndLevelSound()
        {
            endLevelSound.Play();
        }

        /// <summary>
        /// Read-only view of the controller that addDefaultValues fetched.
        /// </summary>
        public PlayerController playerController
        {
            get
            {
                return controller;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Collects the moving menu elements once at start. A scene without an in-game menu
            // leaves the array null.
            if (inGameMenu != null)
            {
                elemsInGameMenu = inGameMenu.GetComponentsInChildren<MovingElementMenu>();
            }
            else
            {
                elemsInGameMenu = null;
            }

            // The SoundEnabled pref defaults to 1 when it is missing. Only a stored 0 mutes the
            // listener.
            int soundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1);

            if (soundEnabled == 0)
            {
                // audioVolume is zeroed as well, so that pauseGame cannot restore the old volume
                // when the game is resumed.
                audioVolume = 0;
                AudioListener.volume = 0;
            }
            else
            {
                AudioListener.volume = audioVolume;
            }
        }

        /// <summary>
        /// Turns a checkpoint index into a music start offset. It returns 0, the start of the
        /// track, for -1, for a missing checkpoints array and for an index past its end. For
        /// example, checkid 2 with three checkpoints returns checkpoints[2].musicStartTime.
        /// </summary>
        float getMusicPlayTime(int checkid)
        {
            if(checkid!=-1 && gameParams.checkpoints!=null && gameParams.checkpoints.Length>checkid)
            {
                return gameParams.checkpoints[checkid].musicStartTime;
            }

            return 0;
        }

        /// <summary>
        /// The next four fields delay re-seeking the current track. setMusic stores the target
        /// offset in seekTime and clears seekDone and seekTimer; Update then applies seekTime once,
        /// after seekTimer has passed 0.4.
        /// </summary>
        float seekTimer = 0;
        bool seekDone = false;
        AudioSource current = null;
        float seekTime;
        
        /// <summary>
        /// The fade flag and its timer count unscaled seconds from fadeOutMusic or
        /// fadeOutMusicDeath. Update lowers the volume only once the timer reaches 2.
        /// </summary>
        bool isFading = false;
        float fadingTimer = 0;

        float characterSpeed;

        /// <summary>
        /// Time.timeScale saved when pauseGame pauses. Unpausing restores it, so a slowed or
        /// sped-up scale from before the pause comes back.
        /// </summary>
        float lastTimeScale;
        float lastGameSpeed;

        /// <summary>
        /// Drives the delayed seek and the fade on the track in current. With no current track, for
        /// example when music is disabled, neither runs.
        /// </summary>
        void Update()
        {
            if (current == null)
            {
                return;
            }

            // The frame times since setMusic add up, so the seek runs 0.4 s after it.
            seekTimer += Time.deltaTime;

            // seekDone makes the seek happen once per setMusic call. Afterwards the timer keeps
            // growing without moving the track again.
            if (seekTimer >= 0.4f && !seekDone)
            {
                seekDone = true;
                current.time = seekTime;
            }

            if(isFading)
            {
                // Unscaled time is used because showEndLevelMenu sets Time.timeScale to 0 before
                // fading. Scaled delta time would stay at 0, and the fade would never progress.
                fadingTimer += Time.unscaledDeltaTime;

                // After the 2 s wait the volume falls by 0.3 per second. A track at volume 1
                // therefore goes silent about 3.3 s later, 5.3 s after fadeOutMusic.
                if(fadingTimer >= 2 && current.volume>0)
                {
                    current.volume -= Time.unscaledDeltaTime * 0.3f;

                    // Clamps the last step, which can overshoot below 0 by up to one frame's
                    // decrement.
                    if(current.volume<0)
                    {
                        current.volume = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a fade with the full 2 s wait before the volume begins to drop.
        /// </summary>
        public void fadeOutMusic()
        {
            isFading = true;
            fadingTimer = 0;
        }

        /// <summary>
        /// Starts the timer at 1.9 s, so the volume starts dropping after about 0.1 s instead of 2
        /// s.
        /// </summary>
        public void fadeOutMusicDeath()
        {
            isFading = true;
            fadingTimer = 1.9f;
        }

        /// <summary>
        /// Stops the current track, if there is one, and every world ambience, not only the
        /// ambience of the current world.
        /// </summary>
        public void stopMusic()
        {
            if (current != null)
            {
                current.Stop();
            }

            foreach(AudioSource a in worldAmbients)
            {
                a.Stop();
            }
        }

        /// <summary>
        /// Re-pitches the current track; with music off there is no track to re-pitch.
        /// </summary>
        public void slowmotionMusic(bool set)
        {
            if (current == null)
            {
                return;
            }
            if(set)
            {
                // Half pitch slows the track to half speed. The pitch stays at 0.5 until
                // slowmotionMusic(false) is called.
                current.pitch = 0.5f;
            }
            else
            {
                current.pitch = 1;
            }
        }

        /// <summary>
        /// Picks the ambience and track for the world and level, then starts the track at the
        /// checkpoint offset. Worlds outside 1-3 match no case, so current keeps its previous
        /// value; if nothing was set before, setting its ignoreListenerVolume throws.
        /// </summary>
        public void setMusic(int checkpoint)
        {
            if(worldAmbients == null || worldAmbients.Length==0)
            {
                return;
            }

            // The test overrides let the tracks for a given world or level be heard without
            // changing the stored progress prefs.
            int needWorld = testMusicWorldID != -1 ? testMusicWorldID : PlayerPrefs.GetInt("CurrentWorld", 1);
            int needLevel = testMusicLevelID != -1 ? testMusicLevelID : PlayerPrefs.GetInt("CurrentLevel", 1);
            
            // The checkpoint offset is applied twice. It is set right after Play below, and Update
            // seeks to it again 0.4 s later through seekTime.
            float time = getMusicPlayTime(checkpoint);
            
            // Resetting these three fields re-arms the delayed seek in Update for the newly chosen
            // track.
            seekDone = false;
            seekTimer = 0;
            seekTime = time;
            
            switch(needWorld)
            {
                case 1:
                    {
                        worldAmbients[0].Play();
                        worldAmbients[0].ignoreListenerVolume = true;
                        // Band example: world 2, level 6 fails the first test (6 > 4) and passes
                        // the second (6 <= 7), so world2Music[1] plays. Level 11 falls through to
                        // index 2.
                        if (needLevel <= 4)
                        {
                            world1Music[0].Play();
                            world1Music[0].time = time;
                            current = world1Music[0];
                        }
                        else if (needLevel <= 7)
                        {
                            world1Music[1].Play();
                            world1Music[1].time = time;
                            current = world1Music[1];
                        }
                        else
                        {
                            world1Music[2].Play();
                            world1Music[2].time = time;
                            current = world1Music[2];
                        }
                    }
                    
                    break;
                case 2:
                    {
                        worldAmbients[1].Play();
                        worldAmbients[1].ignoreListenerVolume = true;
                        if (needLevel <= 4)
                        {
                            world2Music[0].Play();
                            world2Music[0].time = time;
                current = world2Music[0];
                        }
                        else if (needLevel <= 7)
                        {
                            world2Music[1].Play();
                            world2Music[1].time = time;
                            current = world2Music[1];
                        }
                        else
                        {
                            world2Music[2].Play();
                            world2Music[2].time = time;
                            current = world2Music[2];
                        }
                    }
                    
                    break;
                case 3:
                    {
                        worldAmbients[2].Play();
                        worldAmbients[2].ignoreListenerVolume = true;
                        if (needLevel <= 4)
                        {
                            world3Music[0].Play();
                            world3Music[0].time = time;
                            current = world3Music[0];
                        }
                        else if (needLevel <= 7)
                        {
                            world3Music[1].Play();
                            world3Music[1].time = time;
                            current = world3Music[1];
                        }
                        else
                        {
                            world3Music[2].Play();
                            world3Music[2].time = time;
                            current = world3Music[2];
                        }
                    }
                    break;
            }
            
            // With ignoreListenerVolume set, the track is not scaled by AudioListener.volume.
            // showEndLevelMenu can then set the listener volume to 0 while the track fades out
            // through its own volume in Update.
            current.ignoreListenerVolume = true;
            
            int musicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);

            // When the MusicEnabled pref is 0, the chosen track and all ambiences are paused right
            // after starting. current is cleared, so Update, fades and slowmotionMusic all skip
            // the music.
            if (musicEnabled == 0)
            {
                current.Pause();
                current = null;

                foreach (AudioSource b in worldAmbients)
                {
                    b.Pause();
                }
            }
        }

        /// <summary>
        /// For each menu element, any movement in progress is first snapped to its end through
        /// instantPosition, and then move is called. pauseGame calls this when the pause menu
        /// opens, and showEndLevelMenu calls it for the end menu.
        /// </summary>
        public void moveInGameMenu()
        {
            foreach (MovingElementMenu elem in elemsInGameMenu)
            {
                if (elem.isElemMoving())
                {
                    elem.instantPosition();
                }

                elem.move();
            }
        }

        /// <summary>
        /// Runs the same steps as moveInGameMenu for every element. pauseGame calls it when the
        /// game is resumed.
        /// </summary>
        public void hideInGameMenu()
        {
            foreach (MovingElementMenu elem in elemsInGameMenu)
            {
                if (elem.isElemMoving())
                {
                    elem.instantPosition();
                }

                elem.move();
            }
        }

        /// <summary>
        /// Passes the first three entries of gameParams.achievements to the Achievements component.
        /// The array must hold at least three.
        /// </summary>
        public void setAchievsTexts()
        {
            for (int i = 0; i < 3; i++)
            {
                achievements.setAchievText(gameParams.achievements[i]);
            }
        }

        /// <summary>
        /// Read-once flag. The getter returns the stored value and clears it, so a true assigned
        /// here is reported to exactly one reader.
        /// </summary>
        public bool collectedExtraJump
        {
            get
            {
                bool set = justCollectedExtraJump;
                justCollectedExtraJump = false;
                return set;
            }
            set
            {
                justCollectedExtraJump = value;
            }
        }

        public bool collectedSmallJump
        {
            get
            {
                bool set = justCollectedSmallJump;
                justCollectedSmallJump = false;
                return set;
            }
            set
            {
                justCollectedSmallJump = value;
            }
        }

        /// <summary>
        /// Read-once like collectedExtraJump. Its setter also changes the music pitch.
        /// </summary>
        public bool collectedSlowmotion
        {
            get
            {
                bool set = justCollectedSlowmotion;
                justCollectedSlowmotion = false;
                return set;
            }
            set
            {
                // Assigning any value sets the current track to half pitch through
                // slowmotionMusic(true). Normal pitch comes back only through an explicit
                // slowmotionMusic(false).
                justCollectedSlowmotion = value;
                slowmotionMusic(true);
            }
        }

        /// <summary>
        /// Read-once flag whose setter also drives controller feedback. controller must already be
        /// set through the Instance getter.
        /// </summary>
        public bool collectedSpeedup
        {
            get
            {
                bool set = justCollectedSpeedup;
                justCollectedSpeedup = false;
                return set;
            }
            set
            {
                // The pickup sound plays on every assignment, but the speed-up effect starts only
                // when true is assigned.
                justCollectedSpeedup = value;
                controller.playSpeedUpCollected();
                if(value)
                {
                    controller.activateSpeedupEffect();
                }
            }
        }

        /// <summary>
        /// Read-once flag. Assigning true also turns on the shield effect and sets
        /// isShieldBonusActive, which isShieldActive checks later.
        /// </summary>
        public bool collectedShield
        {
            get
            {
                bool set = justCollectedShield;
                justCollectedShield = false;
                return set;
            }
            set
            {
                justCollectedShield = value;
                controller.playShieldCollected();
                
                if (value)
                {
                    controller.activateShieldEffect();
                    isShieldBonusActive = true;
                }
            }
        }

        /// <summary>
        /// Read-once flag. Every assignment plays the magnet pickup sound on the controller.
        /// </summary>
        public bool collectedMagnes
        {
            get
            {
                bool set = justCollectedMagnes;
                justCollectedMagnes = false;
                return set;
            }
            set
            {
                justCollectedMagnes = value;
                
               controller.playMagnesCollected();
            }
        }

        /// <summary>
        /// Base speed stored in gameParams. Writes are clamped to the range 0 to maxGameSpeed. For
        /// example, with maxGameSpeed 10, assigning 12 stores 10 and assigning -3 stores 0.
        /// </summary>
        public float GameSpeed
        {
            get
            {
                return gameParams.gameSpeed;
            }
            set
            {
                gameParams.gameSpeed = Mathf.Clamp(value,0,gameParams.maxGameSpeed);
            }
        }

        /// <summary>
        /// Plain stored value with no clamping or side effects.
        /// </summary>
        public float CharacterSpeed
        {
            get
            {
                return characterSpeed;
            }
            set
            {
                characterSpeed = value;
            }
        }



        /// <summary>
        /// Checks the per-level cell flags of worlds 1-3, levels 1-10, which makes 30 flags. It
        /// stops at the first flag not set. Only when all are set and ExtrasElement4 is still 0
        /// does it set that pref and report COLLECT_ALL_CELLS, so the report happens once.
        /// </summary>
        public void collectedCellsGlobal(int count)
        {
            for(int world = 1; world<=3; world++)
            {
                for(int level = 1; level<=10; level++)
                {
                    bool isAccomplished = isAchivCollectedCellsAccomplished(world, level);

                    if (!isAccomplished)
                    {
                        return;
                    }
                }
            }

            // ExtrasElement4 marks the all-cells report as done. Later calls with every flag set
            // skip the report.
            int achiev = PlayerPrefs.GetInt("ExtrasElement4", 0);
            if (achiev == 0)
            {
                PlayerPrefs.SetInt("ExtrasElement4", 1);
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COLLECT_ALL_CELLS, 500);
            }
        }

        /// <summary>
        /// Keeps a lifetime death count in the GlobalDiedTimes pref and reports milestones.
        /// </summary>
        public void gotDeathGlobal()
        {
            int count = PlayerPrefs.GetInt("GlobalDiedTimes", 0);
            // Checked before the increment, so FIRST_DEATH is reported when the stored count is
            // still 0.
            if (count == 0)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.FIRST_DEATH, 0);
            }

            ++count;

            // Milestones compare the incremented count. For example, a stored 9 becomes 10 and
            // reports DIE_10. Counts past 300 report nothing further.
            if (count == 10)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.DIE_10, count);
            }
            else if (count == 100)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.DIE_100, count);
            }
            else if (count == 300)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.DIE_300, count);
            }

            PlayerPrefs.SetInt("GlobalDiedTimes", count);
        }

        // cells
        public int CollectedElementsType0
        {
            // Cells collected in this run. Its setter also refreshes the HUD counter.
            get
            {
                return collectedElementsType0;
            }

            set
            {
                collectedElementsType0 = value;
                // HUD text has the form collected/total. For example, 7 collected with
                // allCellsCount 20 shows "7/20".
                collectedItemsText.text = value.ToString() + "/" + gameParams.allCellsCount.ToString();
            }
        }

        /// <summary>
        /// Loads the saved cell count of the current level. It goes through the property setter, so
        /// the HUD text is updated too.
        /// </summary>
        public void readCollectedCells()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            // Key example: world 2, level 5 gives "World2_Level5CollectedCells". The read, write
            // and reset methods all build the same key.
            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedCells";

            Instance.CollectedElementsType0 = PlayerPrefs.GetInt(preff, 0);
        }

        public void writeCollectedCells()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedCells";

            PlayerPrefs.SetInt(preff, collectedElementsType0);
        }

        /// <summary>
        /// Clears both the saved pref and the field. It assigns the field directly, so the HUD text
        /// is not rewritten here.
        /// </summary>
        public void resetCollectedCells()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedCells";

            PlayerPrefs.SetInt(preff, 0);
            collectedElementsType0 = 0;
        }

        /// <summary>
        /// True only when the stored "_achiev" flag of the current level is exactly 1. A missing
        /// key reads as 0.
        /// </summary>
        public bool isAchievCollectedCellsAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedCells_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same test as isAchievCollectedCellsAccomplished, for any world and level.
        /// collectedCellsGlobal uses it to scan every level.
        /// </summary>
        public bool isAchivCollectedCellsAccomplished(int world,int level)
        {
            string preff = "World" + world.ToString() + "_Level" + level.ToString() + "CollectedCells_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the cells achievement of the current level as earned. It returns true only when
        /// the flag was 0 or missing beforehand, so the first earning returns true and every later
        /// call returns false.
        /// </summary>
        public bool setAchievCollectedCells()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedCells_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            // Always writes 1, whether or not the flag was set before.
            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }


        // powerups
        public int CollectedPowerups
        {
            get
            {
                return collectedPowerups;
            }

            set
            {
                collectedPowerups = value;
            }
        }

        /// <summary>
        /// The powerup methods follow the same read, write, reset and flag pattern as the cell
        /// methods, with keys ending in "CollectedPowerups". No HUD text is involved.
        /// </summary>
        public void readCollectedPowerups()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedPowerups";

            CollectedPowerups = PlayerPrefs.GetInt(preff, 0);
        }

        public void writeCollectedPowerups()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedPowerups";

            PlayerPrefs.SetInt(preff, CollectedPowerups);
        }

        public void resetCollectedPowerups()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedPowerups";

            PlayerPrefs.SetInt(preff, 0);
            CollectedPowerups = 0;
        }

        public bool isAchievCollectedPowerupsAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedPowerups_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true on the first earning only and then stores 1, like setAchievCollectedCells.
        /// </summary>
        public bool setAchievCollectedPowerups()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "CollectedPowerups_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }

        /// <summary>
        /// Adds one to the lifetime jump count in the jumpsGlobalCount pref and saves it before
        /// checking milestones. Exactly 100, 500 and 1000 each report once, as the count passes
        /// through them.
        /// </summary>
        public void gotAnotherGlobalJump()
        {
            int count = PlayerPrefs.GetInt("jumpsGlobalCount",0);
            count++;
            PlayerPrefs.SetInt("jumpsGlobalCount", count);

            if(count == 100)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.JUMP_100, count);
            }
            else if(count == 500)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.JUMP_500, count);
            }
            else if(count == 1000)
            {
                AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.JUMP_1000, count);
            }
        }

        // jumpsCount
        public int JumpsCount
        {
            get
            {
                return jumpsCount;
            }

            set
            {
                jumpsCount = value;
            }
        }

        /// <summary>
        /// Loads the current level's saved jump count, under a key ending in "JumpCounts", into
        /// JumpsCount.
        /// </summary>
        public void readJumpsCount()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "JumpCounts";

            JumpsCount = PlayerPrefs.GetInt(preff, 0);
        }

        public void writeJumpsCount()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "JumpCounts";

            PlayerPrefs.SetInt(preff, JumpsCount);
        }

        public void resetJumpsCount()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "JumpCounts";

            PlayerPrefs.SetInt(preff, 0);
            JumpsCount = 0;
        }

        public bool isAchievCollectedJumpsCountAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "JumpCounts_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// First-earning test for the jump-count achievement. It returns true when the flag was
        /// unset and always stores 1.
        /// </summary>
        public bool setAchievJumpsCount()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "JumpCounts_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }

        // wasDown
        public bool WasDown
        {
            get
            {
                return wasDown;
            }

            set
            {
                wasDown = value;
            }
        }

        /// <summary>
        /// Stores WasDown as 1 or 0 under the current level's "WasDown" key.
        /// </summary>
        public void writeWasDown()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasDown";

            PlayerPrefs.SetInt(preff, WasDown ? 1 : 0);
        }

        public void readWasDown()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasDown";

            // Only a stored 1 reads as true. Any other value, including a missing key, gives
            // false.
            WasDown = PlayerPrefs.GetInt(preff, 0) == 1 ? true : false;
        }

        public void resetWasDown()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasDown";

            PlayerPrefs.SetInt(preff, 0);
            WasDown = false;
        }

        public bool isAchievWasDownAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasDown_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Flag set when a run finishes without WasUp. showEndLevelMenu calls it for the
        /// AT_ONLYDOWN achievement.
        /// </summary>
        public bool setAchievWasDown()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasDown_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }

        // wasUp

        public bool WasUp
        {
            get
            {
                return wasUp;
            }

            set
            {
                wasUp = value;
            }
        }

        /// <summary>
        /// Mirror of writeWasDown for the upward flag.
        /// </summary>
        public void writeWasUp()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasUp";

            PlayerPrefs.SetInt(preff, WasUp ? 1 : 0);
        }

        public void readWasUp()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasUp";

            WasUp = PlayerPrefs.GetInt(preff, 0) == 1 ? true : false;
        }

        public void resetWasUp()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasUp";

            PlayerPrefs.SetInt(preff, 0);
            WasUp = false;
        }

        public bool isAchievWasUpAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasUp_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Flag set when a run finishes without WasDown. showEndLevelMenu calls it for the
        /// AT_ONLYUP achievement.
        /// </summary>
        public bool setAchievWasUp()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "WasUp_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }

        // finished level
        public bool isAchievLevelFinishedAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "LevelFinished_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Flag for having finished the current level. It returns true on the first finish only and
        /// marks the level as done.
        /// </summary>
        public bool setAchievLevelFinished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "LevelFinished_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }

        // diedOnce
        public bool PlayerDiedOnce
        {
            get
            {
                return diedOnce;
            }

            set
            {
                diedOnce = value;
            }
        }

        public void writeDiedOnce()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "DiedOnce";

            PlayerPrefs.SetInt(preff, diedOnce ? 1 : 0);
        }

        /// <summary>
        /// Here any nonzero stored value counts as died. The WasDown and WasUp readers differ: they
        /// need exactly 1.
        /// </summary>
        public void readDiedOnce()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "DiedOnce";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                diedOnce = false;
            }
            else
            {
                diedOnce = true;
            }
        }

        public void resetDiedOnce()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "DiedOnce";

            PlayerPrefs.SetInt(preff, 0);
            diedOnce = false;
        }

        public bool isAchievDiedOnceAccomplished()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "DiedOnce_achiev";

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Flag for finishing without dying, set from showEndLevelMenu when diedOnce is false.
        /// </summary>
        public bool setAchievDiedOnce()
        {
            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            string preff = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "DiedOnce_achiev";

            bool isEmpty = false;

            int value = PlayerPrefs.GetInt(preff, 0);

            if (value == 0)
            {
                isEmpty = true;
            }

            PlayerPrefs.SetInt(preff, 1);

            return isEmpty;
        }

        /// <summary>
        /// Scale factor stored in gameParams. showEndLevelMenu sets it to 0, which makes
        /// getGameSpeed return 0.
        /// </summary>
        public float GameSpeedMultiplier
        {
            get
            {
                return gameParams.gameSpeedMultiplier;
            }
            set
            {
                gameParams.gameSpeedMultiplier = value;
            }
        }

        /// <summary>
        /// Effective speed: 0 while isDead, otherwise base times multiplier times booster. For
        /// example, 4 × 1.5 × 1 gives 6.
        /// </summary>
        public float getGameSpeed()
        {
            if (isDead)
            {
                return 0;
            }

            return gameParams.gameSpeed * gameParams.gameSpeedMultiplier * gameParams.gameSpeedBooster;
        }

        //--------------------------
        // Other methods

        public bool isPused
        {
            // Read-only. Only pauseGame and showEndLevelMenu change the flag.
            get
            {
                return gamePaused;
            }

          
        }

        public Vector2 levelInitPos
        {
            get
            {
                // The spawn point's Vector3 position converts implicitly to Vector2, which drops
                // z.
                return mainLevelController.playerInitPos.position;
            }
        }

        /// <summary>
        /// One-time setup run from the Instance getter. A second call would throw, because the Add
        /// in addBoolValue rejects a duplicate key.
        /// </summary>
        void addDefaultValues()
        {
            addBoolValue("AutoAlignWorking", true);

            // playerBody must be assigned and carry a PlayerController. Members that use
            // controller depend on this line.
            controller = playerBody.GetComponent<PlayerController>();
        }

        /// <summary>
        /// Revives the player through the controller and asks GameController to show its fog
        /// systems.
        /// </summary>
        public void revivePlayer()
        {
            controller.revivePlayer();
            GameController.Instance.showFogSystems();
        }

        public LevelPartsCreator getRandomSpecialLevelCreator()
        {
            // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
            // Length - 1. The array must not be empty.
            return specialLevelControllers[Random.Range(0,specialLevelControllers.Length)];
        }

        /// <summary>
        /// Returns whether a shield bonus is active. When one is, it also has the controller
        /// destroy the shield.
        /// </summary>
        public bool isShieldActive()
        {
            bool returnValue = isShieldBonusActive;

            if (returnValue)
            {
                controller.destroyShield();
            }

            return returnValue;
        }


        /// <summary>
        /// Advances the stored world and level and starts loading the next scene asynchronously.
        /// LoadType is set to 1 before any branch, even in cases that load nothing.
        /// </summary>
        public void loadNextLevel()
        {
            int curWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int curLevel = PlayerPrefs.GetInt("CurrentLevel", 1);
            PlayerPrefs.SetInt("LoadType", 1);

            // Levels 1-9 move on to the next level in the same world. Its checkpoint is reset to 0
            // so it starts from the beginning. For example, world 1 level 3 becomes level 4.
            if (curLevel < 10)
            {
                PlayerPrefs.SetInt("CurrentLevel", curLevel+1 );
                
                string preffC = "World" + curWorld.ToString() + "_Level" + (curLevel+ 1).ToString() + "_CurrentCheckpoint";
                PlayerPrefs.SetInt(preffC, 0);
                      
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
            }
            else if (curLevel == 10 && curWorld < 4)
            {
                // Level 10 moves on to level 1 of the next world. For example, world 1 becomes
                // world 2 and plays cutscene2 while the Intro2 pref is 0. This branch does not set
                // Intro2, so the cutscene can play again.
                PlayerPrefs.SetInt("CurrentLevel", 1);
                PlayerPrefs.SetInt("CurrentWorld", curWorld + 1);

                string preffC = "World" + (curWorld + 1).ToString() + "_Level1_CurrentCheckpoint";
                PlayerPrefs.SetInt(preffC, 0);

                // Only worlds 2 and 3 have intro cutscenes. Any other next world loads MidLoading
                // directly.
                if ((curWorld + 1) == 2)
                {
                    int intro2Status = PlayerPrefs.GetInt("Intro2", 0);

                    if (intro2Status == 0)
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("cutscene2");
                    }
                    else
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
                    }
                }
                else if ((curWorld + 1) == 3)
                {
                    int intro3Status = PlayerPrefs.GetInt("Intro3", 0);

                    if (intro3Status == 0)
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("cutscene3");
                    }
                    else
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
                    }
                }
                else
                {
                    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
                }
            }
            else if (curLevel == 11 && curWorld < 4)
            {
                // Bonus level 11 also moves on to level 1 of the next world. Unlike the level-10
                // branch, it marks Intro2 or Intro3 as seen before loading the cutscene.
                PlayerPrefs.SetInt("CurrentLevel", 1);
                PlayerPrefs.SetInt("CurrentWorld", curWorld + 1);
                
                    string preffC = "World" + (curWorld + 1).ToString() + "_Level1_CurrentCheckpoint";
                    PlayerPrefs.SetInt(preffC, 0);               

                if ((curWorld + 1) == 2)
                {
                    int intro2Status = PlayerPrefs.GetInt("Intro2", 0);

                    if (intro2Status == 0)
                    {
                        PlayerPrefs.SetInt("Intro2", 1);
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("cutscene2");
                    }
                    else
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
                    }
                }
                else if ((curWorld + 1) == 3)
                {
                    int intro3Status = PlayerPrefs.GetInt("Intro3", 0);

                    if (intro3Status == 0)
                    {
                        PlayerPrefs.SetInt("Intro3", 1);
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("cutscene3");
                    }
                    else
                    {
                        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
                    }
                }
                else
                {
                    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MidLoading");
                }
            }
        }

        /// <summary>
        /// Toggles pause. The in-game menu and hudMenu must be assigned.
        /// </summary>
        public void pauseGame()
        {
            // A finished level or a dead player ignores pause requests, so the end and death menus
            // are not covered by the pause menu.
            if (isEnd || isDead)
            {
                return;
            }

            gamePaused = !gamePaused;

            if (gamePaused)
            {
                // The current scale is saved before freezing, so that unpausing brings back slow
                // motion or other scales.
                lastTimeScale = Time.timeScale;
                Time.timeScale = 0;

                moveInGameMenu();

                InGameMenu menu = inGameMenu.GetComponent<InGameMenu>();
                menu.setType(InGameMenu.MenuType.MT_PAUSE);
                menu.OnShowMenu(false);

                // Both mute and pause the listener. Music sources that ignore listener volume are
                // still stopped by AudioListener.pause.
                AudioListener.volume = 0;
                AudioListener.pause = true;

                hudMenu.SetActive(false);
            }
            else
            {
                hideInGameMenu();

                // Restores the saved scale, then brings back the HUD and audio.
                Time.timeScale = lastTimeScale;

                InGameMenu menu = inGameMenu.GetComponent<InGameMenu>();
                menu.OnDisableMenu();
                hudMenu.SetActive(true);

                // Returns to audioVolume, which is 0 when Start found sound disabled.
                AudioListener.volume = audioVolume;
                AudioListener.pause = false;
            }
        }

        /// <summary>
        /// Ends the level. It freezes time and speed, scores every achievement of the level, saves
        /// progress and unlocks, then shows the end-level menu.
        /// </summary>
        public void showEndLevelMenu()
        {
            gamePaused = true;
            Time.timeScale = 0;
            // Zeroing the multiplier makes getGameSpeed return 0 even while isDead is false.
            GameSpeedMultiplier = 0;

            int achievsCount = 0;

            // The fade in Update uses unscaled time, so it proceeds even though Time.timeScale was
            // just set to 0.
            fadeOutMusic();

            // Each achievement item gets value 2 when earned for the first time and 1 when earned
            // again. achievsCount adds one for each item earned now or earned on an earlier run.
            foreach (Achievement item in gameParams.achievements)
            {
                if (item.type == Achievements.AchievType.AT_COLLECTEDCELLS)
                {
                    if (collectedElementsType0 >= gameParams.allCellsCount)
                    {
                        // The level flag is set before collectedCellsGlobal runs, so this level
                        // counts among the 30 that it checks.
                        bool isEmpty = setAchievCollectedCells();

                        if (isEmpty)
                        {
                            item.value = 2;
                            collectedCellsGlobal(gameParams.allCellsCount);
                        }
                        else
                        {
                            item.value = 1;
                            collectedCellsGlobal(gameParams.allCellsCount);
                        }


                        achievsCount++;
                    }
                    else if(isAchievCollectedCellsAccomplished())
                    {
                        // A cell achievement from an earlier run still counts toward this level's
                        // dots, even when this run fell short.
                        achievsCount++;
                    }
                }

                // Finishing always earns this item, so it always adds to achievsCount.
                if (item.type == Achievements.AchievType.AT_FINISHED)
                {
                    bool isEmpty = setAchievLevelFinished();

                    if (isEmpty)
                    {
                        item.value = 2;
                    }
                    else
                    {
                        item.value = 1;
                    }

                    achievsCount++;
                }

                if (item.type == Achievements.AchievType.AT_COLLECTEDPOWERUPS)
                {
                    if (collectedPowerups >= gameParams.allPowerupsCount)
                    {
                        bool isEmpty = setAchievCollectedPowerups();

                        if (isEmpty)
                        {
                            item.value = 2;
                        }
                        else
                        {
                            item.value = 1;
                        }

                        achievsCount++;
                    }
                    else if (isAchievCollectedPowerupsAccomplished())
                    {
                        achievsCount++;
                    }
                }

                if (item.type == Achievements.AchievType.AT_JUMPSCOUNT)
                {
                    if (jumpsCount >= gameParams.jumpsCountForAchiev)
                    {
                        bool isEmpty = setAchievJumpsCount();

                        if (isEmpty)
                        {
                            item.value = 2;
                        }
                        else
                        {
                            item.value = 1;
                        }

                        achievsCount++;
                    }
                    else if (isAchievCollectedJumpsCountAccomplished())
                    {
                        achievsCount++;
                    }
                }

                // AT_ONLYDOWN is earned when the player never went up. It is stored under the
                // WasDown flag.
                if (item.type == Achievements.AchievType.AT_ONLYDOWN)
                {
                    if (!wasUp)
                    {
                        bool isEmpty = setAchievWasDown();

                        if (isEmpty)
                        {
                            item.value = 2;
                        }
                        else
                        {
                            item.value = 1;
                        }

                        achievsCount++;
                    }
                    else if (isAchievWasDownAccomplished())
                    {
                        achievsCount++;
                    }
                }

                // AT_ONLYUP is earned when the player never went down. It is stored under the
                // WasUp flag.
                if (item.type == Achievements.AchievType.AT_ONLYUP)
                {
                    if (!wasDown)
                    {
                        bool isEmpty = setAchievWasUp();

                        if (isEmpty)
                        {
                            item.value = 2;
                        }
                        else
                        {
                            item.value = 1;
                        }

                        achievsCount++;
                    }
                    else if(isAchievWasUpAccomplished())
                    {
                        achievsCount++;
                    }
                }

                // Earned when the run had no death.
                if (item.type == Achievements.AchievType.AT_DONTDIE)
                {
                    if (!diedOnce)
                    {
                        bool isEmpty = setAchievDiedOnce();

                        if(isEmpty)
                        {
                            item.value = 2;
                        }
                        else
                        {
                            item.value = 1;
                        }

                        achievsCount++;
                    }
                    else if(isAchievDiedOnceAccomplished())
                    {
                        achievsCount++;
                    }
                }
            }

            int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1);
            int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);

            // Finishing level 10 of worlds 1-3 stores the World<N>End pref and reports the
            // matching world-complete achievement.
            if (currentLevel == 10 && currentWorld < 4)
            {
                if (currentWorld == 1)
                {
                    PlayerPrefs.SetInt("World1End", 1);
                   AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COMPLETE_WORLD1, 100);
                }
                else if (currentWorld == 2)
                {
                    PlayerPrefs.SetInt("World2End", 1);
                    AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COMPLETE_WORLD2, 100);

                }
                else if (currentWorld == 3)
                {
                    PlayerPrefs.SetInt("World3End", 1);
                    AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COMPLETE_WORLD3, 100);
                }
            }

            // Resets the checkpoint of the finished level, so replaying it starts from the
            // beginning.
            string preffC = "World" + currentWorld.ToString() + "_Level" + currentLevel.ToString() + "_CurrentCheckpoint";
            PlayerPrefs.SetInt(preffC, 0);

            // Status 2 marks the level as finished. The unlock code below writes 1 only over a
            // status of 0, so a finished level is never turned back to 1.
            PlayerPrefs.SetInt("MenuSelectedLevelStatusW" + currentWorld.ToString() + "L" + currentLevel.ToString(), 2);
            int lvlCollectedCellsPrev = PlayerPrefs.GetInt("MenuSelectedLevelW" + currentWorld.ToString() + "L" + currentLevel.ToString() + "Dots", 0);
            
                // The dots pref keeps the best count over all runs. A run with fewer achievements
                // never lowers it.
                if (achievsCount > lvlCollectedCellsPrev)
                {
                    PlayerPrefs.SetInt("MenuSelectedLevelW" + currentWorld.ToString() + "L" + currentLevel.ToString() + "Dots", achievsCount);
                }

            // The HUD is hidden and the menu elements moved before the end menu is set up.
            hudMenu.SetActive(false);
            moveInGameMenu();

            // The listener is muted here. Tracks that ignore listener volume, set in setMusic,
            // stay audible while they fade out.
            AudioListener.volume = 0;

            InGameMenu menu = inGameMenu.GetComponent<InGameMenu>();
            menu.setType(InGameMenu.MenuType.MT_ENDLEVEL);
            menu.OnShowMenu(true);

            // After level 10, the next world and its first level are unlocked. Its first level is
            // set to 1 only if still 0, so a finished level keeps status 2.
            if (currentLevel == 10 && currentWorld < 4)
            {
                PlayerPrefs.SetInt("MenuSelectedWorldStatus" + (currentWorld+1).ToString(), 1);
                string preffStat = "MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L1";
                int status = PlayerPrefs.GetInt(preffStat, 0);
                if (status==0)
                {
                    PlayerPrefs.SetInt(preffStat, 1);
                }

                // This level's dots were stored above, so the sum already includes the current
                // run.
                int sumAchievsCurW = 0;
                 for(int k=0; k<10; k++)
                {
                    int prevAchievsCount = PlayerPrefs.GetInt("MenuSelectedLevelW" + currentWorld.ToString() + "L" + (k+1).ToString() + "Dots", 0);
                    sumAchievsCurW += prevAchievsCount;
                }

                // A total of 30 dots over levels 1-10 unlocks bonus level 11 of this world, for
                // example ten levels with 3 each.
                if(sumAchievsCurW==30)
                {
                    int status11 = PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + currentWorld.ToString() + "L11",0);

                    if(status11==0)
                    {
                        PlayerPrefs.SetInt("MenuSelectedLevelStatusW" + currentWorld.ToString() + "L11",1);
                    }
                }
            }
            else if(currentLevel == 11)
            {
                // Finishing bonus level 11 stores Bonus<N>Status and reports the matching bonus
                // achievement.
                if (currentWorld == 1)
                {
                    PlayerPrefs.SetInt("Bonus1Status", 1);
                    AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COMPLETE_BONUS1, 100);
                }
                else if (currentWorld == 2)
                {
                    PlayerPrefs.SetInt("Bonus2Status", 1);
                    AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COMPLETE_BONUS2, 100);
                }
                else if (currentWorld == 3)
                {
                    PlayerPrefs.SetInt("Bonus3Status", 1);
                    AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.COMPLETE_BONUS3, 100);
                }

                if(currentWorld<=3)
                {
                    // The extras index is world minus one. For example, world 2 sets
                    // ExtrasElement1.
                    PlayerPrefs.SetInt("ExtrasElement" + (currentWorld-1).ToString(), 1);
                }

            }
            else if(currentLevel<10)
            {
                // Only the very first level, world 1 level 1, stores FirstLevel and reports
                // FIRST_LEVEL.
                if (currentLevel == 1 && currentWorld == 1)
                {
                    PlayerPrefs.SetInt("FirstLevel",1);

                    AchievementsLeaderboard.instance.reportAchievement(AchievementsLeaderboard.AchievType.FIRST_LEVEL, 100);
                }

                // Unlocks the next level of the same world. For example, finishing W1L3 sets
                // MenuSelectedLevelStatusW1L4 to 1 if it was 0.
                string preffStat = "MenuSelectedLevelStatusW" + currentWorld.ToString() + "L" + (currentLevel + 1).ToString();
                int status = PlayerPrefs.GetInt(preffStat, 0);
                if (status == 0)
                {
                    PlayerPrefs.SetInt(preffStat, 1);
                }

                // Same 30-dot check as the level-10 branch, so level 11 can unlock after any level
                // when the dot total reaches 30.
                int sumAchievsCurW = 0;
                for (int k = 0; k < 10; k++)
                {
                    int prevAchievsCount = PlayerPrefs.GetInt("MenuSelectedLevelW" + currentWorld.ToString() + "L" + (k + 1).ToString() + "Dots", 0);
                    sumAchievsCurW += prevAchievsCount;
                }

                if (sumAchievsCurW == 30)
                {
                    int status11 = PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + currentWorld.ToString() + "L11", 0);

                    if (status11 == 0)
                    {
                        PlayerPrefs.SetInt("MenuSelectedLevelStatusW" + currentWorld.ToString() + "L11", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Only activates the death menu object. Time, music and pause state are left as they are.
        /// </summary>
        public void showDeathMenu()
        {
            deathMenu.SetActive(true);
        }

        //--------------------------------

        public bool getBoolValue(string name)
        {
            // An unknown name logs a warning to DevConsoleLogger and reads as false. A missing
            // name and a stored false therefore look the same to callers.
            if (!m_boolValues.ContainsKey(name))
            {
                DevConsoleLogger.Instance.addLog("GameSettings.getBoolValue(): value for param " + name + " doesn't exist.", LogType.LT_WARNING);
                return false;
            }

            bool val = m_boolValues[name];

            return val;
        }

        /// <summary>
        /// Registers a new name. Dictionary.Add throws when the name already exists, so each name
        /// can be added only once.
        /// </summary>
        public void addBoolValue(string name, bool value)
        {
            m_boolValues.Add(name, value);
        }

        public void setBoolValue(string name, bool value)
        {
            // Only names already registered through addBoolValue can be changed. Unknown names log
            // a warning and are not created.
            if( !m_boolValues.ContainsKey(name))
            {
                DevConsoleLogger.Instance.addLog("GameSettings.setBoolValue(): value for param " + name + " doesn't exist.", LogType.LT_WARNING);
                return;
            }
           
            m_boolValues[name] = value;
        }
    }
}
