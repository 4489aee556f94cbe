/*
 * Moves the direct children of this object onto one world line: the horizontal method gives every
 * child the y of horizontalAlignValue, and the vertical one gives the x of verticalAlignValue.
 */
using UnityEngine;
namespace mivoza{
	[ExecuteInEditMode]
	public class AlignElements : MonoBehaviour {
		public bool alignHorizontally;
		public bool alignVertically;
		public float horizontalAlignValue;
		public float verticalAlignValue;
		public  bool aligningWorking=true;

		
		void Update () {
		
		}
		
		public void allignChildsHorizontally()
		{
			foreach (Transform child in this.transform) {
				setY(child);
			}
		}
		public void allignChildsVertically()
		{
			foreach (Transform child in this.transform) {
				setX(child);
			}
		}
		void setX(Transform t){
			Vector3 pos = t.position;
			pos.x = verticalAlignValue;
			t.position = pos;
		}
		
		void setY(Transform t){
			Vector3 pos = t.position;
			pos.y = horizontalAlignValue;
			t.position = pos;
		}
	}
}
