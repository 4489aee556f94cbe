/*
 * Sets the orthographic size each frame so the view spans targetWidth design pixels across. For
 * example, width 1334 on a 2668×1500 screen gives height 750 and size 3.75.
 */
using UnityEngine;


namespace mivoza{
	[ExecuteInEditMode]
	public class ScaleWidthCamera : MonoBehaviour {
		public int targetWidth = 1334;
		public float pixelsToUnits = 100.0f;
		void Awake () {
			int screenHeight = Mathf.RoundToInt((float)targetWidth / (float)Screen.width *(float)Screen.height);
			transform.GetComponent<Camera>().orthographicSize = (float)screenHeight / pixelsToUnits / 2.0f;
		}
		void Update()
		{
			int screenHeight = Mathf.RoundToInt((float)targetWidth / (float)Screen.width *(float)Screen.height);
			transform.GetComponent<Camera>().orthographicSize = (float)screenHeight / pixelsToUnits / 2.0f;
		}
	}
}
