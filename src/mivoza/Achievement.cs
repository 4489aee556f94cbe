/*
 * One achievement entry that keeps its type, display text and a 0/1 value. loadData sets the value
 * from the matching completion check in the GameSettings singleton.
 */
using System;
using UnityEngine;

namespace mivoza
{
    [System.Serializable]
    public class Achievement
    {
        public Achievements.AchievType type;
        public int value;

        public string achievText;

        public void loadData()
        {
            // Each listed type maps to one completion check: 1 when it is accomplished, otherwise
            // 0. A type with no case here leaves value as it was.
            switch(type)
            {
                case Achievements.AchievType.AT_COLLECTEDCELLS: value = GameSettings.Instance.isAchievCollectedCellsAccomplished() ? 1 : 0; break;
                case Achievements.AchievType.AT_COLLECTEDPOWERUPS : value = GameSettings.Instance.isAchievCollectedPowerupsAccomplished() ? 1 : 0;break;
                case Achievements.AchievType.AT_DONTDIE : value =  GameSettings.Instance.isAchievDiedOnceAccomplished() ? 1 : 0; break;
                case Achievements.AchievType.AT_JUMPSCOUNT : value = GameSettings.Instance.isAchievCollectedJumpsCountAccomplished() ? 1 : 0; break;
                case Achievements.AchievType.AT_ONLYDOWN : value =  GameSettings.Instance.isAchievWasDownAccomplished() ? 1 : 0;break;
                case Achievements.AchievType.AT_ONLYUP : value =  GameSettings.Instance.isAchievWasUpAccomplished() ? 1 : 0; break;
                case Achievements.AchievType.AT_FINISHED : value =   GameSettings.Instance.isAchievLevelFinishedAccomplished() ? 1 : 0; break;
            }
        }
    }
}
