/*
 * One level button. It shows up to three stars, enables or disables its button, and when clicked
 * stores its level index and loads its scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MiddleSceneElement : MonoBehaviour
{
    
    public GameObject[] stars;
    public Button button;
    public string levelName;
    public int status; // 2-currentlevel 1-unlocked 0-locked
    public int levelIndex;

    public void onClick()
    {
        // TextBlinking reads "CurrentLevel" together with "CurrentWorld" to build the name of the
        // level scene to reload.
        PlayerPrefs.SetInt("CurrentLevel", levelIndex);
        SceneManager.LoadScene(levelName);
    }

   

    public void setStatus(int starsActive, bool imageActive, int status_)
    {
        status = status_;

        // stars needs at least three entries. All three are hidden first, then the first
        // starsActive are shown, so starsActive must be 0 to 3. For example, 2 shows stars[0] and
        // stars[1].
        for(int i=0;i<3;i++)
        {
            stars[i].SetActive(false);
        }

        for(int i=0;i< starsActive;i++)
        {
            stars[i].SetActive(true);
        }
        if (imageActive)
        {
            button.interactable = true;
        }
        else
        {
            button.interactable = false;
        }
    }
}
