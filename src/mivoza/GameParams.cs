/*
 * A serializable set of level settings: achievements, checkpoints, scene anchors, speed and jump
 * values, counts for achievement goals, and power-up durations. getCheckpointPos looks up a
 * checkpoint's start position by ID. LoadAchievements refreshes achievement values from saved
 * progress.
 */
using System;
using UnityEngine;

namespace mivoza
{
    [System.Serializable]
    public class GameParams
    {
        public Achievement[] achievements;

        public Checkpoint[] checkpoints;

        public Transform playerStartPos;
        public Transform cameraStartPos;
        public Transform endLevelPos;
        public Transform upDownBorder;
        public Transform background;
        public bool isSpeedUpActive = false;

        public Vector2 gravity;
        public float gameSpeed = 4f;
        public float jumpForce = 3700f;
        public Vector2 cameraOffset = new Vector2(2f, 0f);
        public float jumpForceBig = 4200f;
        public float slowdownGameSpeed = 1f;
        public float lastGameSpeedMultiplier = 1f;
        public float gameSpeedMultiplier = 1f;
        public float gameSpeedBooster = 1f;
        /// <summary>
        /// This file only stores the speed values; nothing here enforces maxGameSpeed.
        /// </summary>
        public float maxGameSpeed = 20f;

        public int allCellsCount;
        public int allPowerupsCount;
        public int jumpsCountForAchiev;

        [Header("power ups settings")]
        public float shieldDuration = 14f;
        public float magnesDuration = 8f;
        public float slowmotionDuration = 4f;
        public float extraJumpDuration = 6f;
        public float smallJUmpDuration = 2.8f;
        public float speedUpDuration = 3f;

        public GameParams()
        {
            // The constructor repeats four field defaults and sets gravity, which has no
            // initializer, to (0, -9.81).
            gameSpeed = 4f;
            jumpForce = 3700f;
            cameraOffset = new Vector2(2f, 0f);
            jumpForceBig = 4200f;
            gravity = new Vector2(0, -9.81f);
        }

        public Vector2 getCheckpointPos(int checkpointID)
        {
            // The first checkpoint with a matching ID wins. If no ID matches, the result is (0,
            // 0), which can't be told apart from a real checkpoint at the origin.
            foreach (Checkpoint c in checkpoints)
            {
                if (c.checkpointID == checkpointID)
                {
                    return c.initPos.position;
                }
            }
            return new Vector2(0, 0);
        }

        public void LoadAchievements()
        {
            // Only entries 0 to 2 are refreshed, so the array needs at least three entries or
            // indexing throws. Entries after the third keep their stored value.
            for (int i = 0; i < 3; ++i)
            {
                achievements[i].loadData();
            }
        }
    }
}
