/*
 * Shows the charge indicator: setLaserAnim enables this sprite and fires triggers on its own
 * animator and the main one, while disableLaserAnim only hides the sprite. Components are cached
 * in Start, so both calls need Start to have run.
 */
using UnityEngine;

namespace mivoza
{
    public class LaserLoading : MonoBehaviour
    {

        private Animator anim;
        private SpriteRenderer sr;

        public Animator mainSpriteAnimator;
        
        
        // Use this for initialization
        void Start()
        {
            anim = GetComponent<Animator>();
            sr = GetComponent<SpriteRenderer>();

        }

        public void setLaserAnim()
        {
            sr.enabled = true;
            anim.SetTrigger("laserActive");

            mainSpriteAnimator.SetTrigger("loadingActive");
        }

        public void disableLaserAnim()
        {
            sr.enabled = false;
        }
    }
}
