/*
 * Fades the global AudioListener volume in or out over a given duration. fadeOutVolume and
 * fadeInVolume only start a fade, and only when the SoundEnabled preference is 1 (default 1).
 * Update then advances a shared timer using real time, so fades keep running while the time scale
 * is 0, and clears the flag once the end volume is reached.
 */
using UnityEngine;

public class GlobalAudioController : MonoBehaviour {
	bool isFadingOut;
	bool isFadingIn;
	float fadeTimeDuration;
	float initVolume;
	float fadeTimer;
	float lastTime;
	
	public void setGlobalVolume(float vol)
	{
		AudioListener.volume = vol;
	}

	public void fadeOutVolume(float fadeTime)
	{
		int isSoundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1);
		if (isSoundEnabled == 1) {
			isFadingOut = true;
			fadeTimeDuration = fadeTime;
			initVolume = AudioListener.volume;
			fadeTimer = 0;
			lastTime = Time.realtimeSinceStartup;
		}
	}

	public void fadeInVolume(float fadeTime)
	{
		int isSoundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1);
		if (isSoundEnabled == 1) {
			isFadingIn = true;
			fadeTimeDuration = fadeTime;
			fadeTimer = 0;
			lastTime = Time.realtimeSinceStartup;
			AudioListener.volume = 0f;
		}
	}

	void Update () {

		if (isFadingIn) {

			float currentTime = Time.realtimeSinceStartup;
			float deltaTime = currentTime - lastTime;
			lastTime = currentTime;

			fadeTimer += deltaTime;
			
			// Lerp clamps its fraction. For example, with a 2 s fade, 0.5 s in gives a volume of
			// 0.25; past 2 s it stays at 1, and the fade ends.
			AudioListener.volume = Mathf.Lerp(0, 1, fadeTimer / fadeTimeDuration);
			
			if (AudioListener.volume >= 1) {
				AudioListener.volume = 1;
				isFadingIn = false;
			}
		}

		if (isFadingOut) {
			float currentTime = Time.realtimeSinceStartup;
			float deltaTime = currentTime - lastTime;
			lastTime = currentTime;
			fadeTimer += deltaTime;
			AudioListener.volume = Mathf.Lerp(initVolume, 0, fadeTimer / fadeTimeDuration);
			
			if (AudioListener.volume <= 0) {
				AudioListener.volume = 0;
				isFadingOut = false;
			}
		}
	}
}
