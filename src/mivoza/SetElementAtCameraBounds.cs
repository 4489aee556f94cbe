/*
 * Once at Start, sets the local position to the midpoint of one edge of the main camera's
 * orthographic view, measured from the parent's origin. The half-width is the camera size times
 * the aspect ratio, and offset is added afterwards.
 */
using UnityEngine;

namespace mivoza{
	public class SetElementAtCameraBounds : MonoBehaviour {
		
		public enum Side
		{
			s_left,
			s_right,
			s_up,
			s_down
		}
		public Side side;
		public Vector2 offset;
		void Start () {
			Vector2 point = new Vector2 (0, 0);
			float x = Camera.main.orthographicSize * ((float)Screen.width / (float)Screen.height);
			
			float y = Camera.main.orthographicSize;
			
			
			if (side == Side.s_left) {
				point.x = -x; 
			} else if (side == Side.s_right) {
				point.x = x;
			} else if (side == Side.s_up) {
				point.y = y;
			} else {
				point.y = -y;
			}
			point += offset;
			transform.localPosition = point;
		}
    }
}
