/*
 * A camera-style follower that runs in LateUpdate, so it acts after the target has moved that
 * frame. By default it copies the target's x and/or y plus fixed offsets. setGetToTarget switches
 * to a mode where an extra x shift eases toward a computed distance before normal following
 * resumes. slowBrakeCamera switches to a mode that eases x toward a fixed point just ahead. The
 * brake takes priority over the other two modes and is never switched off here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace mivoza
{
    public class FollowTarget : MonoBehaviour
    {

        public float offsetX = 0;
        public float offsetY = 0;
        public bool followY;
        public bool followX;
        public Transform target;
        public bool moveCamera = true;

        /// <summary>
        /// One second of SmoothDamp smoothing time. The damped velocity velX is shared by the brake
        /// and get-to-target modes.
        /// </summary>
        private float smoothTime = 1;
        public bool getToTarget = false;
        private bool brakeCamera = false;
        private float velX;
        private float velY;
        private float currentX;
        private float currentY;
        //0 - no direction, following normal pos
        //-1 or 1 - direction to pos
        private int dir = 0;
        private float tempOffset;

        public void slowBrakeCamera()
        {
            brakeCamera = true;
            // The target is an absolute x, 1 unit ahead of where the object is at call time, not a
            // distance from the target.
            tempOffset = transform.position.x + 1f;
            currentX = 0;
        }

        public void setGetToTarget(Vector3 startPos)
        {
            getToTarget = true;
            if (offsetX > 0)
            {
                dir = 1;
                // Example: startPos.x 0, own x 5 and offsetX 2 give tempOffset 7, so the shift
                // eases from 0 toward +7.
                tempOffset = Mathf.Abs(startPos.x - transform.position.x) + offsetX;
                currentX = 0;
            }
            else if (offsetX < 0)
            {
                dir = -1;
                // This mirrors the positive case, giving a negative shift. offsetX -2 with the
                // same positions gives -7.
                tempOffset = -Mathf.Abs(startPos.x - transform.position.x) + offsetX;
                currentX = 0;
            }
            else
            {
                // With no offset there is nothing to ease, so LateUpdate ends the mode on its next
                // run.
                dir = 0;
            }
        }

        void LateUpdate()
        {
            if (moveCamera)
            {
                // An axis that is not followed keeps its current value. z is always kept.
                Vector3 followPos = new Vector3(followX ? target.position.x + offsetX : transform.position.x,
                                         followY ? target.position.y + offsetY : transform.position.y, transform.position.z);

                if (!getToTarget && !brakeCamera)
                {
                    transform.position = followPos;
                }
                else if (brakeCamera)
                {
                    Vector3 temp = transform.position;
                    temp.x = Mathf.SmoothDamp(temp.x, tempOffset, ref velX, smoothTime);
                    transform.position = temp;
                }
                else if (getToTarget)
                {
                    // In this mode the offsets are left out, and only the eased shift currentX is
                    // added to the target position.
                    followPos = new Vector3(followX ? target.position.x : transform.position.x,
                                    followY ? target.position.y : transform.position.y, transform.position.z);
                    if (followX && dir == -1)
                    {
                        currentX = Mathf.SmoothDamp(currentX, tempOffset, ref velX, smoothTime);
                    }
                    else if (followX && dir == 1)
                    {
                        currentX = Mathf.SmoothDamp(currentX, tempOffset, ref velX, smoothTime);
                    }
                    else if (dir == 0)
                    {
                        getToTarget = false;
                        currentX = 0;
                    }
                    followPos.x += currentX;
                    transform.position = followPos;
                    // The mode ends at 99% of the goal, since SmoothDamp only nears it and never
                    // reaches it exactly. For a goal of 7 this is at 6.93 or more, after which the
                    // shift resets to 0.
                    if ((currentX <= tempOffset * 0.99f && dir == -1) ||
                        (currentX >= tempOffset * 0.99f && dir == 1))
                    {
                        getToTarget = false;
                        currentX = 0;
                    }
                }
            }
            
        }
    }
}
