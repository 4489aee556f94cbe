/*
 * Spins the object about z at rotSpeed degrees per second, scaled by the game speed multiplier.
 */
using UnityEngine;
using mivoza;

namespace mivoza
{
	public class SawStatic : MonoBehaviour
	{
		public float rotSpeed = 1.0f;

		void Update ()
		{
			transform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * rotSpeed * GameSettings.Instance.gameParams.gameSpeedMultiplier);
		}
	}
}
