/*
 * Serializable holder pairing an AudioClip with a second clip from file and a loaded flag.
 */
using UnityEngine;

namespace mivoza
{
	[System.Serializable]
	public class AudioElement
	{

		public AudioClip clip;
		public AudioClip clipFromFile;

		public bool clipLoaded;

		public AudioElement(AudioClip clip_)
		{
			clip = clip_;
			clipLoaded = false;
		}

    }
}
