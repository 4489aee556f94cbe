/*
 * Hits or kills the player when it enters this trigger while alive, while the hazard is active and
 * before the level has ended. DT_TRIGGER only plays onHit and sends OnPlayerHit. Other types ask
 * GameController to kill the player, which is skipped under an active shield unless the type is
 * DT_FALL. deactivate turns the hazard off for good.
 */
using UnityEngine;
using mivoza;

namespace mivoza
{
	public class PlayerDeadFall : MonoBehaviour
	{
		public enum DeadType
		{
			DT_FALL,
			DT_LASER,
			DT_OBSTACLE,
			DT_TRIGGER
		}
	    
		public AudioSource onHit;
		public bool playAudioOnFall;
		public bool detachSound;

		public DeadType deadType = DeadType.DT_OBSTACLE;
		private bool deadActive = true;
	    
		void OnTriggerEnter2D(Collider2D other)
		{
			if(other.tag == "Player" && !GameSettings.Instance.isDead && deadActive && !GameSettings.Instance.isEnd)
			{
			    
				if(deadType == DeadType.DT_TRIGGER)
				{
					if(onHit != null) onHit.Play();
					SendMessage("OnPlayerHit", this, SendMessageOptions.DontRequireReceiver);
				}
	            else
	            {
					if(deadType != DeadType.DT_FALL && GameSettings.Instance.isShieldActive())
					{
						return;
					}

					bool value = GameController.Instance.playerIsDead(deadType);
	                
	                if(value)
	                {
	                    if(deadType != DeadType.DT_FALL || playAudioOnFall)
						if(onHit != null)
	                    {
	                        onHit.Play();
	                        if(detachSound)
	                        {
	                            // Detaching lets the sound outlive this object; the sound object
	                            // is destroyed 4 s later.
	                            onHit.transform.parent = null;
	                            Destroy(onHit.gameObject, 4.0f);
	                        }
	                    }
						// Sent whenever playerIsDead returned true, whatever the sound conditions
						// above.
						SendMessage("OnPlayerHit", this, SendMessageOptions.DontRequireReceiver);
	                }
	            }
				
			}
		}
	    
		public void deactivate()
		{
			deadActive = false;
		}



	}
}
