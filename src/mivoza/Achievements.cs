/*
 * Lists the kinds of achievement and holds a set of template entries. setAchievText fills a blank
 * text on another entry from the template of the same type.
 */
using UnityEngine;
using System;

namespace mivoza
{
    [System.Serializable]
    public class Achievements
    {
        public enum AchievType : int
        {
            AT_COLLECTEDPOWERUPS,
            AT_COLLECTEDCELLS,
            AT_JUMPSCOUNT,
            AT_DONTDIE,
            AT_ONLYUP,
            AT_ONLYDOWN,
            AT_FINISHED
        }

        public Achievement[] achievs;

        public void setAchievText(Achievement achiev)
        {
            foreach(Achievement a in achievs)
            {
                // The first template with a matching type wins. Text that is already set is never
                // overwritten. achievText must not be null, since its Length is read.
                if(a.type == achiev.type && achiev.achievText.Length == 0)
                {
                    achiev.achievText = a.achievText;
                    return;
                }
            }
        }
    }
}
