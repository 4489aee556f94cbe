/*
 * Runs the pause and end-of-level overlay. setType chooses the title and main button, and
 * OnShowMenu fills three achievement rows from GameSettings. Update then reveals earned rows with
 * particles and sound. The menu, next-level and restart actions each ignore repeat clicks, slow
 * Time.timeScale to 0.01, fade the overlay and then Invoke the scene change.
 */
using UnityEngine;
using mivoza;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace mivoza
{
    public class InGameMenu : MonoBehaviour 
{

	public string returnMenuScene;

	
	public GameObject loadingText;

	public ScaleImageAlpha scaleAlpha;

	public AudioSource[] achivSound;

	public enum MenuType
	{
		MT_PAUSE,
		MT_ENDLEVEL
	}

	public Text menuTitle;
	public Text bonusMenuText;
	public Image mainButton;
	public Sprite pauseSprite;
	public Sprite endLevelSprite;

	public Text[] achievementsTexts;
	public ScaleImageAlpha[] achievementsActive;
	public GameObject[] achivObjects;

	public MenuType type;

	public GameObject[] particleEffects;

	private int[] animDots;
	private bool animEnabled;

	private bool soundsEnabled;

	private float timer;
	private int currentIndex; 

	public AudioSource clickSound;

	
	public void playClick()
	{
		if (soundsEnabled)
		{
			clickSound.Play();
		}
	}

	void Awake()
	{

		soundsEnabled = PlayerPrefs.GetInt("SoundEnabled",1) == 1 ? true : false;
				
		animDots = new int[3];
		animEnabled = false;
		currentIndex = 0;

		// Click and achievement sounds ignore AudioListener.volume, so they still play after the
		// listener is muted; the click also ignores listener pause.
		clickSound.ignoreListenerVolume = true;
		clickSound.ignoreListenerPause = true;

		foreach(AudioSource audio in achivSound)
		{
			audio.ignoreListenerVolume = true;
		}

		int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);
		// On level 11 the achievement rows are hidden and a faint bonus text shows instead;
		// OnShowMenu with effects makes that text fully opaque.
		if (currentLevel == 11)
		{
			for (int i=0; i<3; i++)
				achivObjects[i].SetActive(false);
			bonusMenuText.gameObject.SetActive(true);
			bonusMenuText.color = new Color(1,1,1,0.2f);
		} else bonusMenuText.gameObject.SetActive(false);


	}

	public void setType(MenuType type_)
	{
		this.type = type_;
		switch(type)
		{
			case MenuType.MT_ENDLEVEL:
			mainButton.sprite = endLevelSprite;
			menuTitle.text = "LEVEL " + PlayerPrefs.GetInt("CurrentLevel",1).ToString();
			break;
			
			case MenuType.MT_PAUSE:
			mainButton.sprite = pauseSprite;
			menuTitle.text = "PAUSE";
			break;

		}
	}

	public void OnShowMenu(bool showEffects = false)
	{

		GameSettings gameSettings = GameSettings.Instance;
		
		for (int i=0; i < 3; i++)
		 {
		 	achievementsActive[i].gameObject.SetActive(false);
		 }

		if (showEffects)
		{
			bonusMenuText.color = new Color(1,1,1,1f);
		}

		for (int i=0; i < 3; i++)
		 {

		 	achievementsTexts[i].text = gameSettings.gameParams.achievements[i].achievText;
	
			
			int value = gameSettings.gameParams.achievements[i].value; 
		 	// Values 0 and 1 set the row at once, shown only for 1. A value of 2 or more is
		 	// revealed by Update only when showEffects is true; otherwise that row stays hidden.
		 	if (value < 2)
		 	{
		 		achievementsActive[i].gameObject.SetActive(value == 0 ? false : true);
				
				achievementsActive[i].instantEnd();
		 		animDots[i] = 0;
		 	} else 
		 	{

		 		if (showEffects)
				{
					animDots[i] = 1; 
				  	
					animEnabled = true;

				}
		 	}

		  

		 }


		 // Restarts the reveal clock and the reveal from the first row.
		 timer = 0f;
		 currentIndex = 0;
	}
	
	void Update()
	{

		 if (animEnabled)
		 {
		 	// Unscaled time keeps the reveal running while timeScale is slowed or zero.
		 	timer += Time.unscaledDeltaTime;
		 	
		 	// Each animated row fires once, on the frame its one-second slot passes 0.5 s.
		 	if (timer > 0.5f && timer - Time.unscaledDeltaTime <= 0.5f)
		 	{

		 		if (animDots[currentIndex]!=0)
		 		{
		 			particleEffects[currentIndex].SetActive(true);
		 			achivSound[currentIndex].Play();
		 			achievementsActive[currentIndex].gameObject.SetActive(true);


					achievementsActive[currentIndex].scaleAlpha(0f, 1f);

		 		}

		 	}

		 	// Rows with nothing to animate are passed one per frame, while an animated row holds a
		 	// one-second slot. Example: values 1, 2, 2 pass row 0 at once, reveal row 1 at 0.5 s
		 	// and row 2 about 1 s later.
		 	if (timer>=1f || animDots[currentIndex] == 0)
		 	{
		 		timer = 0;
		 		currentIndex++;
		 		
		 		if (currentIndex >= 3)
		 		{
		 			timer = 0;
		 			animEnabled = false;
		 		}
		 	}



		 }
	}

	public void OnDisableMenu()
	{
		for (int i=0; i<3; i++)
		{
			achievementsActive[i].gameObject.SetActive(false);
		}
	}
	
	
	private bool returned;

	public void returnToMenu()
	{
		if (returned)
			return;
		PlayerPrefs.SetInt("LoadType",1);
		returned = true;
		// Invoke follows scaled time, so at 0.01 the 0.025 s delay lasts about 2.5 s of real time.
		Time.timeScale = (0.01f);
		PlayerPrefs.SetInt("MainMenuStart",4);

		GameSettings.Instance.stopMusic();

		animEnabled = false; 
		for (int i=0; i<3; i++)
		{
			particleEffects[i].SetActive(false);
		}

		// Muting the listener silences every source except those set in Awake to ignore its
		// volume.
		AudioListener.volume = 0;

		scaleAlpha.scaleAlpha(0f, 1f);
		
		Invoke("loadMenu",0.025f);
		
	}

	private void loadMenu()
	{
		GameSettings.Instance.pauseGame();

		
		AudioListener.volume = 0;
		SceneManager.LoadScene(returnMenuScene);
	}


	private bool loadingNextLvl;
	private void loadNextLev()
	{
		int world = PlayerPrefs.GetInt("CurrentWorld",1);
		int level = PlayerPrefs.GetInt("CurrentLevel",1);
		
		// These two levels load the menu scene instead of asking GameSettings for the next level.
		if (world == 3 && level == 10 || 
			world == 3 && level == 11)
		{
			loadMenu();
			return;
		}

		GameSettings.Instance.loadNextLevel();

	}



	public void returnToGame()
	{
		// Only the end-level menu's button moves on; in pause mode it hands back to
		// GameSettings.pauseGame.
		if (type == MenuType.MT_PAUSE)
		{
			GameSettings.Instance.pauseGame();
		} else
		{
			if (loadingNextLvl)
				return;
			loadingNextLvl = true;
			
			Time.timeScale = (0.01f);
			scaleAlpha.scaleAlpha(0f, 1f);
			
			animEnabled = false; 
			for (int i=0; i<3; i++)
				particleEffects[i].SetActive(false);

			Invoke("loadNextLev",0.03f);
					
		}
	}

	private bool restartingLvl;
	public void restartLevel()
	{
		if (restartingLvl)
			return;
		restartingLvl = true;
		Time.timeScale = (0.01f);

		animEnabled = false; 
		for (int i=0; i<3; i++)
		{
			particleEffects[i].SetActive(false);
		}
		scaleAlpha.scaleAlpha(0f, 1f);
		
		int world =  PlayerPrefs.GetInt("CurrentWorld",1);
		int level = PlayerPrefs.GetInt("CurrentLevel",1);

		string pref = "World" + world.ToString() + "_Level" + level.ToString() + "_CurrentCheckpoint";
		// Resets this level's stored checkpoint to 0 before the scene reloads, about 3 s of real
		// time later at the slowed timeScale.
		PlayerPrefs.SetInt(pref,0);

		PlayerPrefs.SetInt("LoadType",1);
		Invoke("reloadSceneCurrent",0.03f);
	}

	private void showLoading()
	{

	}

	private void reloadSceneCurrent()
	{
		GameController.Instance.reloadScene();
	}


}
}
