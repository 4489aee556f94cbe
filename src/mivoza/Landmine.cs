/*
 * On a player hit, deactivates the given PlayerDeadFall, reveals the effects object, stops and
 * hides the animator's object, optionally hides the sprite, and disables the effector half a
 * second later. Each optional reference is null-checked, but element is used first without a check
 * and so must be non-null.
 */
using UnityEngine;

namespace mivoza
{
    public class Landmine : MonoBehaviour
    {
        public GameObject effectsParent;
        public Animator anim;
        public bool disableSpriteOnHit;
        public SpriteRenderer sr;
        public GameObject effector;
        public void OnPlayerHit(PlayerDeadFall element)
        {
            element.deactivate();
            if (effectsParent != null)
            {
                effectsParent.SetActive(true);
            }
            if (anim != null)
            {
                anim.Stop();
                anim.gameObject.SetActive(false);
            }
            if (sr != null && disableSpriteOnHit)
            {
                sr.enabled = false;
            }
            if (effector != null)
            {
                Invoke("resetEffector", 0.5f);
            }
        }
        void resetEffector()
        {
            effector.SetActive(false);
        }
    }
}
