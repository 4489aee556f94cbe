/*
 * Moves an element toward a target Transform and back again. Awake stores the starting place in
 * initPos, and move() starts the motion. Update eases the element toward the target once
 * startDelay has passed. On arrival, swap() moves the target to the old home and stores the
 * arrival point as initPos, so the next move() travels back. With useStartTimeForCompute off it
 * uses world positions and SmoothDamp on scaled time. With it on it uses local positions and Lerp
 * on real time, so it keeps moving while the time scale is 0.
 */
using UnityEngine;

public class MovingElementMenu : MonoBehaviour {
    public Transform target;

    public float smoothTime = 0.3f;

    public float startDelay = 0;

    public bool useStartTimeForCompute = false;

    private float curVelocityX;
    private float curVelocityY;
    private float delayCounter;
    private bool isOnPlace;

    public Vector3 initPos;
    private bool isMoving = true;
    private float lastTime;
    private float movingSpeed;
    private float xTemp;


    void Awake()
    {
        // Cleared here so nothing moves until move() is called.
        isMoving = false;
        if (!useStartTimeForCompute)
        {
            initPos = this.transform.position;
        }
        else
        {
            initPos = this.transform.localPosition;
        }
        
     
       
    }

    /// <summary>
    /// Jumps straight to the target and then swaps ends, exactly as a finished move would.
    /// </summary>
    public void instantPosition()
    {
        if (!useStartTimeForCompute)
        {
            this.transform.position = new Vector3(target.position.x, target.position.y, target.position.z);
        }
        else
        {
            this.transform.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, target.localPosition.z);
        }
        isMoving = false;
       
        swap();
    }

    void swap()
    {
        if (!useStartTimeForCompute)
        {

            Vector3 temp = target.transform.position;
            target.transform.position = initPos;
            initPos = temp;
        }
        else
        {
            Vector3 temp = target.transform.localPosition;
            target.transform.localPosition = initPos;
            initPos = temp;
        }
    }

    public bool isElemMoving()
    {
        return isMoving;
    }

    public void stop()
    {
        isMoving = false;
    }
    public void move()
    {
        isMoving = true;
        isOnPlace = false;
        // Resetting lastTime keeps the first real-time delta from including all the idle time
        // since the last move.
        lastTime = Time.realtimeSinceStartup ;
        if (useStartTimeForCompute == true)
        {
            // The Lerp factor per frame is deltaTime*movingSpeed. For example, smoothTime 0.3
            // gives a speed of about 33.3, so at 60 fps each frame covers about 0.56 of the
            // remaining distance.
            movingSpeed = (1 / smoothTime)*10;
        }
       
    }

    public bool isElemOnPlace()
    {
        return isOnPlace;
    }

    // Update is called once per frame
    void Update () {
        if (isMoving)
        {
            if (!useStartTimeForCompute)
            {
                delayCounter += Time.deltaTime;
                if (delayCounter > startDelay)
                {

                    float newX = Mathf.SmoothDamp(this.transform.position.x, target.position.x, ref curVelocityX, smoothTime);
                    float newY = Mathf.SmoothDamp(this.transform.position.y, target.position.y, ref curVelocityY, smoothTime);

                    this.transform.position = new Vector3(newX, newY, initPos.z);
                    // Arrival means within 0.1 units on both axes. The element is left where it is
                    // rather than snapped onto the target.
                    if (Mathf.Abs(this.transform.position.x - target.position.x) < 0.1f)
                    {
                        if (Mathf.Abs(this.transform.position.y - target.position.y) < 0.1f)
                        {
                            isOnPlace = true;
                            isMoving = false;
                            swap();
                        }
                    }
                }
            }
            else
            {
                float now = Time.realtimeSinceStartup;
                float deltaTime = now - lastTime;
                lastTime = now;

                
                delayCounter += deltaTime;
                if (delayCounter > startDelay)
                {
                    // Lerp clamps its factor to 1, so a long frame jumps the element straight to
                    // the target.
                    float newX = Mathf.Lerp(this.transform.localPosition.x, target.localPosition.x, deltaTime * movingSpeed);

                    float newY = Mathf.Lerp(this.transform.localPosition.y, target.localPosition.y, deltaTime * movingSpeed);
                    this.transform.localPosition = new Vector3(newX, newY, initPos.z);
                    if (Mathf.Abs(this.transform.localPosition.x - target.localPosition.x) < 0.1f)
                    {
                        if (Mathf.Abs(this.transform.localPosition.y - target.localPosition.y) < 0.1f)
                        {
                            isOnPlace = true;
                            isMoving = false;
                            swap();
                        }
                    }
                }
            }

        }
	}
}
