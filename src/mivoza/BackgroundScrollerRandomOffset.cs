/*
 * Scrolls a chain of randomly chosen elements instead of a fixed loop. All elements start parked
 * off screen to the right. A chosen one is parented to movingPoint, placed just past the right
 * view edge and scrolled. When it leaves the left edge it is detached and parked again at local y
 * -50. A new element is added whenever the newest one's right edge reaches disappearOffset past
 * the camera x. This Update reads neither isActive nor the stop state.
 */
using UnityEngine;

namespace mivoza
{
	public class BackgroundScrollerRandomOffset : BackgroundScroller
	{

		public float disappearOffset = 2.0f;

		private ElementSize currentLast;
		/// <summary>
		/// Index of the most recently added element, used to avoid picking it twice in a row.
		/// </summary>
		private int lastIndex = -1;
	    
		public override void prepareBackground()
		{
			movingList.Clear();
			computeCameraSize();

			int firstIndex = 0;

			lastIndex = firstIndex;

			foreach (ElementSize elem in scrollingElements)
			{
				elem.transform.localPosition = new Vector3(localDistanceToDisappear + elem.elementWidth, elem.offsetY, 0);
			}
	        
			ElementSize first = scrollingElements[firstIndex];
			first.transform.parent = movingPoint;
			first.transform.localPosition = new Vector3(0, first.offsetY, 0);
			movingList.Add(first);
			currentLast = first;
		}

		public void Start()
		{
			prepareBackground();
		}


		public void Update()
		{
			if (movingList.Count != 0)
			{
				movingPoint.Translate(new Vector3(movingSpeed * (-1) * GameSettings.Instance.CharacterSpeed *GameSettings.Instance.GameSpeedMultiplier * Time.deltaTime, 0.0f, 0.0f));

				//DESTROY
				if(movingList.Count != 0)
				{
					// Uses 0.52 of the width rather than half, so removal happens slightly after
					// the element's edge leaves the view.
					if (movingList[0].transform.position.x + movingList[0].ElementWidth * 0.52f < Camera.main.transform.position.x - localDistanceToDisappear)
					{
						ElementSize first = movingList[0];
						movingList.RemoveAt(0);
						first.transform.position = new Vector3(Camera.main.transform.position.x + localDistanceToDisappear+ first.elementWidth, first.transform.position.y, 0);
						first.transform.parent = movingPoint.parent;
						first.transform.localPosition = new Vector2(first.transform.localPosition.x, -50);
					}
				}
		        //ADD
				if (movingList.Count == 0 || currentLast.transform.position.x + currentLast.elementWidth *0.5f <= Camera.main.transform.position.x + disappearOffset)
				{
					//generate next index
					int newIndex = Random.Range(0, scrollingElements.Length);
					int attempts = 0;
					while(newIndex == lastIndex && attempts < 20)
					{
						newIndex = Random.Range(0, scrollingElements.Length);
						attempts++;
					}
					if(attempts >= 20)
					{
						for (int j = 0; j < scrollingElements.Length; j++)
						{
							if (j != newIndex)
							{
								newIndex = j;
								break;
							}
						}
					}
					ElementSize newOne = scrollingElements[newIndex]; 
					newOne.transform.parent = movingPoint;
					// localPosition is set first so that y takes offsetY relative to movingPoint.
					// World x is then put 0.51 widths beyond the right view edge.
					newOne.transform.localPosition = new Vector2(0, newOne.offsetY);
					newOne.transform.position = new Vector3(Camera.main.transform.position.x + localDistanceToDisappear + newOne.ElementWidth * 0.51f, newOne.transform.position.y, 0);
					movingList.Add(newOne);
					lastIndex = newIndex;
					currentLast = newOne;
				}

			}

		}


	}
}
