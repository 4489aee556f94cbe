/*
 * A collectible puzzle piece that bobs up and down in place and is saved as collected in
 * PlayerPrefs. Start removes the piece at once if its index was already collected. When the player
 * touches it, it records the index, raises a running total, plays its sound, effect and animation,
 * and destroys itself. Each of those three child objects is detached first so it outlives the
 * piece.
 */
using UnityEngine;
using mivoza;

public class PuzzleElement : MonoBehaviour {

    public int puzzleIndex;
    public float moveSpeed;
    public float moveDistance = 1f; 
    float initY;
    float speed = 10f;
    public ParticleSystem collectEffect;
    bool followingPlayerActive = false;
    public GameObject collectAnim;
    public AudioSource hitSound;

    public void Start()
    {
        
        // Stored once so the bob in Update always moves from the height where the piece was
        // placed, not from where it is now.
        initY = this.transform.position.y;
        collectEffect.gameObject.SetActive(false);
        // The key holds one flag per piece; for example, index 3 gives "Puzzle3". A stored 1 means
        // a past collection, so the piece is removed as the scene loads.
        string str = "Puzzle" + puzzleIndex.ToString();
        int res = PlayerPrefs.GetInt(str, 0);
        if (res == 1)
        {
            Destroy(this.gameObject);
        }
    }

    void Update()
    {
        // PingPong keeps y between initY and initY + moveDistance, so the piece only rises above
        // its start. For example, moveSpeed 2, moveDistance 1 and time 0.75 give 1.5, which folds
        // back to 0.5.
        transform.position = new Vector3(transform.position.x,
            initY + Mathf.PingPong(Time.time * moveSpeed, moveDistance), transform.position.z);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only the player collects the piece; during the after-death protection it stays.
        if (other.tag == "Player" && !GameSettings.Instance.isAfterDeadProtectionActive)
        {
            string str = "Puzzle" + puzzleIndex.ToString();
            PlayerPrefs.SetInt(str, 1);

            // A second collection of the same index can't happen in later loads, because Start
            // destroys the piece, so this count grows once per piece.
            int res = PlayerPrefs.GetInt("PuzzleCount", 0);
            PlayerPrefs.SetInt("PuzzleCount", res + 1);

            if (hitSound)
            {
                hitSound.Play();
                // Detaching from the piece keeps the sound playing after Destroy(this.gameObject)
                // below; its own timer removes it one second later.
                hitSound.gameObject.transform.parent = null;
                Destroy(hitSound.gameObject, 1f);
            }

            if (collectEffect != null)
            {
                collectEffect.gameObject.SetActive(true);
                collectEffect.transform.parent = null;
                collectEffect.Play();
                // The effect object is removed 0.1 s before the effect's configured duration ends.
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
