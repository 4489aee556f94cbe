/*
 * Loads sceneToLoad on a mouse press or touch, or after sceneTime seconds; setting timer to -100
 * holds off another timed load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour {

	public string sceneToLoad;
	public float sceneTime = 2f;
	float timer;

	void Start () {
	}

	void load()
	{
		SceneManager.LoadScene(sceneToLoad);
	}

	void Update () {
		if (Input.GetMouseButton(0) || Input.touchCount > 0) {
			load();
			timer = -100f;
			return;
		}
		timer += Time.deltaTime;
		if (timer >= sceneTime) {
			timer = -100f;
			load();
		}
	}
}
