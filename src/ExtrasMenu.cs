/*
 * Switches the extras screen between its wallpaper and sketch panels and shows short info messages
 * that hide themselves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtrasMenu : MonoBehaviour {
	public GameObject wallpapers;
	public GameObject sketches;

	public AudioSource click;

	public Text infoText;
	private float timer;

	// Use this for initialization
	void Start () {
	
	}

	public void showText (string text) 
	{
		infoText.enabled = true;
		infoText.text = text;
		// Resetting the timer makes the message last 2 seconds from the latest call, even if one
		// is already showing.
		timer = 0.0f;
	}

	public void playClick () 
	{
		click.Play ();
	}

	public void showWallpapers () 
	{
		click.Play ();
		sketches.SetActive (false);
		wallpapers.SetActive (true);
	}

	public void showSketches () 
	{
		click.Play ();
		sketches.SetActive (true);
		wallpapers.SetActive (false);
	}

	/// <summary>
	/// Counts only while the text is visible and hides it after 2 seconds.
	/// </summary>
	void Update () 
	{
		if (infoText.enabled) 
		{
			timer += Time.deltaTime;
			if (timer >= 2.0f) 
			{
				infoText.enabled = false;
				timer = 0.0f;
			}
		}
	}
}
