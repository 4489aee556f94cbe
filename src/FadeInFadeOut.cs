/*
 * Fades the attached AudioSource in and back out. Volume starts at 0 and rises by 0.3 per second
 * for the first 2 seconds, to about 0.6. It then falls at the same rate and stops at 0.
 */
using UnityEngine;

public class FadeInFadeOut : MonoBehaviour {
	private AudioSource current;
	private float fadingTimer;
	private bool isFading = true;

	void Start () 
	{
		current = GetComponent <AudioSource> ();
		
		current.Play ();
		current.volume = 0;
	}

	void Update () 
	{
		if (isFading)
		{
			fadingTimer += Time.deltaTime;
			if (fadingTimer >= 2.0f) 
			{
				if (current.volume > 0.0f) 
				{
					current.volume -= Time.deltaTime * 0.3f;
					if(current.volume <= 0.0f)
						current.volume = 0.0f;
				}
			} else 
			{
				current.volume += Time.deltaTime * 0.3f;
			}
		}
	}
}
