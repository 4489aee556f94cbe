/*
 * Builds a level from a chain of fragment prefabs taken from the current world's level list. Awake
 * reads the world and level numbers from PlayerPrefs and caches each level's fragment. Start
 * spawns the selected level's fragment and applies its settings unless this is a special
 * controller. While enabled, FixedUpdate appends the next fragment whenever the camera passes the
 * oldest live one, and destroys passed fragments once they are a camera width behind. The scroller
 * list built during settings is what the stop and move methods act on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace mivoza
{
	public class LevelPartsCreator :MonoBehaviour 
	{	
		public FollowTarget cameraControl;
        public World[] worlds;
        private int activeWorld;
        private World currentWorld;
        /// <summary>
        /// Holds one fragment GameObject per level of the current world, in level order;
        /// levelIndexCounter picks the next one addFragment spawns.
        /// </summary>
        private GameObject[] gameLevelFragments;
		public PlayerController playerControl;
		/// <summary>
		/// Start and resetController set this to 1, so appended fragments begin at index 1 of
		/// gameLevelFragments.
		/// </summary>
		private int levelIndexCounter;
		public bool testSingleFragment;
		public int testSingleWorldID=1;
		public int testSingleLevelID=1;
		public GameObject testFragment;
		public GameObject[] fogsForWorlds;
		public ParticleContainerHelper[] runParticles;
		/// <summary>
		/// Holds the camera's world-space width. A passed fragment is destroyed once its right end
		/// is farther than this behind the camera.
		/// </summary>
		private float localDistanceToDisappear;
		private void computeCameraSize()
		{
			float cameraHeight=Camera.main.orthographicSize*2;
			float cameraWidth=cameraHeight*Camera.main.aspect;
			// Example: an orthographicSize of 5 and an aspect of 1.6 give a height of 10 and a
			// width of 16.
			localDistanceToDisappear=cameraWidth;
		}
		/// <summary>
		/// This stays false until enableLevelController is called, and while it is false
		/// FixedUpdate neither adds nor removes fragments.
		/// </summary>
		private bool levelControllerActive;
		public float startPosOffset;
        [Header("Gameplay Settings")]
        public bool isJetpack = false;
        public bool isSpecialController = false;
		/// <summary>
		/// Live fragments, oldest first. Index 0 is compared against the camera, and the last entry
		/// is the anchor for the next append.
		/// </summary>
		private List<FragmentInfo> fragmentsList=new List<FragmentInfo>();
		/// <summary>
		/// Fragments the camera has passed, kept here until they are far enough behind to destroy.
		/// </summary>
		private List<FragmentInfo> currentToErase=new List<FragmentInfo>();
        public Transform playerInitPos;
        private List<BackgroundScroller> bScrollers=new List<BackgroundScroller>();

        private void Awake()
        {
            // Overwriting the stored IDs means every later PlayerPrefs read in this scene,
            // including those in Checkpoint and setGameSettings, sees the test world and level.
            if (testSingleFragment)
            {
                PlayerPrefs.SetInt("CurrentWorld", testSingleWorldID);
                PlayerPrefs.SetInt("CurrentLevel", testSingleLevelID);
            }
            // Stored numbers are 1-based and a missing key means world 1, level 1, which is index
            // 0. A stored world above worlds.Length makes this indexing throw.
            activeWorld =PlayerPrefs.GetInt("CurrentWorld",1)-1;
            currentWorld = worlds[activeWorld];
            currentWorld.selectedLevel = PlayerPrefs.GetInt("CurrentLevel",1)-1;
            gameLevelFragments = System.Array.ConvertAll(currentWorld.levels, level => level.fragment.gameObject);
        }
		
		/// <summary>
		/// With instant false each scroller runs its own stopBackground; with instant true isActive
		/// is simply cleared.
		/// </summary>
		public void stopBackgroundScroll(bool instant = false)
		{
			foreach (BackgroundScroller bScroller in bScrollers)
			{
				if (!instant) bScroller.stopBackground();
				else bScroller.isActive = false;
			}
		}
		
		public void moveBackgroundScroll()
		{
			foreach (BackgroundScroller bScroller in bScrollers)
			{
				bScroller.isActive = true;
			}
		}
		
        /// <summary>
        /// Copies the fragment's level parameters into GameSettings and sets gravity, run
        /// particles, fog, camera colour and background scrollers. It then places the player and
        /// camera at the stored checkpoint or at the level start.
        /// </summary>
        private void setGameSettings(FragmentInfo li)
        {
            //Set game settings based on info
            GameSettings.Instance.gameParams = li.levelParams;
            GameSettings.Instance.gameParams.LoadAchievements();
            GameSettings.Instance.setAchievsTexts();
            Physics2D.gravity = GameSettings.Instance.gameParams.gravity;

            int wID = PlayerPrefs.GetInt("CurrentWorld", 1);
            int lID = PlayerPrefs.GetInt("CurrentLevel", 1);
            string sID = "World" + wID.ToString() + "_Level" + lID.ToString() + "_CurrentCheckpoint";
            int checkpointIndex = PlayerPrefs.GetInt(sID, 0);
			// These lookups use wID-1 and lID-1, so runParticles needs an entry for each world,
			// each with one particle system per level.
			runParticles[wID-1].particleSystems[lID-1].gameObject.SetActive(true);
			playerControl.runParticle=runParticles[wID-1].particleSystems[lID-1];
			foreach (GameObject g in fogsForWorlds)
			g.SetActive(false);
			// Worlds 1 to 3 each turn on their own fog; any other world leaves all fogs off.
			if (wID==1)
			fogsForWorlds[0].SetActive(true);
			else if (wID==2) fogsForWorlds[1].SetActive(true);
			else if (wID==3) fogsForWorlds[2].SetActive(true);
			
			Camera.main.backgroundColor=GameSettings.Instance.cameraColors[wID-1];
			// The list is replaced, so scrollers from an earlier call are dropped. Only direct
			// children of the background that have a BackgroundScroller are kept.
			bScrollers=new List<BackgroundScroller>();
			foreach (Transform backBg in li.levelParams.background)
            {
				BackgroundScroller bScroller=backBg.GetComponent<BackgroundScroller>();
				if (bScroller!=null)
				{
					bScrollers.Add(bScroller);
				}
            }
                    
            playerControl.setGameSettings(GameSettings.Instance.gameParams);
            int loadType = PlayerPrefs.GetInt("LoadType", 0);

            // A stored index above 0 means resuming. Music starts at index minus 1, scrolling
            // runs, the camera follows at once, and the values Checkpoint saved are read back.
            if (checkpointIndex > 0)
            {
                GameSettings.Instance.setMusic(checkpointIndex - 1);
				moveBackgroundScroll();
                //We are playing from a checkpoint, make the camera and the player to start from there and set the elements in the scene that are collected
                Vector2 playerPos = GameSettings.Instance.gameParams.getCheckpointPos(checkpointIndex);
                cameraControl.getToTarget = false;
                cameraControl.moveCamera = true;
                cameraControl.transform.position = new Vector3(cameraControl.transform.position.x, cameraControl.transform.position.y, -1);
                playerInitPos.position = playerPos;
                playerControl.isAutoMoving = false;
				playerControl.transform.position=playerInitPos.position;
                GameSettings.Instance.readCollectedCells();
                GameSettings.Instance.readCollectedPowerups();
                GameSettings.Instance.readJumpsCount();

                GameSettings.Instance.readWasDown();
                GameSettings.Instance.readWasUp();
                GameSettings.Instance.readDiedOnce();
            }
            else
            {
                // A fresh start passes -1 for the music and freezes scrolling. The counters are
                // reset only when LoadType is 1 or 2; with 0 they are left unchanged.
                GameSettings.Instance.setMusic(-1);
				stopBackgroundScroll(true);
                if (loadType == 1)
                {
                    GameSettings.Instance.resetCollectedCells();
                    GameSettings.Instance.resetCollectedPowerups();
                    GameSettings.Instance.resetJumpsCount();

                    GameSettings.Instance.resetWasDown();
                    GameSettings.Instance.resetWasUp();
                    GameSettings.Instance.resetDiedOnce();
                }
                
                if (loadType == 2)
                {
                    GameSettings.Instance.resetCollectedCells();
                    GameSettings.Instance.resetCollectedPowerups();
                    GameSettings.Instance.resetJumpsCount();

                    GameSettings.Instance.resetWasDown();
                    GameSettings.Instance.resetWasUp();
                    GameSettings.Instance.resetDiedOnce();
                }
                //We are starting a fresh game, get the player and the camera to the beginning position
                playerInitPos = GameSettings.Instance.gameParams.playerStartPos;
				playerControl.transform.position=playerInitPos.position;
                cameraControl.moveCamera = false;
                cameraControl.getToTarget = true;
                cameraControl.transform.position = new Vector3(GameSettings.Instance.gameParams.cameraStartPos.position.x, GameSettings.Instance.gameParams.cameraStartPos.position.y, -1);
                playerControl.isAutoMovingStart = true;
                // The player auto-walks toward the camera's start x, which was set just above.
                playerControl.autoMovingTarget = cameraControl.transform.position.x;
            }
            GameSettings.Instance.CollectedElementsType0 = GameSettings.Instance.CollectedElementsType0;
            // The background is parented to the main camera so that it moves with the view.
            GameSettings.Instance.gameParams.background.SetParent(Camera.main.transform);
            GameSettings.Instance.cameraSettings.offsetX = GameSettings.Instance.gameParams.cameraOffset.x;
            GameSettings.Instance.cameraSettings.offsetY =GameSettings.Instance.gameParams.cameraOffset.y;
            GameController.Instance.imageScaller.scaleAlpha(1, 0, true);
        }

		/// <summary>
		/// Runs after Awake, so currentWorld is already set. The first fragment is placed at
		/// startPosOffset on this object's y and left unparented, unlike appended fragments.
		/// </summary>
		void Start () 
		{
			//We create the first element ot the game
            GameObject fragm = Instantiate(((testSingleFragment)?testFragment:currentWorld.levels[currentWorld.selectedLevel].fragment.gameObject),new Vector2(startPosOffset,transform.position.y),Quaternion.identity);
            FragmentInfo li = fragm.GetComponent<FragmentInfo>();
            // A special level's controller leaves the game's settings to the main level.
            if (!isSpecialController)
            {
                setGameSettings(li);
            }
            fragm.transform.parent = null;
            computeCameraSize();
            fragmentsList.Add(fragm.GetComponent<FragmentInfo>());
			levelIndexCounter=1;
		}

        public Vector2 getPlayerStartPos()
        {
            return playerInitPos.position;
        }

		public void disableLevelController()
		{
			levelControllerActive=false;
		}
		
		public void resetController()
		{
			// Unlike Start, this always spawns the selected level's fragment, even in test mode,
			// and does not reapply settings. It spawns the new fragment before destroying the old
			// ones, then appends index 1 at once.
			GameObject fragm = Instantiate(currentWorld.levels[currentWorld.selectedLevel].fragment.gameObject,new Vector2(startPosOffset,transform.position.y),Quaternion.identity);
			foreach (FragmentInfo fInfo in fragmentsList)
			{
				Destroy(fInfo.gameObject);
			}
			foreach (FragmentInfo fInfo in currentToErase)
			{
				// Unity's overloaded equality treats a destroyed object as null, so entries that
				// are already gone are skipped.
				if (fInfo!=null)
				Destroy(fInfo.gameObject);
			}
			fragmentsList.Clear();
			currentToErase.Clear();
			levelIndexCounter=1;
			fragmentsList.Add(fragm.GetComponent<FragmentInfo>());
			addFragment();
		}
		
		public void enableLevelController()
		{
			levelControllerActive=true;
		}
	
		void FixedUpdate () 
		{
			if (levelControllerActive)
			{
				
			// Once the camera passes the x position of the oldest live fragment, that fragment is
			// queued for removal and one new fragment is appended. This happens at most once per
			// physics step; an empty list queues nothing.
			if (fragmentsList.Count>0 && Camera.main.transform.position.x-fragmentsList[0].transform.position.x>0)
			{
				// Appending before RemoveAt matters when only one fragment is live, because
				// addFragment reads the last entry and that entry would not exist after the
				// removal.
				currentToErase.Add(fragmentsList[0]);
				addFragment();
				fragmentsList.RemoveAt(0);
			}
			
			// Example: with the camera at x 100, a right end of 70 and a width of 16, the gap of
			// 30 exceeds 16 and the fragment is destroyed.
			int j=0;
			for (j=0;j<currentToErase.Count;j++)
			{
				if ((Camera.main.transform.position.x-currentToErase[j].getRightEnd())>localDistanceToDisappear)
				{
					FragmentInfo fInfo=currentToErase[j];
					currentToErase.RemoveAt(j);
					Destroy(fInfo.gameObject);
					// Only one fragment is destroyed per step; leaving the loop also avoids the
					// index shift that RemoveAt causes for later entries.
					break;
				}
			}
		}
		}
	
		/// <summary>
		/// Appends the next fragment after the last live one and does nothing once the counter
		/// reaches the array length. In test mode the counter does not advance, so the test
		/// fragment keeps repeating.
		/// </summary>
		private void addFragment()
		{
			if (levelIndexCounter>=gameLevelFragments.Length)
	
			{
				return;
			}
			FragmentInfo fiOld=fragmentsList[fragmentsList.Count-1];
			Vector3 newPos=new Vector3(fiOld.transform.position.x+fiOld.getRightEnd()+100,transform.position.y,0);
			GameObject fragm= Instantiate(testSingleFragment?testFragment:gameLevelFragments[levelIndexCounter++],newPos,Quaternion.identity);
	
			FragmentInfo fi=fragm.GetComponent<FragmentInfo>();
			// The final x is the old fragment's right end plus the new fragment's left texture
			// offset and its gap setting; for example, 50 + 10 + 2 gives 62.
			fi.transform.position=new Vector3(fiOld.getRightEnd()+fi.getLeftTexOffset()+fi.leftOffsetToNextFragment,transform.position.y,0);
			// Appended fragments become children of this object, while the first fragment from
			// Start stays at the scene root.
			fi.transform.parent=transform;
			fragmentsList.Add(fi);
		}
		private void addRandomFragment()
		{
		}
	}
}
