/*
 * A player hit runs the base handling, swaps the inherited sr to the pressed sprite, hides toOff,
 * then calls onClick on each listener in array order.
 */
using UnityEngine;

namespace mivoza
{
    public class ButtonBase : OnPlayerHitBase
    {
       public OnButtonClick[] listeners;
       public Sprite onClickSwitch;
       public SpriteRenderer toOff;

        public override void OnPlayerHit(PlayerDeadFall element)
        {
            base.OnPlayerHit(element);
            sr.sprite = onClickSwitch;
            toOff.enabled = false;
            foreach (OnButtonClick li in listeners)
            {
                li.onClick();
            }
        }
    }
}
