/*
 * Shared player-hit handling: when disableSpriteOnHit is set and sr is assigned, a hit hides the
 * sprite. Subclasses such as ButtonBase extend OnPlayerHit.
 */
using UnityEngine;

namespace mivoza
{
    public class OnPlayerHitBase : MonoBehaviour
    {
        public bool disableSpriteOnHit;
        public SpriteRenderer sr;
        public virtual void OnPlayerHit(PlayerDeadFall element)
        {
            if (disableSpriteOnHit && sr!=null)
            {
                sr.enabled = false;
            }
        }
    }
}
