/*
 * Launches the mine to the left once, with a random horizontal force from 4000 to 5999 (the
 * integer Random.Range excludes its upper bound). The launch happens when the mine is ahead of the
 * player by less than 1.4 camera widths.
 */
using UnityEngine;

namespace mivoza
{
    public class BouncingLandmine : MonoBehaviour
    {
        private float localDistanceToStart;
        private Transform player;
        private Rigidbody2D rb;
        private bool isWorking=false;

        private Vector3 lastVel;
        private void computeCameraSize()
        {
            float cameraHeight = Camera.main.orthographicSize * 2;
            float cameraWidth = cameraHeight * Camera.main.aspect;
            // Example: an orthographicSize of 5 and an aspect of 16/9 give a height of 10, a width
            // of about 17.8 and a trigger distance of about 24.9 units.
            localDistanceToStart = cameraWidth*1.4f;
        }

        void Start()
        {
            player = GameSettings.Instance.playerBody.transform;
            rb = GetComponent<Rigidbody2D>();
            computeCameraSize();
        }
        void FixedUpdate()
        {
            float distanceToFragMiddle = transform.position.x - player.position.x;
            // The distance must be positive, so a mine already behind the player never fires, and
            // isWorking limits it to a single launch.
            if (distanceToFragMiddle < localDistanceToStart && distanceToFragMiddle>0&&!isWorking)
            {
                isWorking = true;
                rb.AddForce(new Vector2(-Random.Range(4000,6000),0));
            }
        }
    }
}
