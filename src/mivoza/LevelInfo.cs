/*
 * Serializable data holders: a level wraps a fragment, a world keeps levels plus a selected index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace mivoza
{
    [System.Serializable]
    public class Level
    {
        public FragmentInfo fragment;
    }

    [System.Serializable]
    public class World
    {
        public Level[] levels;
        public int selectedLevel;
    }

    [System.Serializable]
    public class ParticleContainerHelper
    {
        public ParticleSystem[] particleSystems;
    }
}
