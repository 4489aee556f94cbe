/*
 * Scrolls a row of background elements leftward by translating movingPoint. Once the leftmost
 * element leaves the view, it is recycled to the right end, giving an endless strip. Start runs
 * prepareBackground, which lays the elements edge to edge from the left view edge. stopBackground
 * makes Update slow the strip to zero and then deactivate it.
 */
using UnityEngine;
using System.Collections.Generic;

//фоновый скроллер

namespace mivoza
{
	public class BackgroundScroller : MonoBehaviour
	{
		public bool isActive = true;

		public float movingSpeed = 1.0f;
		public ElementSize[] scrollingElements;
	    
		public Transform movingPoint;
	    
		protected List<ElementSize> movingList = new List<ElementSize>();
		protected float localDistanceToDisappear;

		private bool isStoping = false;

		protected void computeCameraSize()
		{
			// Half the view width in world units: orthographicSize 5 at 1920x1080 gives about 8.9.
			localDistanceToDisappear = Camera.main.orthographicSize * ((float)Screen.width / (float)Screen.height);
		}

		void Start()
		{
			prepareBackground();
		}
	    
		public void stopBackground()
		{
			isStoping = true;
		}
	    
		public virtual void prepareBackground()
		{
			movingList.Clear();
			computeCameraSize();
	        
			foreach (ElementSize elem in scrollingElements)
			{
				if(movingList.Count == 0)
				{
					elem.transform.localPosition = new Vector3(-localDistanceToDisappear, elem.offsetY, 0);
					movingList.Add(elem);
				}
				else
				{
					ElementSize last = movingList[movingList.Count-1];
					// Centers sit half-widths apart so the edges touch: last at x = -8 with width
					// 4, and elem width 6, gives -8 + 3 + 2 = -3.
					elem.transform.localPosition = new Vector3(last.transform.localPosition.x + elem.ElementWidth * 0.5f + last.ElementWidth * 0.5f, elem.offsetY, 0);
					movingList.Add(elem);
				}
			}
		}

		void Update()
		{
			if (movingList.Count != 0 && isActive)
			{
				float charSpeedCoeff = GameSettings.Instance.CharacterSpeed;
				if(isStoping)
				{
					charSpeedCoeff = 1.0f;
					// While stopping, the speed drops 0.3 per second and the character speed
					// factor is ignored, so a speed of 1.0 reaches zero after about 3.3 s.
					movingSpeed -= Time.deltaTime * 0.3f;
					if(movingSpeed <= 0.0f)
					{
						movingSpeed = 0.0f;
						isStoping = false;
						isActive = false;
					}
				}

				movingPoint.Translate(new Vector3(movingSpeed * (-1) * charSpeedCoeff * GameSettings.Instance.GameSpeedMultiplier * Time.deltaTime, 0.0f, 0.0f));
				// The first element is recycled once its center is half its width left of the view
				// edge, so it is fully off screen.
				if (movingList[0].getCenterPos().x <= Camera.main.transform.position.x - localDistanceToDisappear - movingList[0].ElementWidth * 0.5f)
				{
					ElementSize first = movingList[0];
					movingList.RemoveAt(0);
					ElementSize last = movingList[movingList.Count-1];
					first.transform.localPosition = new Vector3(last.transform.localPosition.x + last.ElementWidth * 0.5f + first.ElementWidth * 0.5f, first.transform.localPosition.y, 0);
					movingList.Add(first);
				}
			}
		}
	}
}
