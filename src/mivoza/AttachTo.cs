/*
 * Places this object flush against one edge of another ElementSize, using both objects' stored
 * edge distances from their pivots plus attachOffset. A null target only logs a warning and leaves
 * the position unchanged.
 */
using UnityEngine;

namespace mivoza{
	[ExecuteInEditMode]
	[RequireComponent (typeof(ElementSize))]
	public class AttachTo : MonoBehaviour {

		public enum AttachSide
		{
			Left=0,
			Right=1,
			Up=2,
			Down=3
		}

		public ElementSize attachTo;
		public AttachSide whereToAttach = AttachSide.Right;
		public Vector2 attachOffset  = new Vector2(0f, 0f);
		
		public void attachElement()
		{
			if (attachTo != null) {
				Transform target = attachTo.transform;
				Vector3 pos = target.position;
				ElementSize me = GetComponent<ElementSize>();
				switch (whereToAttach) {
				case AttachSide.Left:
					// The target x minus the target's left extent minus this object's right extent
					// makes the edges meet. For example, a target at 5 with minPosition.x 1 and
					// this object's maxPosition.x 2 gives x = 2.
					pos.x -=attachTo.minPosition.x;
					pos.x -=me.maxPosition.x;
					break;
				case AttachSide.Right:
					pos.x +=attachTo.maxPosition.x;
					pos.x +=me.minPosition.x;
					break;
				case AttachSide.Up:
					pos.y +=attachTo.maxPosition.y;
					pos.y +=me.minPosition.y;
					break;
				case AttachSide.Down:
					pos.y -=attachTo.minPosition.y;
					pos.y-=me.maxPosition.y;
					break;
				}
				pos.x +=attachOffset.x;
				pos.y +=attachOffset.y;
				
				transform.position = pos;
			}
			else 
			{
				DevConsoleLogger.Instance.addLog("AttachTo.attachElement(): Attach target is null",LogType.LT_WARNING);
				
			}
			
		}
		
		
	}
}
