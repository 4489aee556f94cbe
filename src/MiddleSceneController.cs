/*
 * Sets up a world's level-select scene. It stores this world as "CurrentWorld", gives every
 * non-null level button the same state, and writes the world's summary counters that
 * MenuPanelController reads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MiddleSceneController : MonoBehaviour {

    public MiddleSceneElement[] elements;
    public int world;

    // Use this for initialization
    void Start () {
       
        int starCount = 0;
        int unlockedLevels = 0;
        PlayerPrefs.SetInt("CurrentWorld", world);
        for(int i=0;i<elements.Length;i++)
        {
            if(elements[i]!=null)
            {
               

                // Each element gets zero stars, an interactable button and status 1.
                elements[i].setStatus(0, true, 1);
               

            }
        }

        PlayerPrefs.SetInt("World"+world+"CollectedStars", starCount);
        // The level count uses elements.Length, so null entries are still counted even though they
        // were skipped above.
        PlayerPrefs.SetInt("World" + world + "LevelsCount", elements.Length );
        PlayerPrefs.SetInt("World" + world + "FinishedLevels", unlockedLevels);
      
    }

    public void Quit()
    {
        Application.Quit();
    }

   
}
