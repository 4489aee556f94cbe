/*
 * Makes controledCollider solid when an object tagged PlayerPlatformHelper enters this trigger,
 * and turns it back into a trigger on exit if backToTrigger is set. With makePlayerChild, it
 * records the helper's parent as the player and pushes that player down while the platform drops.
 */
using UnityEngine;

public class PlatformControl : MonoBehaviour
{
    public Collider2D controledCollider;
    public bool backToTrigger = true;
    public bool makePlayerChild = false;

    private Transform player;
    private bool followPlatform;
    private float lastY;
    // Update is called once per frame
    void Update()
    {
        if (followPlatform)
        {
            // lastY only changes when the platform has moved down. After an upward move, dif stays
            // positive and no push happens until the platform falls below the last recorded low
            // point.
            float dif = transform.position.y - lastY;
            if (dif < 0)
            {
                // A fixed force of 1000 downward is added on every frame in which the platform has
                // dropped, so the player keeps contact with a sinking platform.
                player.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, -1000));
                lastY = transform.position.y;
            }
        }
    }
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "PlayerPlatformHelper")
        {
            if (makePlayerChild)
            {
                player = other.transform.parent;
                followPlatform = true;
                lastY = transform.position.y;
            }
            controledCollider.isTrigger = false;
            if (!backToTrigger)
            {
                // With backToTrigger off, the parent of this object is detached to the scene root
                // on every entry.
                transform.parent.SetParent(null);
            }

        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "PlayerPlatformHelper")
        {
            if (makePlayerChild)
            {
                // Only the following stops here; player and lastY keep their old values until the
                // next entry overwrites them.
                followPlatform = false;
            }
            if (backToTrigger)
            {
                controledCollider.isTrigger = true;
            }
        }
    }
}
