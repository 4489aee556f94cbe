/*
 * The first Player-tagged collider to enter asks GameController to teleport to a random special
 * level with enterPosition; later entries are ignored.
 */
using UnityEngine;
using mivoza;

namespace mivoza{
	public class TeleportTrigger : MonoBehaviour
	{
		
		bool used;
		public Transform enterPosition;

		void OnTriggerEnter2D (Collider2D other) {
			if (other.tag == "Player" && used == false) {
				used = true;
				GameController.Instance.teleportToRandomSpecialLevel(enterPosition);

			}
		}
	}
}
