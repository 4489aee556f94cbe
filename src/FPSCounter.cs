/*
 * Counts frames and their summed delta time over each updateInterval, then stores the average
 * frame time and the frame count. OnGUI draws them in the top-left corner on every GUI pass, and
 * the component survives scene loads.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public float updateInterval = 1.0f;

    private float accum = 0;
    // Frame time accumulated over the interval
    private int frames = 0;
    // Frames drawn over the interval
    private float timeleft;
    // Left time for current interval
    private float fps;
    private float msec;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.deltaTime;
        ++frames;

        // Интервал прошел

        if (timeleft <= 0.0)
        {
			fps = frames;
			// Average frame time: 60 frames over 1.0 s gives 1.0 / 60 * 1000 ≈ 16.7 ms. The fps
			// value holds the raw frame count of the interval.
			msec = accum / frames * 1000f;
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
        }
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // Integer division: h = 1080 gives a font size of 43 and a label rect 21 pixels high.
        style.fontSize = h * 2 / 50;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
