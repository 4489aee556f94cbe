/*
 * Base for objects that a ButtonBase notifies; its onClick does nothing unless a subclass
 * overrides it.
 */
using UnityEngine;
namespace mivoza
{
public class OnButtonClick : MonoBehaviour {
    
    public virtual void onClick()
    {

    }

}
}
