/*
 * Represents one unlockable gallery entry whose lock state comes from a PlayerPrefs flag keyed by
 * index. A tap either shows the unlock hint through ExtrasMenu or opens the image through
 * ExtrasShowImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtrasElement : MonoBehaviour {
	public ExtrasShowImage showImage;
	public AudioSource click;
	public ExtrasMenu extras;
	public GameObject lockImage;
	public Image wallpaperMini;
	public int index;
	public string toUnlockText;
	public int status;
	public Text puzzleText;

	void Awake () 
	{
		// This runs in Awake, so a puzzle count of 8 writes the unlock flag before Start reads it.
		// Below 8, only the progress text is set, for example 5/8.
		if (puzzleText) 
		{
			int puzzleCount = PlayerPrefs.GetInt ("PuzzleCount", 0);
			if (puzzleCount == 8) 
			{
				PlayerPrefs.SetInt ("ExtrasElement"+index.ToString (), 1);
			} else 
			{
				puzzleText.text = puzzleCount.ToString () + "/8";
			}
		}
	}

	void Start () 
	{
		status = PlayerPrefs.GetInt ("ExtrasElement"+index.ToString (), 0);
		if (status == 0) 
		{
			lockImage.SetActive (true);
			// Locked entries are dimmed to half brightness and half opacity.
			wallpaperMini.color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
		} else 
		{
			lockImage.SetActive (false);
			wallpaperMini.color = new Color (1, 1, 1, 1);
		}
	}
	
	public void onClick () 
	{
		if (status == 0) 
		{
			extras.showText (toUnlockText);
			click.Play ();
		} 
		else 
		{
			click.Play ();
			showImage.showImage (index);
		}
	}
}
