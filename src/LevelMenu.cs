/*
 * Drives the world and level select menu from PlayerPrefs. Start restores the stored world, and
 * setWorld colours the four world buttons and that world's level buttons. It reads keys
 * MenuSelectedLevelStatusW{world}L{level}, where 0 is locked, 1 is available and higher is
 * finished, plus a Dots key for each level. selectLevel fades the menu out, and after 1 s
 * loadLevel records the choice and loads a cutscene or the level scene. Level and World only
 * forward state to their GUI elements.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

[Serializable]
public class Level : System.Object
{

	private LevelStatus levelStatus;
	public LevelMenuGUIElement levelGUI;

	public void clicked()
	{

		levelGUI.clicked();

	}

	public bool isUnlocked()
	{

		return levelGUI.isUnlocked();

	}


	public void setAsActive()
	{
		
		levelGUI.setStatus( LevelStatus.LS_AVAILABLE);

	}


	public void setAsFinished()
	{
		
		levelGUI.setStatus(LevelStatus.LS_FINISHED);

	}


	public void setAsLocked()
	{
		
		levelGUI.setStatus(LevelStatus.LS_OFF);


	}

	public void setDotsLevel(int levelDots)
	{

		levelGUI.setDotLevel(levelDots);
	
	}



}

/// <summary>
/// Groups a world button with its level entries and bonus entry; isLocked gates selectWorld.
/// </summary>
[Serializable]
public class World : System.Object
{
	
	public Level[] levels;
	
	public Level bonusLevel;

	public string	worldName;

	public LevelMenuWorldGUIElement worldGUI;
	
	public bool 	isLocked;

	
	public void setAsActive()
	{

		worldGUI.setStatus(LevelMenuWorldGUIElement.WorldStatus.WS_SELECTED);

	}

	public void setAsInactive()
	{

		worldGUI.setStatus(LevelMenuWorldGUIElement.WorldStatus.WS_AVAILABLE);

	}

	public void setAsLocked()
	{
		worldGUI.setStatus(LevelMenuWorldGUIElement.WorldStatus.WS_LOCKED);
		isLocked = true;
	}
}

[Serializable]
public class LevelMenu : MonoBehaviour
{

	public Menu mainMenu;

	public World[] worlds;

	public Text 	worldName;
	/// <summary>
	/// Zero-based index into worlds, while the CurrentWorld pref holds the same world one-based.
	/// </summary>
	private int 	currentWorld;

	public string	gameplayLevelName;

	public Image helperLine;

	public ScaleImageAlpha scaleAlpha;

	public GameObject scaleLoading;

	public GlobalAudioController audioControl;

	public ScaleImageAlpha newWorldSoonInfo;
	private float lastTimeNewWorldInfo;


	private int level;

	/// <summary>
	/// Set when a level is picked and not cleared in this class, so later picks are ignored from
	/// then on.
	/// </summary>
	private bool isLoading;

	public ScaleImageAlpha bonusLevelInfo;
	private float lastTimeBonusLevelInfo;
	
	private void 	setWorld()
	{
		
		// Walks exactly four worlds, so worlds needs at least four entries. The current world is
		// always unlocked; the others unlock when MenuSelectedWorldStatus{n} is nonzero.
		for (int i=0; i<4; i++)
		{
			if (i==currentWorld)
			{
				worlds[i].isLocked = false;
				worlds[i].setAsActive();
				worldName.text = worlds[i].worldName;
				
			} else 
			{
				int status 	= PlayerPrefs.GetInt("MenuSelectedWorldStatus" + (i+1).ToString(),0);
				if (status == 0)
				{
					worlds[i].setAsLocked();
				}
				else
				{
					worlds[i].isLocked = false;
					worlds[i].setAsInactive();
				}
			}
			
		}
		
		World tmpWorld = worlds[currentWorld];

		int tmpStatus 	= 0;

		int tmpStatusDots = 0;

		// Level 1 of the current world is stored as at least available, so a fresh world opens
		// with its first level playable.
		int tmpLevel1Menu = PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L1",0);
		if (tmpLevel1Menu == 0)
		{
			PlayerPrefs.SetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L1",1);
		}

		// Stops before the last entry of levels; the bonus button is set separately below from
		// bonusLevel and the L11 key.
		for (int j=0; j<tmpWorld.levels.Length-1; j++)
		{
			tmpStatus	 	= PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L" + (j+1).ToString(),0);
			tmpStatusDots	= PlayerPrefs.GetInt("MenuSelectedLevelW" + (currentWorld+1).ToString() + "L" + (j+1).ToString() + "Dots",0);
			if (tmpStatus==0)
			{	
				tmpWorld.levels[j].setAsLocked();

			} else if (tmpStatus == 1)
			{
				tmpWorld.levels[j].setAsActive();

			} else 
			{
				tmpWorld.levels[j].setAsFinished();
			}

			tmpWorld.levels[j].setDotsLevel(tmpStatusDots);

			// Index 6 is level 7: the helper line is drawn bright when that level is available or
			// finished, and dimmed when it is locked.
			if (j == 6)
			{
				if (tmpWorld.levels[j].isUnlocked())
				{
					helperLine.color = new Color(1,1,1,1);
				} else if (!tmpWorld.levels[j].isUnlocked())
				{
					helperLine.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}


		tmpStatus = PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L11",0);
		if (tmpStatus == 0)
		{	
			tmpWorld.bonusLevel.setAsLocked();
			
		} else if ( tmpStatus == 1)
		{
			tmpWorld.bonusLevel.setAsActive();
			
		} else 
		{
			tmpWorld.bonusLevel.setAsFinished();
		}


	}




	
	void Start()
	{
		

		PlayerPrefs.SetInt("MenuSelectedWorldStatus1",1);
		
		
		
		// World 1 is stored as unlocked on every start; CurrentWorld defaults to 1, which gives
		// index 0.
		currentWorld = PlayerPrefs.GetInt("CurrentWorld",1)-1;
		setWorld();
		
	}

	private void rescalAlpha()
	{
		if (!newWorldSoonInfo.targetAlpaReached(0))
		newWorldSoonInfo.scaleAlpha(1f, 0);
	}

	private void rescalAlphaBonus()
	{
		if (!bonusLevelInfo.targetAlpaReached(0))
		bonusLevelInfo.scaleAlpha(1f, 0);
	}
	
	public void selectWorld(int worldID)
	{
		if (worlds[worldID-1].isLocked)
			return;
		if (currentWorld==worldID-1)
			return;

		// Once unlocked, world 4 never becomes current. Clicking it only shows the info panel for
		// 2.5 s, at most once every 3 s, after hiding the bonus info.
		if (worldID == 4 && Time.time - lastTimeNewWorldInfo > 3f)
		{
			lastTimeNewWorldInfo = Time.time;
			bonusLevelInfo.instantHide();
			newWorldSoonInfo.scaleAlpha(0f, 1f);
			Invoke("rescalAlpha", 2.5f);
		
		} else if (worldID < 4)
		{
			currentWorld 	= worldID - 1;
			PlayerPrefs.SetInt("CurrentWorld",worldID);
			
			setWorld();
			mainMenu.setBackgroundMenu();
		}

	}
	
	public void selectLevel(int level_)
	{
		World		tmpWorld = worlds[currentWorld];
		
		if (tmpWorld.levels[level_-1].isUnlocked() && !isLoading)
		{
			isLoading = true;
			scaleAlpha.scaleAlpha(0,1f);
			 level =level_;
			
			tmpWorld.levels[level_-1].clicked();
			// loadLevel runs at 1 s and the loading indicator appears at 1.3 s; both delays follow
			// Time.timeScale.
			Invoke("showLoading", 1.3f);
			Invoke("loadLevel",1f);
			
			audioControl.fadeOutVolume(1.0f);
			
		} else if (!tmpWorld.levels[level_-1].isUnlocked() && !isLoading && level_ == 11 && Time.time - lastTimeBonusLevelInfo > 3f ) 
		{
			// Reached only for a locked level 11: its info panel shows instead, at most once every
			// 3 s, and fades after 2.5 s.
			lastTimeBonusLevelInfo = Time.time;
			newWorldSoonInfo.instantHide();
			bonusLevelInfo.scaleAlpha(0f, 1f);
			Invoke("rescalAlphaBonus", 2.5f);	
		}

	}

	

	private void showLoading()
	{
		
		scaleLoading.SetActive(true);	

	}
	
	/// <summary>
	/// Marks the first locked regular level of the current world as finished with three dots, then
	/// stops. Example: on a fresh world L1 is first stored as 1, so the loop passes it and L2
	/// becomes finished. If none is locked, only the bonus button is refreshed.
	/// </summary>
	public void unlockNextLevel()
	{
		World tmpWorld = worlds[currentWorld];
		
		//find next locked level and mark it as finished
		int tmpStatus = 0;
		int tmpDots = 0;

		int tmpLevel1Menu = PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L1",0);
		if (tmpLevel1Menu == 0)
		{
			PlayerPrefs.SetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L1",1);
		}
		

		for (int j=0; j<tmpWorld.levels.Length-1; j++)
		{
			tmpStatus	= PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L" + (j+1).ToString(),0);
			tmpDots	= PlayerPrefs.GetInt("MenuSelectedLevelW" + (currentWorld+1).ToString() + "L" + (j+1).ToString() + "Dots",0);
			if (tmpStatus==0)
			{	
				PlayerPrefs.SetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L" + (j+1).ToString(),2);
				tmpWorld.levels[j].setAsFinished();
				

				PlayerPrefs.SetInt("MenuSelectedLevelW" + (currentWorld+1).ToString() + "L" + (j+1).ToString() + "Dots",3);
				tmpWorld.levels[j].setDotsLevel(3);
				return;
			}
		}


		tmpStatus 	= PlayerPrefs.GetInt("MenuSelectedLevelStatusW" + (currentWorld+1).ToString() + "L11",0);
		if (tmpStatus == 0)
		{	
			tmpWorld.bonusLevel.setAsLocked();
			
		} else if ( tmpStatus == 1)
		{
			tmpWorld.bonusLevel.setAsActive();
			
		} else 
		{
			tmpWorld.bonusLevel.setAsFinished();
		}

	}
	
	/// <summary>
	/// Clears the DiedOnce flag of the level named by the CurrentWorld and CurrentLevel prefs, so
	/// loadLevel stores CurrentLevel before calling it.
	/// </summary>
	public void	resetDiedOnce()
	{

		int world = PlayerPrefs.GetInt("CurrentWorld", 1);
		int level = PlayerPrefs.GetInt("CurrentLevel", 1);

		string name = "World" + world.ToString() + "_Level" + level.ToString() + "DiedOnce";
		PlayerPrefs.SetInt(name, 0);

	}
	
	private void loadLevel()
	{
		
		PlayerPrefs.SetInt("LoadType",1);
		World tmpWorld = worlds[currentWorld];
		
		// LOAD normal LEVEL

		if (level < 11)
		{
			if (tmpWorld.levels[level-1].isUnlocked())
			{
								
				int intro1  = PlayerPrefs.GetInt("Intro1", 0);
				int intro2  = PlayerPrefs.GetInt("Intro2", 0);
				int intro3  = PlayerPrefs.GetInt("Intro3", 0); 
				
				PlayerPrefs.SetInt("CurrentLevel",level);
				int world = PlayerPrefs.GetInt("CurrentWorld",1);
				string pref = "World" + world.ToString() + "_Level" + level.ToString() + "_CurrentCheckpoint";
				PlayerPrefs.SetInt(pref,0);
				resetDiedOnce();
				
				
				// A world's intro cutscene replaces its level 1 while its Intro flag is 0; only
				// world indices 0 to 2 have one.
				if (level == 1 && intro1 == 0 && currentWorld == 0) //intro for first level of first world
				{
					
					SceneManager.LoadSceneAsync("cutscene1");		
					
				} else if (level == 1 && intro2 == 0 && currentWorld == 1)
				{
					SceneManager.LoadSceneAsync("cutscene2");		
					
				} else if (level == 1 && intro3 == 0 && currentWorld == 2)
				{
					SceneManager.LoadSceneAsync("cutscene3");		
					
				} else 
				{
					// Scene names use the one-based world from prefs, e.g. world index 1, level 4
					// loads World2_Level4.
					SceneManager.LoadSceneAsync("World" + world.ToString() + "_Level" + level.ToString());
					
				}
				
				
			}
			
			
		} else 
		{
			
			// The bonus path also clears the checkpoint but keeps the DiedOnce flag and plays no
			// cutscene.
			if (tmpWorld.levels[level-1].isUnlocked())
			{
				
				PlayerPrefs.SetInt("CurrentLevel",level);
				int world = PlayerPrefs.GetInt("CurrentWorld",1);
				
				
				PlayerPrefs.SetInt("CurrentLevel",level);
				
				string pref = "World" + world.ToString() + "_Level" + level.ToString() + "_CurrentCheckpoint";
				PlayerPrefs.SetInt(pref,0);
				
				SceneManager.LoadSceneAsync("World" + world.ToString() + "_Level" + level.ToString());
				
			}
			
		}
		
	}
	
	
	
}
