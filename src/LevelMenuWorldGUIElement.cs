/*
 * Shows one world's menu state by swapping the sprite on this object's UI Image to match a given
 * WorldStatus.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelMenuWorldGUIElement : MonoBehaviour {

	public enum WorldStatus
	{
		WS_SELECTED,
		WS_AVAILABLE,
		WS_LOCKED
	};
	public WorldStatus status;

	public Sprite levelActive;
	public Sprite levelLocked;		
	public Sprite levelUnlocked;

	private UnityEngine.UI.Image image;
	// Use this for initialization
	void Awake ()
	{
		// Cached here, so setStatus works only after Awake has run.
		image = GetComponent<Image>();
	}

	public void setStatus(WorldStatus stat)
	{
		// Each status maps to one of the three sprite fields.
		switch(stat)
		{
		case WorldStatus.WS_AVAILABLE : 
			image.sprite = levelUnlocked;
			break;
		case WorldStatus.WS_LOCKED : 
			image.sprite = levelLocked;
			break;
		case WorldStatus.WS_SELECTED : 
			image.sprite = levelActive;
			break;

		}
	}
}
