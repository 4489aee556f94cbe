// Using unscaled time to update Unity ParticleSystems with Update when the timeScale is low or 0f.
using UnityEngine;

[RequireComponent (typeof(ParticleSystem))]
public class UnscaledTimeParticles : MonoBehaviour {
	ParticleSystem psys;
	void Awake() {
		psys = GetComponent<ParticleSystem>();
	}
	void Update() {
		// Only steps the particles by hand when the game is nearly or fully paused; otherwise
		// normal simulation runs.
		if  (Time.timeScale < 0.01f)
			psys.Simulate(Time.unscaledDeltaTime, true, false); 
	}
}
