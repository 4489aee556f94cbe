/*
 * Death-screen panel. When it is enabled it shows the run's distance and collected pots. Its
 * buttons go back to the menu scene, reload the current scene, or revive the player and hide the
 * panel.
 */
using UnityEngine;
using mivoza;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class InGameDeathMenu : MonoBehaviour 
{

	public PlayerController player;

	public Text collectedFlasks;
	public Text distance;
	public Text morivationText; 

	public string menuScene = "Menu";

	
	public void returnToMenu()
	{

		SceneManager.LoadScene (menuScene);
		
	}

	void OnEnable()
	{

		// Values are read each time the panel is enabled, so reopening it after a revive shows the
		// current numbers.
		int meters = player.currentDistance;
		int flasks = GameSettings.Instance.CollectedElementsType0;


		distance.text = "<color=#ffffffff>DISTANCE: </color>" + meters.ToString() + " METRES";
		collectedFlasks.text = "<color=#ffffffff>COLLECTED POTS: </color>" + flasks;

	}


	public void revivePlayer()
	{

		// Death flags are cleared and the saved speed multiplier is restored before
		// GameSettings.revivePlayer runs.
		GameSettings.Instance.isDead = false;
		GameController.Instance.fallingDeadActive = false;
		GameSettings.Instance.gameParams.gameSpeedMultiplier = GameSettings.Instance.gameParams.lastGameSpeedMultiplier;

		GameSettings.Instance.revivePlayer();

		this.gameObject.SetActive(false);

		AudioListener.volume = GameSettings.Instance.audioVolume;

	}



	public void restartLevel()
	{

		GameController.Instance.reloadScene();

	}

}
