/*
 * Moves a projectile in a straight line at speed units per second once a start method is called.
 * It removes itself on a world hit, a player hit, or after four seconds alive. Before removal, the
 * optional destroy effect is detached, played and destroyed two seconds later, so it outlives the
 * missile.
 */
using UnityEngine;

namespace mivoza
{
    public class ElectricMissle : MonoBehaviour
    {
        public Vector3 moveDir;
        public float speed = 1;
        public ParticleSystem destroyEffect;
        private SpriteRenderer sr;
        public bool isMoving;
        // Use this for initialization
        void Start()
        {
            sr = GetComponent<SpriteRenderer>();
        }
        /// <summary>
        /// This name matches the message that DestroyOnTriggerEnter sends, so a world hit reaches
        /// this method that way.
        /// </summary>
        public void onWorldElementHit()
        {
            if (destroyEffect != null)
            {
                destroyEffect.transform.SetParent(null);
                destroyEffect.Play();
                Destroy(destroyEffect.gameObject, 2);
            }
            Destroy(gameObject);
        }
        public void OnPlayerHit(PlayerDeadFall element)
        {
            // Null is allowed here, which lets the timeout reuse this path without a player.
            if (element != null)
            {
                element.deactivate();
            }
            sr.enabled = false;
            if (destroyEffect != null)
            {
                destroyEffect.transform.SetParent(null);
                destroyEffect.Play();
                Destroy(destroyEffect.gameObject, 2);
            }
            Destroy(gameObject);
        }
        public void startMovingLocalDir()
        {
            isMoving = true;
            // transform.up is read only once, so rotating the missile later does not change its
            // course.
            moveDir = transform.up;
        }
        public void startMoving(Vector3 dir)
        {
            isMoving = true;
            moveDir = dir;
        }
        private float liveTimer;
        void Update()
        {
            liveTimer += Time.deltaTime;
            // Setting the timer to -100 keeps the timeout from firing again before Destroy takes
            // effect.
            if (liveTimer >= 4)
            {
                OnPlayerHit(null);
                liveTimer = -100;
            }
            if (isMoving)
            {
                transform.position += moveDir * speed * Time.deltaTime;
            }
        }
    }
}
