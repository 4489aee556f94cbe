/*
 * Plays a shield break. destroyShield shows the fragment objects, hides the shield sprite, enables
 * destroyEffect and detaches the shield from its parent. From 0.2 s, Update launches every
 * fragment with a random push and gravity. At 3 s, instantReset restores and hides the fragments,
 * hides the effect and reattaches the shield; shieldEffect is left disabled.
 */
using UnityEngine;
using System.Collections.Generic;



namespace mivoza
{
	public class ShieldDestroyedController : MonoBehaviour
	{

		public class FallingShieldElement
		{
			public Transform t;
			public float delay;
			public Vector3 force;

			public FallingShieldElement(Transform t_, float delay_, Vector3 force_)
			{
				t = t_;
				delay = delay_;
				force = force_;
			}
		}

		public Transform[] destroyedElements;
		public float exploSpeed = 50.0f;
		private List<FallingShieldElement> destroyedElementsPack;

		public bool isDestroyed = false;

		/// <summary>
		/// Stored as Vector2, so restored fragments get z = 0.
		/// </summary>
		private Vector2[] localInitPositions;


		private float destroyedShieldTimer = 0.0f;

		public SpriteRenderer shieldEffect;
		public GameObject destroyEffect;

		private Transform parent;
		private Vector3 localInitPosition;

		// Use this for initialization
		void Start()
		{
			localInitPositions = new Vector2[destroyedElements.Length];
			for(int i=0; i<destroyedElements.Length;i++)
			{
				localInitPositions[i] = destroyedElements[i].localPosition;
			}
			destroyedElementsPack = new List<FallingShieldElement>();
			destroyEffect.SetActive(false);
			// Remembered because destroyShield detaches this object and instantReset must reattach
			// it where it sat.
			parent = transform.parent;
			localInitPosition = transform.localPosition;
		}


		public void instantReset()
		{
			isDestroyed = false;
			destroyedShieldTimer = 0.0f;
			for(int i = 0; i < destroyedElements.Length; i++)
			{
				destroyedElements[i].localPosition = localInitPositions[i];
				destroyedElements[i].gameObject.SetActive(false);
			}
			destroyEffect.SetActive(false);
			transform.parent = parent;
			transform.localPosition = localInitPosition;
		}


		public void destroyShield()
		{
			isDestroyed = true;
			for(int i = 0; i < destroyedElements.Length; i++)
			{
				destroyedElements[i].gameObject.SetActive(true);
			}
			shieldEffect.enabled = false;
			// Clearing makes Update build a fresh pack with new random forces.
			destroyedElementsPack.Clear();
			destroyEffect.SetActive(true);

			transform.parent = null;
		}


		void Update()
		{
			if(isDestroyed)
			{
				destroyedShieldTimer += Time.deltaTime;
				// Built once per break, when the pack is still empty after 0.2 s. Every element
				// gets a delay of 0.2, so all fragments start together.
				if(destroyedShieldTimer >= 0.2f && destroyedElementsPack.Count == 0)
				{
					foreach(Transform t in destroyedElements)
					{
						destroyedElementsPack.Add(new FallingShieldElement(t, 0.2f, new Vector3(Random.Range(-1.0f, 1.0f),  Random.Range(1.0f, 2.0f), 0.0f)));
					}
				}
				foreach (FallingShieldElement elem in destroyedElementsPack)
				{
					if(destroyedShieldTimer >= elem.delay)
					{
						Vector3 moveVector = new Vector3(0.0f, -1.0f, 0.0f);
						moveVector += elem.force;
						// Velocity is (force.x, force.y - 1) times exploSpeed, and force.y drops 1
						// per second. With force.y 1.5 and exploSpeed 50, a fragment rises at 25
						// units/s and turns down after 0.5 s.
						elem.force.y -= Time.deltaTime;
						elem.t.position += moveVector * exploSpeed * Time.deltaTime;
					}
				}
				if(destroyedShieldTimer >= 3.0f)
				{
					instantReset();
				}
			}

		}
	}
}
