/*
 * Tracks how far the player has got in a level, using a checkpoint index stored in PlayerPrefs
 * under a key built from the current world and level numbers. On load, a checkpoint shows the
 * active sprite if its ID is at or below the stored index. When a live player enters a checkpoint
 * with a higher ID than the stored one, it plays a sound, has GameSettings save its progress
 * state, and stores this ID. Because of this, the stored index only rises, and entering an earlier
 * checkpoint again does nothing.
 */
using UnityEngine;

namespace mivoza
{
    public class Checkpoint : MonoBehaviour
    {
        public int checkpointID;
        public Transform initPos;
        public AudioSource enterCheckpoint;
        public SpriteRenderer sr;
        public Sprite checkpointActive;
        public Sprite checkpointDeactivated;

        ///  The time in the level where the music must play from after respawning here
		public float musicStartTime;

        void Awake()
        {
            int wID = PlayerPrefs.GetInt("CurrentWorld", 1);
            int lID = PlayerPrefs.GetInt("CurrentLevel", 1);
            // Example: world 2 and level 3 give the key World2_Level3_CurrentCheckpoint. A missing
            // key reads as 0, so only checkpoints with an ID of 0 or less start active.
            string sID = "World" + wID.ToString() + "_Level" + lID.ToString() + "_CurrentCheckpoint";
            int checkpointIndex = PlayerPrefs.GetInt(sID, 0);
            if (checkpointID <= checkpointIndex)
            {
                sr.sprite = checkpointActive;
            }
            else
            {
                sr.sprite = checkpointDeactivated;
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player"&&!GameSettings.Instance.isDead)
            {
                int wID = PlayerPrefs.GetInt("CurrentWorld", 1);
                int lID = PlayerPrefs.GetInt("CurrentLevel", 1);
                string sID = "World" + wID.ToString() + "_Level" + lID.ToString() + "_CurrentCheckpoint";
                int checkpointIndex = PlayerPrefs.GetInt(sID, 0);
                // The strict comparison means that a checkpoint matching the stored index does not
                // save again.
                if (checkpointIndex < checkpointID)
                {
                    enterCheckpoint.Play();
				
                    // These saves pair with the read calls LevelPartsCreator makes when a level
                    // starts from a stored checkpoint index above 0.
                    GameSettings.Instance.writeCollectedCells();
                    GameSettings.Instance.writeCollectedPowerups();
                    GameSettings.Instance.writeJumpsCount();

                    GameSettings.Instance.writeWasDown();
                    GameSettings.Instance.writeWasUp();
                    sr.sprite = checkpointActive;
                    PlayerPrefs.SetInt(sID, checkpointID);
                }
            }
        }
    }
}
