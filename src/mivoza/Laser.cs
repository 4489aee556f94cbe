/*
 * Runs a laser turret that charges and fires leftward at the player. While the player is within
 * 1.8 units vertically and to its left, timer rises with game speed. At laserAttackFrequency minus
 * laserLoadingTime the charge animation and sound start. At laserAttackFrequency the beam fires
 * for attackTime, stretched to the view's left edge, and a raycast each frame kills the player
 * through GameController. Leaving visibility, or onGravityChange, clears every phase.
 */
using UnityEngine;
using mivoza;

namespace mivoza
{
	public class Laser : MonoBehaviour
	{
	    public float laserAttackFrequency = 2.0f;
	    private float localDistanceToDisappear;
	    public float attackTime = 0.5f;
	    private float timer = 0.0f;
	    private bool laserWorking = false;

		public LayerMask rayLayerMask;
		public SpriteRenderer[] laserElements;

		public Transform laserBeam;
		public SpriteRenderer laserBeamSprite;

	    public LaserLoading laserLoad;

		public float laserLoadingTime = 0.75f;
	    private bool forceLaser = false;

	    public SpriteRenderer eyeSprite;

	    private bool laserIsLoading = false;
		public AudioSource laserLoadingAudio;
		public AudioSource laserHitAudio;

		public AudioSource enemyBlabbing;
		private bool blabbered = false;

		private Transform player;
		void computeCameraSize()
		{
			localDistanceToDisappear = Camera.main.orthographicSize *  ((float)Screen.width / (float)Screen.height);
		}

		// Use this for initialization
		void Start()
		{
			blabbered = false;
			// Random head start: a frequency of 2 gives a first timer between 0.8 and 1.5. With a
			// loading time of 0.75 the charge begins at 1.25, so it can start at once.
			timer = Random.Range(laserAttackFrequency - 1.2f, laserAttackFrequency- 0.5f);
			computeCameraSize();
			player = GameSettings.Instance.playerBody.transform;
	        laserIsLoading = false;
		}


		bool isVisible()
		{
			// Only checks that the laser is less than half a view width to the player's right; any
			// position left of the player also counts.
			if (transform.position.x - player.position.x < localDistanceToDisappear)
			{
				return true;
			}
			return false;
		}

		void showLaser(bool show)
		{
			foreach (SpriteRenderer elem in laserElements)
			{
				elem.enabled = show;
			}
		}

		void setLaserDistance(float distance)
		{
			// Beam x scale is twice the distance over the texture width times 0.01: distance 5 and
			// a 200-pixel texture give 10 / 2 = 5. The y and z scale come from laserBeam.
			float coeff = (distance * 2) / (laserBeamSprite.sprite.texture.width * 0.01f);
			Vector3 tempScale = laserBeam.localScale;
			tempScale.x = coeff;
			laserBeamSprite.transform.localScale = tempScale;
		}

		bool isInRange()
		{
			return Mathf.Abs(transform.position.y - player.position.y) < 1.8f && !GameSettings.Instance.isDead;
		}

		// Update is called once per frame
		void Update()
		{
			if (isVisible() == false)
			{
				showLaser(false);
				timer = 0.0f;
				laserWorking = false;
	            laserIsLoading = false;
				return;
			}
			// The eye is lit while a target is in range or a charge or beam is active. blabbered
			// is reset only in Start, so the voice plays once per instance.
			if (isInRange() && transform.position.x > player.position.x || laserWorking || laserIsLoading)
			{
				eyeSprite.enabled = true;
				if(enemyBlabbing != null && (!enemyBlabbing.isPlaying) && !blabbered)
				{
					enemyBlabbing.Play();
					blabbered = true;
				}
			}
			else
			{
				eyeSprite.enabled = false;
			}
			if(isVisible() && laserWorking == false)
			{
				if (isInRange() && transform.position.x > player.position.x || laserIsLoading)
				{
					// The charging timer is scaled by GameSpeedMultiplier, while the firing timer
					// below uses plain deltaTime.
					timer += Time.deltaTime * GameSettings.Instance.GameSpeedMultiplier;
					if (timer >= laserAttackFrequency - laserLoadingTime && !laserIsLoading)
					{
	                    laserLoad.setLaserAnim();
	                    laserIsLoading = true;

						if(laserLoadingAudio != null)
						{
							laserLoadingAudio.Play();
						}
						
					}
	                if (timer >= laserAttackFrequency)
	                {
						
	                    timer = 0.0f;
	                    laserWorking = true;
	                    laserIsLoading = false;
	                    laserLoad.disableLaserAnim();
						

	                }
	                // Returning here delays the first beam frame to the Update after laserWorking
	                // is set.
	                return;
				}
			}
			if (laserWorking)
			{
	            laserIsLoading = false;
				// Distance from the laser to the left view edge, used as both beam length and ray
				// length.
				float distance = transform.position.x - (Camera.main.transform.position.x - localDistanceToDisappear);
				if (forceLaser == false)
				{

					setLaserDistance(distance);
					timer += Time.deltaTime;
				}
				else
				{
					RaycastHit2D ray = Physics2D.Raycast(transform.position, new Vector2(-1.0f, 0.0f), distance, rayLayerMask);
	                if(!ray)
	                {
	                    forceLaser = false;
	                }
					
				}
				if (timer > attackTime)
				{
					timer = 0.0f;
					laserWorking = false;
					showLaser(false);
				}
				else
				{
					RaycastHit2D ray = Physics2D.Raycast(transform.position, new Vector2(-1.0f, 0.0f), distance, rayLayerMask);
					// A hit only counts when neither post-death protection nor death is active.
					// The hit sound is not restarted while it is playing.
					if (ray && !GameSettings.Instance.isAfterDeadProtectionActive && !GameSettings.Instance.isDead)
					{
						GameController.Instance.playerIsDead(PlayerDeadFall.DeadType.DT_LASER);
						if (laserHitAudio != null && !laserHitAudio.isPlaying)
						{
							laserHitAudio.Play();
						}
					}
					showLaser(true);
				}
			}
		}








	    /// <summary>
	    /// Cancels any firing beam or charge and restarts the charge cycle.
	    /// </summary>
	    public void onGravityChange()
	    {
	        // With the timer at zero, the next charge waits the full laserAttackFrequency minus
	        // laserLoadingTime.
	        timer = 0.0f;
	        laserWorking = false;
	        laserIsLoading = false;
	        laserLoad.disableLaserAnim();
	        showLaser(false);

	    }
	}
}
