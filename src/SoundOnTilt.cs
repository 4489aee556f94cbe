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
		// of turn, measured the short way round across 0/360.
		if (Mathf.Abs (Mathf.DeltaAngle (initAngle, transform.eulerAngles.z))  > angleForSound) {
			audio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
			audio.Play();
			initAngle = transform.eulerAngles.z;
		}
	}
}
