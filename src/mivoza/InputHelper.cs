using UnityEngine;

namespace mivoza {
	public class InputHelper : MonoBehaviour {
		public PlayerController player;		//calling a jump requires a reference to a player class
		public float comfortZone = 40.0f;		//sizable horizontal area that touch can be and still be considered a swipe
		public float minSwipeDist = 20.0f;		//minimum movement from start to end in the vertical axis for swipe to be valid
		public float maxSwipeTime = 600.0f;		//max time to finish swipe
	
		private float startTime;		//time the first touch began
		private Vector2 startPos;		//position of the initial touch
		private bool couldBeSwipe;		//whether the current gesture may still be a swipe
		
		// Update is called once per frame
		void Update ()	{
			//the if the user has touched the screen at all this frame
			if ( Input.touchCount > 0 ) {
				// Only the first touch is read; other fingers are ignored.
				Touch touch = Input.touches[0];
				switch(touch.phase) {			//touches have different states indicating what is going on with the touch
					//the touch began this frame. Initialize all the values
					case TouchPhase.Began: {
						couldBeSwipe = true;
						startPos = touch.position;
						startTime = Time.time;	
						// Every touch start counts as a tap, even one that later turns into a
						// swipe.
						player.tapped(touch.position);
						player.tapStatus = 1;

						// A swipe can begin only while the player is on the ground.
						if(player.grounded == false)
							couldBeSwipe = false;
					}
					break;
					//this gets run when the finger is still touching the screen, but not moved this frame.
					case TouchPhase.Stationary: {
						player.tapStatus = 0;
					}
					break;
					//finger is still on the screen but moved this frame.
					case TouchPhase.Moved: {
						player.tapStatus = 0;
						//if this movement went outside of the comfort zone, no longer a valid swipe.
						float currDistHoriz = Mathf.Abs(touch.position.x - startPos.x);
						if(currDistHoriz > comfortZone) {
							couldBeSwipe = false;
						} 
						else {
							//if the vertical movement is greater than the minimum for a valid swipe,
							//the current time - the start is under the time requirement for a single frame.
							float currDistVert = touch.position.y - startPos.y;
							// A drop of more than 10 px within 0.1 s cancels the jump started by
							// the tap at once.
							if((currDistVert < -10) && (Time.time - startTime <= 0.1f)  && (couldBeSwipe == true) ) {
								player.cancelJump();
							}							
							else {
								//we cannot conclusively call a jump a swipe yet, so instead we
								//check to make sure that if this is > 10, that it is within our time window.
								//if it isn't then we know it won't be a swipe because it has not reached
								//the threshold in time.
								if(couldBeSwipe == true) {
									float currDist = Mathf.Abs(touch.position.y - startPos.y);
									// A touch that has moved less than 10 px after 0.1 s can no
									// longer become a swipe.
									if( (currDist < 10) && (Time.time - startTime > 0.1f) )
										couldBeSwipe = false;
								}
							}
						}
					}
					break;
					//finger is off the screen.
					case TouchPhase.Ended: {
						// Time.time is in seconds, so the default maxSwipeTime of 600 hardly
						// limits anything.
						float endTime = Time.time - startTime;
						float dist = Mathf.Abs(touch.position.y - startPos.y);
						
						player.tapStatus = -1;
						//if we think it is a swipe, make sure all the conditions are true and then determine a jump
						//calculate: if it was over max time to be a swipe, if it exceeded minimum distance, or if
						//swiping sideways rather than up or down.
						if(couldBeSwipe == true) {
							if((endTime < maxSwipeTime) && (dist > minSwipeDist)) {
								//this is a valid swipe, calculate which way
								//and trigger the action.
								float direction = Mathf.Sign(touch.position.y - startPos.y);
								// Only downward swipes cause an action; upward ones are dropped.
								if(direction < 0) {
									player.downSwipeDetected();
								}

							}
						}
					}
					break;
				}
			}
		}
	}
}
