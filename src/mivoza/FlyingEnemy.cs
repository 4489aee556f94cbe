/*
 * Drives a flying enemy through four states held in state and changed by setState. State 0 waits
 * until the camera is within distanceToStartMove horizontally. State 1 plays the rotation trigger,
 * waits rotAnimDelay, reparents to the camera and glides along moveCurve to 85% of the half view
 * width. State 2 bobs between the top and bottom bounds, firing at random intervals, until flyAway
 * runs after workingTime. State 3 climbs away, and the object is destroyed 6 s later.
 */
using UnityEngine;
using mivoza;

namespace mivoza
{
	public class FlyingEnemy : MonoBehaviour
	{
		public GameObject misslePrefab;
		public Transform missleInitPos;

		public float distanceToStartMove = 3.0f;

		public  float minShootTimeFreq = 1.0f;

		public float maxShootTimeFreq = 4.0f;
	    
		public float workingTime = 6.0f;
	    
		public ParticleSystem shootParticle;

		public float rotAnimDelay = 0.5f;

		public AudioSource startMoveSound;
		public AudioSource shootSound;


		public AnimationCurve moveCurve;
	    
		[Tooltip("Move speed in verical axis after curve movement")]
		public float moveSpeed = 1.0f;
		public float moveSpeedEscape = 1.0f;

		public float moveToEdgeDuration = 1.0f;
		private Animator anim;
		private int state = 0;
		private float currentDistance = 0.0f;
		private float targetDistance = 0.0f;
		private float initPosX = 0.0f;
	    
		/// <summary>
		/// Seconds between shots, redrawn from [minShootTimeFreq, maxShootTimeFreq] in Awake and
		/// after each shot.
		/// </summary>
		private float shootFreq = 2.0f;
		private float timerX = 0.0f;

		[Range(0,1.0f)]
		public float bottomMaxPos = 1.0f;
		[Range(0,1.0f)]
		public float topMaxPos = 1.0f;
		private int moveDir = 1;
		private float initYPosVertical = 0.0f;
		private float initPosY = 0.0f;
		private float shootTimer = 0.0f;

		/// <summary>
		/// True only for the first upward leg, which uses a linear Lerp from where the curve move
		/// ended; later legs use SmoothStep.
		/// </summary>
		private bool firstTime = false;
		private bool waitBeforeMove = false;


		void Awake()
		{
			anim = GetComponent<Animator>();
			timerX = 0.0f;

			randShootFreq();
		}

		private void randShootFreq()
		{
			shootFreq = Random.Range(minShootTimeFreq, maxShootTimeFreq);
		}

		void shoot()
		{
			GameObject missleObject = Instantiate(misslePrefab, missleInitPos.position, Quaternion.identity);
			ElectricMissle missleComp = missleObject.GetComponent<ElectricMissle>();
			missleComp.startMoving(new Vector3(-1.0f, 0.0f, 0.0f));

			randShootFreq();
			if(shootParticle != null)
			{
				shootParticle.Play();
			}

			shootSound.Play();
		}

		void flyAway()
		{
			setState(3);
		}

		void startRotating()
		{
			anim.SetTrigger("setRotating");
		}

		void setState(int nextState)
		{
			state = nextState;
			switch (nextState)
			{
				case 1:
					startRotating();
					waitBeforeMove = true;
					// Detaching keeps the world position, so the enemy stops following its former
					// parent while it waits.
					transform.parent = null;
					break;
				case 2:
					initYPosVertical  = transform.localPosition.y;
					timerX = 0.0f;
					firstTime = true;
					Invoke("flyAway", workingTime);
					break;
				case 3:
					timerX = 0.0f;
					Destroy(gameObject, 6.0f);
					break;
			}
		}

		void Update()
		{
			switch (state)
			{
				case 0:
					if (Mathf.Abs(transform.position.x - Camera.main.transform.position.x) < distanceToStartMove)
					{
						startMoveSound.Play();
						setState(1);
					}
					break;
				case 1:
					if (waitBeforeMove)
					{
						timerX += Time.deltaTime;
						if (timerX >= rotAnimDelay)
						{
							timerX = 0.0f;
							waitBeforeMove = false;
							// From here localPosition is relative to the camera, so the enemy
							// keeps pace with it. With orthographicSize 5 at 1920x1080, the target
							// x is about 7.56.
							transform.parent = Camera.main.transform;
							targetDistance = Camera.main.orthographicSize * Screen.width / Screen.height * 0.85f;
							initPosX = transform.localPosition.x;
							initPosY = transform.localPosition.y;
						}
					}
					else
					{
						// timerX is normalized progress: with moveToEdgeDuration 0.5 it reaches 1
						// after 0.5 s, when both the Lerp and the curve end.
						timerX += Time.deltaTime / moveToEdgeDuration;
						currentDistance = Mathf.Lerp(initPosX, targetDistance, timerX);
						float offsetYPos = moveCurve.Evaluate(timerX);
						transform.localPosition = new Vector3(currentDistance, initPosY + offsetYPos, 1.0f);
						if (timerX >= 1.0f)
						{
							setState(2);
						}
					}
					break;
				case 2:
					// Each vertical leg lasts 1 / moveSpeed seconds. With topMaxPos 0.8 and
					// orthographicSize 5, the top is at y = 4.
					timerX += Time.deltaTime * moveSpeed;
					float yPos = 0.0f;
					if (moveDir == 1)
					{
						if (firstTime)
						{
							yPos = Mathf.Lerp(initYPosVertical, Camera.main.orthographicSize * topMaxPos, timerX);
						}
						else
						{
							yPos = Mathf.SmoothStep(initYPosVertical, Camera.main.orthographicSize * topMaxPos, timerX);
						}
					}
					else
					{
						yPos = Mathf.SmoothStep(initYPosVertical, -Camera.main.orthographicSize * bottomMaxPos, timerX);
					}
					transform.localPosition = new Vector3(transform.localPosition.x, yPos, transform.localPosition.z);

					if (moveDir == 1 && timerX >= 1.0f)
					{
						moveDir = -1;
						timerX = 0.0f;
						initYPosVertical  = transform.localPosition.y;
						firstTime = false;
					}
					else if (moveDir == -1 && timerX >= 1.0f)
					{
						moveDir = 1;
						timerX = 0.0f;
						initYPosVertical  = transform.localPosition.y;
					}

					shootTimer += Time.deltaTime;
					if (shootTimer >= shootFreq)
					{
						shootTimer = 0.0f;
						// The missile spawns 0.2 s after the attack trigger. The shot timer only
						// runs in state 2.
						anim.SetTrigger("attack");
						Invoke("shoot", 0.2f);
					}

					break;
				case 3:
					// Moves up along the enemy's own y axis at twice moveSpeedEscape units per
					// second.
					transform.Translate(new Vector3(0.0f, Time.deltaTime * moveSpeedEscape * 2.0f, 0.0f));
					break;
			}
		}
	}
}
