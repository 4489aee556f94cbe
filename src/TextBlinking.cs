/*
 * Fades its Image's alpha back and forth. If resetTimeScale is set, it also restores normal time
 * and asynchronously loads the level scene built from "CurrentWorld" and "CurrentLevel". For
 * example, world 2 and level 5 give "World2_Level5".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TextBlinking : MonoBehaviour {

    Image image;
    public bool resetTimeScale;

    // Use this for initialization
    void Awake () {
        image = GetComponent<Image>();
        if (resetTimeScale)
        {
            Time.timeScale = 1;
            int level = PlayerPrefs.GetInt("CurrentLevel",1);
            int world = PlayerPrefs.GetInt("CurrentWorld",1);
            SceneManager.LoadSceneAsync("World" + world + "_Level" + level);
            return;
        }
    }

    void OnEnable()
    {
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update () {
        // PingPong takes alpha from 0 to 1 and back every 2 seconds of Time.time. With a time
        // scale of 0 the blinking freezes.
        float a = Mathf.PingPong(Time.time, 1);
        image.color = new Color(1, 1, 1, a);
    }

}
