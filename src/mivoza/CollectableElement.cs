/*
 * Makes a pickup bob up and down at a random speed and height until the player collects it. Start
 * samples the bobbing range from GameSettings, and Update applies it, or, once FixedUpdate turns
 * on magnet following, moves the pickup toward the player body. When a Player-tagged collider
 * touches it, OnTriggerEnter2D updates GameSettings flags and counters, detaches its sound and
 * effects so they can finish, and destroys the pickup.
 */
using UnityEngine;

namespace mivoza
{
  public class CollectableElement : MonoBehaviour
  {
    float moveSpeed;
    float moveDistance;
    /// <summary>
    /// This is the base height captured in Start, and it is the lowest point of the bob.
    /// </summary>
    float initY;

    public ParticleSystem  collectEffect;

    public enum ElementType
    {
      ET_DEFAULT,
      ET_MAGNES,
      ET_SLOWMOTION,
      ET_SHIELD,
      ET_SPEEDUP,
      ET_EXTRAJUMP,
      ET_SMALLJUMP
    }

    public ElementType elementType;
    public void Start() {
      moveSpeed = Random.Range(GameSettings.Instance.minCollectableSpeed, GameSettings.Instance.maxCollectableSpeed);
      moveDistance =  Random.Range(GameSettings.Instance.minDistanceCollectable, GameSettings.Instance.maxDistanceCollectable);
      initY = transform.position.y;

      collectEffect.gameObject.SetActive(false);
    }
    public GameObject collectAnim;

    // Update is called once per frame
    private void Update() {
      if(!followingPlayerActive)
      {
        // Mathf.PingPong keeps the offset between 0 and moveDistance: with moveSpeed 2,
        // moveDistance 0.5 and Time.time 1.1 it returns 0.2, so y becomes initY + 0.2.
        transform.position = new Vector3(transform.position.x, initY + Mathf.PingPong(Time.time * moveSpeed, moveDistance), transform.position.z);
      }
      else{
        // Assigning the Vector2 result sets z to 0, and the pickup moves at most speed units per
        // second.
        transform.position = Vector2.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
      }
    }

    private bool followingPlayerActive = false;
    private Transform target;
    private float speed = 10;

     /// <summary>
     /// Nothing resets followingPlayerActive, so once a default pickup within 5 units starts
     /// following, it keeps following.
     /// </summary>
     private void FixedUpdate() {
      if(GameSettings.Instance.isMagnesBonusActive && !followingPlayerActive)
      {
        if(elementType == ElementType.ET_DEFAULT)
        {
          Vector2 endPosition = GameSettings.Instance.playerBody.transform.position;
          float distanceFromPlayer = Vector2.Distance(transform.position,endPosition);
          if(distanceFromPlayer < 5)
          {
            followingPlayerActive = true;
            // Unparenting lets the pickup move in world space without being carried by its former
            // parent.
            transform.parent = null;
            target = GameSettings.Instance.playerBody.transform;
          }
        }
      }
     }

    public AudioSource hitSound;

    void OnTriggerEnter2D(Collider2D other) {

      // Contacts during after-death protection are ignored, and the pickup stays.
      if(other.tag == "Player" && !GameSettings.Instance.isAfterDeadProtectionActive)
      {
        if(elementType == ElementType.ET_DEFAULT)
        {
          GameSettings.Instance.CollectedElementsType0++;

          if(hitSound != null)
          {
            hitSound.Play();
            hitSound.gameObject.transform.parent = null;
            Destroy(hitSound.gameObject, 1);
          }

        }
        else if(elementType == ElementType.ET_MAGNES &&  !GameSettings.Instance.isMagnesBonusActive)
        {
          GameSettings.Instance.collectedMagnes = true;
          GameSettings.Instance.CollectedPowerups +=1;
        }
        else if(elementType == ElementType.ET_SHIELD &&  !GameSettings.Instance.isShieldBonusActive)
        {
          GameSettings.Instance.collectedShield = true;
          GameSettings.Instance.CollectedPowerups +=1;
        }
        else if(elementType == ElementType.ET_SLOWMOTION &&  !GameSettings.Instance.isSlowmotionBonusActive)
        {
          GameSettings.Instance.collectedSlowmotion = true;
          GameSettings.Instance.CollectedPowerups +=1;
        }
        else if(elementType == ElementType.ET_SPEEDUP &&  !GameSettings.Instance.isSpeedupBonusActive)
        {
          GameSettings.Instance.collectedSpeedup = true;
          GameSettings.Instance.CollectedPowerups +=1;
        }
        else if(elementType == ElementType.ET_EXTRAJUMP &&  !GameSettings.Instance.isExtraJumpBonusActive)
        {
          GameSettings.Instance.collectedExtraJump = true;
          GameSettings.Instance.CollectedPowerups +=1;
        }
        else if(elementType == ElementType.ET_SMALLJUMP &&  !GameSettings.Instance.isSmallJUmpBonusActive)
        {
          GameSettings.Instance.collectedSmallJump = true;
          GameSettings.Instance.CollectedPowerups +=1;
        }

        if(collectEffect != null)
        {
          collectEffect.gameObject.SetActive(true);
          // Detaching the effect before Destroy(this.gameObject) lets it outlive the pickup until
          // its own timer ends.
          collectEffect.transform.parent = null;
          collectEffect.Play();
          Destroy(collectEffect.gameObject, collectEffect.duration - 0.1f);
        }
        if(collectAnim != null)
        {
          collectAnim.SetActive(true);
          collectAnim.transform.parent = null;
          Destroy(collectAnim, 0.12f);
        }

        Destroy(this.gameObject);
      }
    }
  }
}
