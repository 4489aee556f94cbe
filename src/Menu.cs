/*
 * Runs the main menu scene. It picks the world background, camera colour and audio state from
 * PlayerPrefs, then opens one submenu by calling move() on every MovingElementMenu under it. Each
 * submenu (main, levels, credits, extras, options) is a group of MovingElementMenu children
 * collected in Start. A transition moves the main group and one other group together. Each element
 * swaps its home and target when it arrives, so the same pair of calls later sends both groups
 * back. Button handlers share a one-second lockout through lastTimeMove, and the music and sound
 * toggles write PlayerPrefs flags and then reapply them.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Indexed by the zero-based current world, like backgrounds and backgroundsElements. All three
    /// need an entry for every world number that can be stored in "CurrentWorld".
    /// </summary>
    public Color[] worldCamColors;
    public GameObject[] backgrounds;
    public GameObject[] backgroundsElements;
    public AudioSource ambientMenu;

    [Header("Options Menu")]
    public Sprite[] buttonEnabledDisabled;
    public Image musicButton;
    public Image soundsButton;
    /// <summary>
    /// Cached copies of the "MusicEnabled" and "SoundEnabled" flags: flipped by setMusic and
    /// setSounds, and rewritten by setAudioMusic.
    /// </summary>
    private bool musicStatus;
    private bool soundsStatus;

    /// <summary>
    /// The five element arrays are filled in Start from the children of the matching menu objects.
    /// The move and stop methods iterate them, so they must not run before Start.
    /// </summary>
    private MovingElementMenu[] elemsMainMenu;
    public GameObject mainMenuObj;

    private MovingElementMenu[] elemsLevelsMenu;
    public GameObject levelsMenuObj;

    private MovingElementMenu[] elemsCreditsMenu;
    public GameObject creditsMenuObj;

    private MovingElementMenu[] elemsExtrasMenu;
    public GameObject extrasMenuObj;

    private MovingElementMenu[] elemsOptionsMenu;
    public GameObject optionsMenuObj;

    private LevelLoader loader;
    /// <summary>
    /// Time.time of the last accepted transition. Handlers ignore clicks until more than one second
    /// has passed since it.
    /// </summary>
    private float lastTimeMove;

    [Header("General")]
    public string levelToLoad = "TestScene";
    public AudioSource click;
    private float lastTimePlayClick;
    private float lastTimeFromLevelsClick;
    private float lastTimeFromCreditsClick;
    private float lastTimeOptionsClick;
    private float lastTimeExtrasClick;
    private float lastTimeFromExtrasClick;
    private float lastTimeFromOptionsClick;
    private float lastTimeCreditsClick;



    public void resetPrefs()
    {
        // Erases every PlayerPrefs key. Later reads of world, audio flags and progress fall back
        // to their defaults, for example world 1 with music and sound on.
        PlayerPrefs.DeleteAll();
    }

    // Use this for initialization
    void Awake()
    {
        setBackgroundMenu();
        Application.targetFrameRate = 60;
    }
    void Update()
    {
        // In Unity the Android back button also reports as Escape, so it quits the app too.
        if
         (Input.GetKeyDown(KeyCode.Escape))
        {

            Application.Quit();
        }
    }

    public void showTwitter()
    {
        clickSound();
        Application.OpenURL("https://twitter.com/sample_studio");

    }
    public void showFacebook()
    {
        clickSound();
        Application.OpenURL("https://facebook.com/samplestudio");

    }
    public void loadAchivs()
    {
        clickSound();
        AchievementsLeaderboard.instance.OnShowLeaderBoard();
    }

    public void setBackgroundMenu()
    {
        // "CurrentWorld" is one-based and defaults to 1, so subtracting 1 gives the array index.
        // For example, world 2 selects backgrounds[1] and worldCamColors[1].
        int currentWorld = PlayerPrefs.GetInt("CurrentWorld", 1)-1;
        // disable everything first
        foreach (GameObject obj in backgrounds)
        {
            obj.SetActive(false);

        }
        foreach (GameObject obj in backgroundsElements)
        {
            obj.SetActive(false);

        }
        backgrounds[currentWorld].SetActive(true);
        backgroundsElements[currentWorld].SetActive(true);
        Camera.main.backgroundColor = worldCamColors[currentWorld];
    }


    void setAudioMusic()
    {
        // A missing key reads as 1, so music and sound start enabled.
        int soundEnabled = PlayerPrefs.GetInt("SoundEnabled",1);
        int musicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1);
        
        // The ambient track ignores AudioListener.volume, so muting sounds below by setting the
        // volume to 0 leaves music audible. Music is controlled only by pausing.
        ambientMenu.ignoreListenerVolume= true;

        if (musicEnabled == 0)
        {
            // Pause and UnPause keep the playback position, so re-enabling music resumes where it
            // stopped.
            ambientMenu.Pause();

        }
        else
        {
            ambientMenu.UnPause();
        }


       

        if (soundEnabled == 0)
        {
            AudioListener.volume = 0;
        }
        else
        {
            AudioListener.volume = 1;
        }
       
        //sound change pic
        if (soundEnabled == 1)
        {
            soundsStatus = true;
            soundsButton.sprite = buttonEnabledDisabled[0];
        }
        else
        {
            soundsButton.sprite = buttonEnabledDisabled[1];
            soundsStatus = false;
        }
        // ambient changer
        if (musicEnabled == 1)
        {
            musicStatus = true;
            musicButton.sprite = buttonEnabledDisabled[0];
        }
        else
        {
            musicStatus = false;
            musicButton.sprite = buttonEnabledDisabled[1];
        }
    }

    void Start()
    {
        setAudioMusic();
        // Elements in position mode advance on Time.deltaTime, so a time scale left at 0 would
        // freeze every menu transition.
        Time.timeScale = 1;
        // get all moving menus
        elemsMainMenu = mainMenuObj.GetComponentsInChildren<MovingElementMenu>();
        elemsLevelsMenu= levelsMenuObj.GetComponentsInChildren<MovingElementMenu>();
        elemsCreditsMenu= creditsMenuObj.GetComponentsInChildren<MovingElementMenu>();
        elemsExtrasMenu= extrasMenuObj.GetComponentsInChildren<MovingElementMenu>();
        elemsOptionsMenu = optionsMenuObj.GetComponentsInChildren<MovingElementMenu>();
       
        // "MainMenuStart" chooses the submenu to open: 0 main, 1 credits, 2 extras, 3 options, and
        // any other value the levels menu.
        int startLevel = PlayerPrefs.GetInt("MainMenuStart",0);
        // Every group is stopped first, so only the group chosen below ends up flagged as moving.
        stopLevels();
        stopCredits();
        stopExtras();
        stopOptions();
        stopMainMenu();

        if (startLevel == 0)
        {
           
            moveMainMenu();
        }
        else if (startLevel == 1)// credits
        {
            moveCredits();
        }
        else if (startLevel == 2) // extras
        {
            moveExtras();
        }
        else if (startLevel == 3) // options
        {
            moveOptions();
        }
        else
        {
           
            moveLevels();
        }
        // Resetting the key to 0 makes the next visit open the main menu unless something sets it
        // again before then.
        PlayerPrefs.SetInt("MainMenuStart", 0);
        
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("MainMenuStart", 0);
    }

    /// <summary>
    /// Flips the cached flag, updates the button and stores the flag. setAudioMusic then rereads
    /// the stored value, so playback, picture and cache all match PlayerPrefs.
    /// </summary>
    public void setMusic()
    {
        clickSound();
        musicStatus = !musicStatus;
        if (musicStatus == true)
        {
            musicButton.sprite = buttonEnabledDisabled[0];
            PlayerPrefs.SetInt("MusicEnabled", 1);
        }
        else
        {
            musicButton.sprite = buttonEnabledDisabled[1];
            PlayerPrefs.SetInt("MusicEnabled", 0);
        }
        setAudioMusic();
    }

    public void setSounds()
    {
        clickSound();
        soundsStatus = !soundsStatus;
        if (soundsStatus == true)
        {
            soundsButton.sprite = buttonEnabledDisabled[0];
            PlayerPrefs.SetInt("SoundEnabled", 1);
        }
        else
        {
            soundsButton.sprite = buttonEnabledDisabled[1];
            PlayerPrefs.SetInt("SoundEnabled", 0);
        }
        setAudioMusic();
    }
    void moveOptions()
    {
        // Starts every element of the group. Each element swaps its ends on arrival, so repeated
        // calls alternate between showing and hiding the group.
        foreach (MovingElementMenu elem in elemsOptionsMenu)
        {
            elem.move();
        }
    }
    void stopOptions()
    {
        // stop only clears each element's moving flag. The elements stay where they are.
        foreach (MovingElementMenu elem in elemsOptionsMenu)
        {
            elem.stop();
        }
    }

    void moveExtras()
    {
        foreach (MovingElementMenu elem in elemsExtrasMenu)
        {
            elem.move();
        }
    }
    void stopExtras()
    {
        foreach (MovingElementMenu elem in elemsExtrasMenu)
        {
            elem.stop();
        }
    }

    void moveLevels()
    {
        

        foreach (MovingElementMenu elem in elemsLevelsMenu)
        {
            elem.move();
        }
    }
    void stopLevels()
    {
        foreach (MovingElementMenu elem in elemsLevelsMenu)
        {
            elem.stop();
        }
    }


    void moveCredits()
    {
        foreach (MovingElementMenu elem in elemsCreditsMenu)
        {
            elem.move();
        }
    }

    void stopCredits()
    {
        foreach (MovingElementMenu elem in elemsCreditsMenu)
        {
            elem.stop();
        }
    }
    void moveMainMenu()
    {
        foreach (MovingElementMenu elem in elemsMainMenu)
        {
            elem.move();
        }
    }

    public bool mainMenuStop()
    {
        // True only when no main-menu element is mid-move. It is also true for an empty group.
        foreach (MovingElementMenu elem in elemsMainMenu)
        {
            if(elem.isElemMoving())
            {
                return false;
            }
        }
        return true;
    }
    void stopMainMenu()
    {
        foreach (MovingElementMenu elem in elemsMainMenu)
        {
            elem.stop();
        }
    }

    public void clickSound()
    {
        click.Play();
    }

    public void onPlayClick()
    {
        // For example, after a transition at 5.0 s, a click at 5.6 is ignored and one at 6.1 is
        // accepted. lastTimeMove starts at 0, so clicks in the game's first second are ignored
        // too.
        if (Time.time - lastTimeMove > 1)
        {
            if (mainMenuStop())
            {
                lastTimeMove = Time.time;
                // Both groups start in the same frame. The main menu slides off toward its swapped
                // target while the levels group slides in.
                moveMainMenu();
                moveLevels();
            }
        }

    }
    public void onBackFromLevelsClick()
    {
        // Back handlers rely only on the lockout, not on mainMenuStop. They make the same two move
        // calls as the forward handler, because each element's target now points back.
        if (Time.time - lastTimeMove > 1)
        {
            lastTimeMove = Time.time;
            moveMainMenu();
            moveLevels();
        }

    }
    public void onBackFromCreditsClick()
    {
        if (Time.time - lastTimeMove > 1)
        {
            lastTimeMove = Time.time;
            moveMainMenu();
            moveCredits();
        }
    }
    public void onOptionsClick()
    {
        if (Time.time - lastTimeMove > 1)
        {
            if (mainMenuStop())
            {
                lastTimeMove = Time.time;
                moveMainMenu();
                moveOptions();
            }
        }
    }
    public void onExtrasClick()
    {
        if (Time.time - lastTimeMove > 1)
        {
            if (mainMenuStop())
            {
                lastTimeMove = Time.time;
                moveExtras();
                moveMainMenu();
            }
                
        }
    }
    public void onBackFromExtrasClick()
    {
        if (Time.time - lastTimeMove > 1)
        {
            lastTimeMove = Time.time;
            moveExtras();
            moveMainMenu();
        }
    }
    public void onBackFromOptionsClick()
    {
        if (Time.time - lastTimeMove > 1)
        {
            lastTimeMove = Time.time;
            moveMainMenu();
            moveOptions();
        }
    }
    public void onCreditsClick()
    {
        if (Time.time - lastTimeMove > 1) {
            if (mainMenuStop())
            {
                lastTimeMove = Time.time;
                moveMainMenu();
                moveCredits();
            }
        }
    }
}
