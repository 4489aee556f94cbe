/*
 * A button listener that rotates the bridge about its local z axis by targetAngle degrees from the
 * angles recorded at Start. onClick calls rotate, which resets progress, turns the hazard object
 * off and the collider object on, and starts a looping sound. Update then advances the angle at
 * rotSpeed degrees per second and, at the target, clamps it, stops the loop and plays the end
 * sound.
 */
using UnityEngine;

namespace mivoza
{
    public class DrawBridge : OnButtonClick
    {
        public GameObject deathSystem;
        public GameObject colliderSystem;
        public float targetAngle;
        public bool swapSpriteOnEnd = false;
        public Sprite targetSprite;
        public SpriteRenderer srTarget;
        private float currentAngle;
        /// <summary>
        /// Multiplies the angle, so -1 turns the bridge the opposite way by the same amount.
        /// </summary>
        public int rotDir = 1;
        private Vector3 eulers;
        private bool isRotating;
        public AudioSource bridgeLoop;
        public AudioSource bridgeEnd;
        // Use this for initialization
        void Start()
        {
            // Every rotation is applied relative to these stored angles, so calling rotate again
            // restarts from the original pose instead of adding to the current one.
            eulers = transform.localEulerAngles;
        }

        public override void onClick()
        {
            base.onClick();
            rotate();
        }
        public void rotate()
        {
            isRotating = true;
            currentAngle = 0;
            deathSystem.SetActive(false);
            colliderSystem.SetActive(true);
            bridgeLoop.Play();
        }
        public float rotSpeed = 1;
        // Update is called once per frame
        void Update()
        {
            if (isRotating)
            {
                currentAngle += Time.deltaTime * rotSpeed;
                // Example: a targetAngle of 90 with a rotSpeed of 45 finishes after 2 seconds, and
                // the last step snaps to exactly 90 so any overshoot is never shown.
                if (currentAngle >= targetAngle)
                {
                    currentAngle = targetAngle;
                    isRotating = false;
                    bridgeLoop.Stop();
                    bridgeEnd.Play();
                    // The sprite is swapped only when the flag is set and a renderer is assigned.
                    if (swapSpriteOnEnd && srTarget != null)
                    {
                        srTarget.sprite = targetSprite;
                    }

                    transform.localEulerAngles = new Vector3(eulers.x, eulers.y, eulers.z + currentAngle * rotDir);
                }
                else
                {
                    transform.localEulerAngles = new Vector3(eulers.x, eulers.y, eulers.z + currentAngle * rotDir);
                }
            }
        }
    }
}
