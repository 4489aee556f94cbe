/*
 * Runs a carousel of worlds on top of MoveablePanels. Three panel slots (previous, current, next)
 * each show one WorldElement, and currentWorld wraps around the worlds array. Start loads each
 * world's progress from the PlayerPrefs keys that MiddleSceneController writes, then fills the
 * three slots. moveToNext and moveToPrev change the index when a slide begins. updateOnMoveEnd,
 * which the base class calls after rotating its slot references, refills the two side slots for
 * the new index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Per-world data shown by a panel slot: the object parented into the slot, the scene that onPlay
/// loads, and progress counters filled in by MenuPanelController.Start.
/// </summary>
[System.Serializable]
public class WorldElement
{
    public GameObject worldObj;
    public string worldScene;
    public int collectedStars;
    public int maxStars;
    public int finishedLevels;
    public int levelsCount;
    public Sprite worldBackground;
    public Sprite starCollected;

    public bool isLocked;
}
public class MenuPanelController : MoveablePanels
{

    public WorldElement[] worlds; // list of all present worlds
    public int currentWorld = 0;

    MenuPanelElement prev;
    MenuPanelElement next;
    MenuPanelElement current;

    // Use this for initialization
    void Start () {
        // Must run before any slide: it records the slot spacing from nextPanel's starting
        // position.
        StartPanels();

        // The selected world is stored zero-based under its own key, unlike the one-based
        // "CurrentWorld".
        currentWorld= PlayerPrefs.GetInt("Kite_WorldMenuSelectedWorld", 0);

        // The loop is one-based so that worlds[0] reads the "World1..." keys, matching the world
        // number MiddleSceneController uses.
        for (int i = 1; i <= worlds.Length; i ++)
        {
            worlds[i-1].collectedStars = PlayerPrefs.GetInt("World"+i+"CollectedStars",0);
            worlds[i - 1].levelsCount = PlayerPrefs.GetInt("World" + i + "LevelsCount", 0);
            // Three stars per level. For example, 8 levels gives maxStars 24. A world whose level
            // scene has never run reads 0 levels and 0 stars.
            worlds[i - 1].maxStars = worlds[i - 1].levelsCount * 3;
            worlds[i - 1].finishedLevels = PlayerPrefs.GetInt("World" + i + "FinishedLevels", 0);
        }

        // set current worlds 
         prev= prevPanel.GetComponent<MenuPanelElement>();
         next = nextPanel.GetComponent<MenuPanelElement>();
         current = currentPanel.GetComponent<MenuPanelElement>();

        setCurrentWorld();
       
        // Wrap-around: with 4 worlds and currentWorld 0, prev shows worlds[3]. With currentWorld
        // 3, next shows worlds[0].
        if(currentWorld==0)
        {
            prev.setElement(worlds[worlds.Length -1]);
        }
        else
        {
            prev.setElement(worlds[currentWorld - 1]);
        }
       

        if (currentWorld == worlds.Length - 1)
        {
            next.setElement(worlds[0]);
        }
        else
        {
            next.setElement(worlds[currentWorld + 1]);
        }

    }

     void setCurrentWorld()
    {
        current.setElement(worlds[currentWorld]);
    }

    

    public override void moveToNext()
    {
        // The base class starts the slide. The index changes at once, while the slot references
        // only rotate when the slide ends.
        base.moveToNext();
        currentWorld++;
        if (currentWorld == worlds.Length)
        {
            currentWorld = 0;
        }
    }

    public override void moveToPrev()
    {
        base.moveToPrev();
        currentWorld--;
        if (currentWorld < 0)
        {
            currentWorld = worlds.Length - 1;
        }
    }

    public override void updateOnMoveEnd()
    {
        base.updateOnMoveEnd();
         // The base class has rotated the slot references, so they are fetched again. The new
         // current slot already shows the right world, because it was the side slot that slid in.
         prev = prevPanel.GetComponent<MenuPanelElement>();
         next = nextPanel.GetComponent<MenuPanelElement>();
         current = currentPanel.GetComponent<MenuPanelElement>();

        // For example, with 3 worlds and currentWorld 2, worldPrev is 1 and worldNext wraps from 3
        // to 0. Only the recycled far slot actually shows a new world.
        int worldPrev = currentWorld - 1;
        

        if (worldPrev < 0)
        {
            worldPrev = worlds.Length - 1;
        }
        else if (worldPrev > worlds.Length - 1) // if reach max world then roll from 0
        {
            worldPrev = 0;
        }

        prev.setElement(worlds[worldPrev]);


        int worldNext = currentWorld + 1;
        

        if (worldNext < 0)
        {
            worldNext = worlds.Length - 1;
        }
        else if (worldNext > worlds.Length - 1) // if reach max world then roll from 0
        {
            worldNext = 0;
        }

        next.setElement(worlds[worldNext]);

       
    }

 



}
