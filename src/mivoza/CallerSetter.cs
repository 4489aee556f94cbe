using UnityEngine;
using mivoza;

namespace mivoza
{
	[System.Serializable]
	public class CallerSetter
	{
	    public AudioElement elem;
	    public AudioSource source;
		public bool playAfterSet;

	    public CallerSetter(AudioElement elem_, AudioSource source_, bool play_)
	    {
	        elem = elem_;
	        source = source_;
			playAfterSet = play_;
	    }

	    /// <summary>
	    /// Switches the source to clipFromFile, playing it if the source was playing or
	    /// playAfterSet is true; a source whose sound has no file keeps its clip.
	    /// </summary>
	    public void set()
	    {
	        if (elem.clipFromFile != null)
	        {
				bool isPlaying = false;
				
				if(source.isPlaying || playAfterSet)
				{
					isPlaying = true;
				}

				
	            source.clip = elem.clipFromFile;
				if(isPlaying)
				{
					source.Play();
				}
				if(elem.clip.name == "PlayerGroundHit")
				{
					Console.Log("Clip Set: " + elem.clip.name);
				}

			}
	    }


	}
}
