using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// One carousel slot; it takes a world's object as its child at localOffset.
/// </summary>
public class MenuPanelElement : MonoBehaviour
{
    public WorldElement currentElement;

    public Vector2 localOffset;

    public Sprite lockedSprite;

    public void setElement(WorldElement elem)
    {
        // clear previous element

        if(currentElement!=null)
        {
            if (currentElement.worldObj != null && currentElement.worldObj.transform.parent == transform)
            {
                // The old world object is detached so it does not follow this slot when the slot
                // moves; one that another slot has taken since stays there.
                currentElement.worldObj.transform.SetParent(null);
            }
        }

        currentElement = elem;
        // worldObj must not be null, or this throws.
        currentElement.worldObj.transform.SetParent(gameObject.transform);

        
        currentElement.worldObj.transform.localPosition = localOffset;
    }

    public void onPlay()
    {
        SceneManager.LoadScene(currentElement.worldScene);
    }
}
