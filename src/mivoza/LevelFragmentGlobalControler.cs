/*
 * Pushes shared floor and upper offsets and collider scales to every LevelFragmentCreator found
 * among this object's direct children. Awake scans the children into levelFragments. Each set
 * method then copies one global field into every listed creator and calls its UpdateLevel, while
 * reconnectAll calls ReconnectLevel on each. The list must be filled before these calls, or they
 * do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace mivoza
{
    /// <summary>
    /// ExecuteInEditMode makes Awake run in the editor as well, so the list is filled without
    /// entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class LevelFragmentGlobalControler : MonoBehaviour
    {
        public float globalFloorOffset;
        public float globalUpperOffset;
        public float globalFloorCollidersScale = 1f;
        public float globalUpperCollidersScale = 1f;

        public int count;

        public List<LevelFragmentCreator> levelFragments = new List<LevelFragmentCreator>();

        void Awake()
        {
            findLevelFragments();
        }

        public void findLevelFragments()
        {
            // Clearing first stops repeated scans from adding duplicates; only direct children are
            // checked, not deeper descendants.
            levelFragments.Clear();
            foreach (Transform child in this.transform) {
                LevelFragmentCreator creator = child.GetComponent<LevelFragmentCreator>();
                if (creator != null) {
                    levelFragments.Add(creator);
                }
            }

            count = levelFragments.Count;
        }

        void UpdateLevelFragments()
        {

            if (this.transform.childCount != levelFragments.Count) {
                findLevelFragments();
            }
        }

        public void setFloorOffset()
        {
            foreach (var item in levelFragments) {

                // The new offset is written before UpdateLevel so that the rebuild uses it.
                item.heightOffsetFloor = globalFloorOffset;

                item.UpdateLevel();
            }
        }
        public void reconnectAll()
        {
            foreach (var item in levelFragments) {
                item.ReconnectLevel();
            }
        }
        public void setUpperOffset()
        {
            foreach (var item in levelFragments) {
                item.heightOffsetUpper = globalUpperOffset;
                item.UpdateLevel();
            }
        }
        public void setUpperCollidersScale()
        {
            foreach (var item in levelFragments) {
                item.upperColliderSizeMul = globalUpperCollidersScale;
                item.UpdateLevel();
            }
        }
        public void setFloorCollidersScale()
        {
            foreach (var item in levelFragments) {
                item.floorColliderSizeMul = globalFloorCollidersScale;
                item.UpdateLevel();
            }
        }
    }
}
