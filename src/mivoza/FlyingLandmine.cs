/*
 * Moves the mine around its start position. It picks random targets 1.5 to moveRadius units away
 * and moves toward each one until it is within 0.01 units, then picks another. The movement either
 * eases with Lerp or steps linearly with MoveTowards, scaled by the game speed multiplier. A
 * player hit hides the sprite, detaches and shows the parts with an Explode trigger, and destroys
 * the mine after one second and the parts after three.
 */
using UnityEngine;

namespace mivoza
{
    public class FlyingLandmine : MonoBehaviour
    {
        private Vector2 targetPos;
        private Vector2 initPos;
        public float moveRadius = 3;
        public float movingSpeed = 5;
        private bool isMoving = true;
        public GameObject partsParent;
        public Animator exploAnim;
        public bool lerpingActive=true;
        // Use this for initialization
        void Start()
        {
            initPos = transform.position;
            findNextPos();
        }
        public void OnPlayerHit()
        {
            GetComponent<SpriteRenderer>().enabled = false;
            partsParent.SetActive(true);
            exploAnim.SetTrigger("Explode");
            partsParent.transform.SetParent(null);
            Destroy(partsParent, 3);
            Destroy(gameObject, 1);
        }
        void findNextPos()
        {
            // Each component is drawn from -1 to 1 before normalising, so directions come from a
            // square and diagonals turn up more often than the axes.
            Vector2 dir = new Vector2(Random.Range(0, 2f) - 1, Random.Range(0, 2f) - 1);
            dir.Normalize();
            float diff = Random.Range(1.5f, moveRadius);
            // Example: a direction of (0.6, 0.8) and a diff of 2 put the target 1.2 units right
            // and 1.6 units up from initPos.
            targetPos = initPos + (dir * diff);
        }

        // Update is called once per frame
        void Update()
        {
            if (isMoving)
            {
                Vector2 moving=new Vector2(0, 0);
                if (lerpingActive)
                {
                    // Lerp covers the fraction deltaTime times movingSpeed of the remaining gap,
                    // which is about 8% per frame at speed 5 and 60 fps. The gap shrinks
                    // geometrically, so the 0.01 threshold in targetReached is what ends each leg.
                    moving.x = Mathf.Lerp(transform.position.x, targetPos.x, Time.deltaTime * movingSpeed);
                    moving.y = Mathf.Lerp(transform.position.y, targetPos.y, Time.deltaTime * movingSpeed);
                }
                else
                {
                    moving.x = Mathf.MoveTowards(transform.position.x, targetPos.x, Time.deltaTime * movingSpeed*GameSettings.Instance.gameParams.gameSpeedMultiplier);
                    moving.y = Mathf.MoveTowards(transform.position.y, targetPos.y, Time.deltaTime * movingSpeed*GameSettings.Instance.gameParams.gameSpeedMultiplier);
                
                }
                // Assigning a Vector2 to the position sets z to 0.
                transform.position = moving;
                if (targetReached())
                {
                    findNextPos();
                }
            }
        }
        bool targetReached()
        {
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), targetPos) < 0.01f)
            {
                return true;
            }
            else
                return false;
        }
    }
}
