/*
 * Plays a cutscene that moves on to the MidLoading scene either after loadTime seconds or when the
 * player taps the skip control, and records that the cutscene was seen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutSceneMenu : MonoBehaviour {
	[Tooltip ("Select the index of cutscene you want")]
	public int cutSceneIndex;
	[Tooltip ("Reference to Skip button Script")]
	public MovingElementMenu skipButton;

	public AudioSource audioAmbient;
	public AudioSource audioClick;

	[Tooltip ("Giving time after loading process")]
	public float loadTime;

	private float timer;
	private float skipBonusTimer;
	private bool skipButtonActive;

	private int sounds;

	void Awake()
	{
		// Keeps the screen awake and restores normal speed, since Time.timeScale is global and
		// carries over from the previous scene.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Time.timeScale = 1.0f;
	}

	// Use this for initialization
	void Start () 
	{
		sounds = PlayerPrefs.GetInt ("SoundEnabled", 1);

		if (sounds == 0) 
		{
			AudioListener.volume = 0.0f;
		} 
		else 
		{
			AudioListener.volume = 1.0f;
		}
	}
	
	public void loadNextScene () 
	{
		// Marks the cutscene as seen under a one-based key, so index 0 writes Intro1. Indices
		// other than 0 to 2 write the flag but load nothing.
		PlayerPrefs.SetInt ("Intro" + (cutSceneIndex + 1).ToString (), 1);
		if (cutSceneIndex == 0) 
		{
			SceneManager.LoadSceneAsync ("MidLoading");
		}
		else if (cutSceneIndex == 1) 
		{
			SceneManager.LoadSceneAsync ("MidLoading");
		} 
		else if (cutSceneIndex == 2) 
		{
			SceneManager.LoadSceneAsync ("MidLoading");
		}
	}

	public void offAudio () 
	{
		AudioListener.volume = 0.0f;
	}

	public void onClick () 
	{
		audioClick.Play ();
		// Mutes after 0.7 s, giving the click sound time to play while the next scene starts
		// loading.
		Invoke ("offAudio", 0.7f);
		loadNextScene ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		timer += Time.deltaTime;
	
		if (timer >= loadTime) 
		{
			// Pushing the timer far below zero stops this branch from firing again on later
			// frames.
			timer = -1000.0f;
			loadNextScene ();
		}

		if (skipButtonActive)
		{
			skipBonusTimer += Time.deltaTime;
			if (skipBonusTimer >= 3.0f)
			{
				skipButton.move ();
				skipButtonActive = false;
			}
		}

		// The first touch calls move on the skip button and opens a 3-second window. Touches
		// during the window do not restart it, and move is called again when the window ends.
		if (Input.touchCount > 0 || Input.GetMouseButton (0))
		{
			if (!skipButtonActive)
			{
				skipButton.move ();
				skipButtonActive = true;
				skipBonusTimer = 0.0f;
			}
		}
	}
}
