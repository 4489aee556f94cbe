/*
 * Plays a crumble animation once platformCollider has become solid and the player is grounded,
 * then hides the platform and shows its broken parts. The destroyed flag allows the start only
 * once. While destroying is true, Update steps through destroySprites about every 0.03 seconds.
 */
using UnityEngine;

namespace mivoza
{
    public class DestructablePlatform : MonoBehaviour
    {
        public BoxCollider2D platformCollider;
        public GameObject partsParent;
        private bool destroyed=false;
        private bool destroying=false;
        public Sprite[] destroySprites;
        private SpriteRenderer rend;
        private int currentIndex;
        private float timer;
        public AudioSource destroyAudio;
        private PlayerController player;
        void Start()
        {
            player=GameSettings.Instance.playerBody.GetComponent<PlayerController>();
        }

        // Update is called once per frame
        void Update()
        {
            // The grounded check reads only the player's flag and not which surface the player is
            // standing on.
            if (!platformCollider.isTrigger&&player.grounded&&!destroyed)
            {
                destroyed=true;
                destroying = true;
                // The renderer is looked up only when the break starts, so it is null until then.
                rend = GetComponent<SpriteRenderer>();
                rend.sprite = destroySprites[0];
                currentIndex = 0;
                // A random pitch and volume make the break sound vary each time.
                destroyAudio.pitch=Random.Range(0.9f,1.1f);
                destroyAudio.volume=Random.Range(0.8f,0.87f);
                destroyAudio.Play();
            }
            if (destroying)
            {
                timer+=Time.deltaTime;
                // At most one frame advances per Update, so at low frame rates each sprite stays
                // longer than 0.03 s. Example: with 5 sprites, indices 0 to 4 are shown, and the
                // next step ends the sequence.
                if (timer>=0.03f)
                {
                    currentIndex++;
                    if (currentIndex < destroySprites.Length)
                    {
                        timer = 0.0f;
                        rend.sprite = destroySprites[currentIndex];
                    }
                    else
                    {
                        // Going past the last sprite hides the renderer, disables the collider and
                        // activates the parts object.
                        destroying = false;
                        rend.enabled = false;
                        platformCollider.enabled = false;
                        partsParent.SetActive(true);
                    }
                }
            }
        }
    }
}
