using UnityEngine;

public class SoundOnTilt : MonoBehaviour {

	public AudioSource audio;
	public float angleForSound;

	float initAngle;

	void Start () {
		initAngle = transform.eulerAngles.z;
	}

	void FixedUpdate () {
		// The baseline is reset after each sound, so a sound plays once per angleForSound degrees
		// of turn.
		if (Mathf.Abs (transform.eulerAngles.z - initAngle)  > angleForSound) {
			audio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
			audio.Play();
			initAngle = transform.eulerAngles.z;
		}
	}
}
