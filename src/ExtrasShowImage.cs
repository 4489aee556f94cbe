/*
 * Shows a full-size wallpaper or sketch in a viewer panel and saves the displayed picture through
 * ScreenshotManager. showImage and showSketch record which set and index are on screen, and onSave
 * uses that to build the file name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ExtrasShowImage : MonoBehaviour {
	public GameObject showImageObj;
	public GameObject[] sketchSaveObj;

	public Sprite[] textures;
	public Sprite[] texturesSketches;

	public Image currentImage;
	private int currentIndex;
	/// <summary>
	/// 1 for a wallpaper, 2 for a sketch; set by showImage and showSketch and read by onSave.
	/// </summary>
	private int type;

	private const string MediaStoreImagesMediaClass = "android.provider.MediaStore$Images$Media";

	public void showImage (int index) 
	{
		showImageObj.SetActive (true);
		currentImage.sprite = textures [index];

		currentIndex = index;
		type = 1;
		// The save controls are shown for wallpapers and hidden for sketches.
		foreach (GameObject sketch in sketchSaveObj) 
		{
			sketch.SetActive (true);
		}
	}

	public void showSketch (int index) 
	{
		showImageObj.SetActive (true);
		currentImage.sprite = texturesSketches [index];
		currentIndex = index;
		type = 2;
		foreach (GameObject sketch in sketchSaveObj) 
		{
			sketch.SetActive (false);
		}
	}



	public void onReturn () 
	{
		showImageObj.SetActive (false);
	}

	public void onSave () 
	{
		Texture2D tex = currentImage.sprite.texture;	
		// For example, wallpaper 3 gives Scrap_wp_3.png; any type other than 1 uses the sketch
		// prefix.
		string file = "Scrap_"+(type==1?"wp_":"sketch_")+currentIndex.ToString () + ".png";

		SaveImageToGallery (tex, file, "SCRAP");
	}

	private void saveImageIOS (Texture2D tex, string name) 
	{
		ScreenshotManager.SaveImage (tex, name, "Scrap", "png");
	}

	public static void SaveImageToGallery(Texture2D texture2D, string title, string description)
	{
		ScreenshotManager.SaveImage (texture2D, title, "Scrap", "png");
	}
}
