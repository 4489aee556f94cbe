/*
 * A scene-wide controller, found by tag, that handles player death and travel to bonus levels.
 * playerIsDead is the single entry point for a death: inside a special level it sends the player
 * back to the main level, and otherwise it applies the death unless the player is already dead or
 * a shield blocks the hit. A death stops the fog, fades audio and music, and schedules a dark
 * overlay after 1 s and a scene reload after reloadLevelAfterDeathTime.
 * teleportToRandomSpecialLevel stores the return point that the special-level branch of
 * playerIsDead later uses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace mivoza
{
    public class GameController : MonoBehaviour
    {
        private static GameController instance;
        public float reloadLevelAfterDeathTime = 3f;
        public bool fallingDeadActive = false;
        public GlobalAudioController audioControl;
        float screenHeight;
        public PlayerDeadFall.DeadType lastDeadType;
        public bool isInSpecialLevel;
        private Transform currentReturnPos;
        public LevelPartsCreator currentCreator;
        public ParticleSystem[] fogSystems;
        public ScaleImageAlpha imageScaller;
        public ScaleImageAlpha imageScallerSkull;

        public static GameController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = GameObject.FindGameObjectWithTag
                        ("GameController").GetComponent<GameController>();
                }

                return instance;
            }
        }

        void Update()
        {
            // This flag is raised by a fall death. It is cleared once the body is more than half a
            // screen height from the camera vertically.
            if (instance != null && fallingDeadActive)
            {
                if (Mathf.Abs(GameSettings.Instance.playerBody.transform.position.y
                    - Camera.main.transform.position.y) > screenHeight)
                {
                    fallingDeadActive = false;
                }
            }
        }

        void Awake()
        {
            // AudioListener.pause is global and survives scene loads, so a fresh scene starts with
            // it cleared.
            AudioListener.pause = false;
            audioControl.fadeInVolume(1f);
        }

        public LevelPartsCreator getCreator()
        {
            return currentCreator;
        }

        public void showFogSystems()
        {
            foreach (ParticleSystem p in fogSystems)
            {
                p.Play();
            }
        }

        //for controller
        public bool playerIsDead(PlayerDeadFall.DeadType type)
        {
            // A death in a special level is not a real death. The special level is switched off,
            // the main one is switched back on, and the player returns to the stored point. This
            // returns true without setting isDead.
            if (isInSpecialLevel)
            {
                //Go back to main level
                isInSpecialLevel = false;
                currentCreator.disableLevelController();
                currentCreator.resetController();
                currentCreator.gameObject.SetActive(false);
                GameSettings.Instance.mainLevelController.enableLevelController();
                GameSettings.Instance.playerBody.transform.position = currentReturnPos.position;
                GameSettings.Instance.playerBody.SendMessage("resetShieldMagnes");
                Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
                    GameSettings.Instance.mainLevelController.transform.position.y, -50);
                return true;
            }

            // A second call after a death changes nothing and returns false.
            if (GameSettings.Instance.isDead)
            {
                return false;
            }

            bool Dead = true;
            // The shield only blocks laser and obstacle deaths. Any other type kills even with a
            // shield, and a blocked hit returns false.
            if (type == PlayerDeadFall.DeadType.DT_LASER || type == PlayerDeadFall.DeadType.DT_OBSTACLE)
            {
                if (GameSettings.Instance.isShieldActive())
                {
                    Dead = false;
                }

            }

            if (Dead)
            {
                lastDeadType = type;
                GameSettings.Instance.isDead = true;
                GameSettings.Instance.cameraSettings.slowBrakeCamera();
                foreach (ParticleSystem p in fogSystems)
                {
                    p.Stop();
                }
                GameSettings.Instance.playerBody.SendMessage("disableSpeedUp");
                // This restores normal time in case slow motion was running when the player died.
                Time.timeScale = 1;

                if (type != PlayerDeadFall.DeadType.DT_FALL)
                {
                    // The velocity is sent before it is zeroed, so the receiver gets the speed at
                    // the moment of death.
                    GameSettings.Instance.playerBody.SendMessage("playerDied", GameSettings.Instance.playerBody.velocity);
                    GameSettings.Instance.playerBody.velocity = new Vector2(0, 0);
                    // The speed multiplier is kept on both paths so it can be read after the
                    // death.
                    GameSettings.Instance.gameParams.lastGameSpeedMultiplier = GameSettings.Instance.gameParams.gameSpeedMultiplier;
                }
                else // from fall
                {
                    GameSettings.Instance.PlayerDiedOnce = true;
                    // Only a fall death records the died-once flag and the global death count
                    // here.
                    GameSettings.Instance.writeDiedOnce();

                    GameSettings.Instance.gotDeathGlobal();

                    GameSettings.Instance.gameParams.lastGameSpeedMultiplier = GameSettings.Instance.gameParams.gameSpeedMultiplier;
                    GameSettings.Instance.playerBody.SendMessage("playerDiedByFall");

                    fallingDeadActive = true;
                    // Pixels are converted to world units at 100 per unit and then halved. For
                    // example, 1080 pixels give 10.8, then 5.4.
                    screenHeight = Screen.height / 100f;
                    screenHeight *= 0.5f;
                }

                // A load type of 2 is stored in PlayerPrefs before the scene reloads, so it can be
                // read after the load.
                PlayerPrefs.SetInt("LoadType", 2);

                Invoke("showDarkAnim", 1f);
                // Despite its name, the method invoked here reloads the active scene.
                Invoke("showDeathMenu", reloadLevelAfterDeathTime);
                audioControl.fadeOutVolume(1f);

                GameSettings.Instance.fadeOutMusicDeath();

                return true;
            }

            return false;
        }

        void showDarkAnim()
        {
            imageScaller.scaleAlpha(0, 1f, false);
            imageScallerSkull.scaleAlpha(0, 1f, false);
        }

        public void teleportToRandomSpecialLevel(Transform returnPos)
        {
            // This must be set before a death in the special level, because playerIsDead moves the
            // player to this transform.
            currentReturnPos = returnPos;
            LevelPartsCreator creator = GameSettings.Instance.getRandomSpecialLevelCreator();
            currentCreator = creator;
            GameSettings.Instance.mainLevelController.disableLevelController();
            creator.enableLevelController();

            Vector2 teleportPos = creator.getPlayerStartPos();
            creator.gameObject.SetActive(true);
            GameSettings.Instance.playerBody.transform.position = teleportPos;
            isInSpecialLevel = true;
            // The camera keeps its x, jumps to the level's height, and is placed at z -50.
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,
                creator.transform.position.y, -50);
        }

        void showDeathMenu()
        {
            // Physics2D.gravity is global and persists across scene loads, so the default is
            // restored before loading.
            Physics2D.gravity = new Vector2(0, -9.81f);
            SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
        }

        public void reloadScene()
        {
            Physics2D.gravity = new Vector2(0, -9.81f);
            SceneManager.LoadSceneAsync("MidLoading");
        }
    }
}
