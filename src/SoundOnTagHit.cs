/*
 * Plays onHitSound with a random pitch and volume on contact with a LevelCollider-tagged object,
 * unless it is already playing.
 */
using UnityEngine;



public class SoundOnTagHit : MonoBehaviour {
	public AudioSource onHitSound;


	void OnCollisionEnter2D (Collision2D coll){
		 
		if (coll.gameObject.tag == "LevelCollider") {
			if(!onHitSound.isPlaying ){
				onHitSound.pitch = Random.Range(0.9f, 1.1f);
				onHitSound.volume = Random.Range(0.8f, 1f);
				onHitSound.Play();
			}
		}	

	}


}
