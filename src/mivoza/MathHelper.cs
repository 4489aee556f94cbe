/*
 * Extension methods that rotate a point, or a transform's position, about a pivot by rotating the
 * offset from the pivot and adding it back. The Euler overloads convert angles to a quaternion,
 * and the transform's own rotation is left unchanged.
 */
using UnityEngine;

namespace mivoza{
	public static class MathHelper {

		public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Quaternion Angle) {
			return Angle * (Point - Pivot) + Pivot;
		}
		
		public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Vector3 Euler) {
			return RotateAroundPivot(Point, Pivot, Quaternion.Euler(Euler));
		}


		public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Quaternion Angle)  {
			Me.position = RotateAroundPivot(Me.position, Pivot, Angle);
		}
		
		public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Vector3 Euler)   {
			Me.position = RotateAroundPivot(Me.position, Pivot, Quaternion.Euler(Euler));
		}
	}
}
