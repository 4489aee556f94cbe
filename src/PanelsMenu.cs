/*
 * Turns touch drag events into movement of a MoveablePanels carousel. onDragStart records the
 * first touch and the current panel's position, unless a slide is running. onDrag shifts all three
 * panels by the touch's horizontal change, limited to possibleOffset on either side of that start.
 * onDragEnd hands over to dragEnd, which picks the next panel, the previous one or a snap back.
 */
using UnityEngine;

public class PanelsMenu : MonoBehaviour {

    public GameObject main;
    public float possibleOffset = 300;

   

    public MoveablePanels panelControl;
    private bool isDraging;
    Vector3 pos;
    Vector3 currentStartPos;

   

    public void onDragStart()
    {
        if (panelControl.isStillMoving())
        {
            return;
        }
        Debug.Log("on drag start!");
        isDraging = true;
        // Reads Input.touches[0], so at least one touch must be active.
        pos = Input.touches[0].position;
        currentStartPos = panelControl.currentPanel.transform.localPosition;
    }

    public void toMenu()
    {
        this.gameObject.SetActive(false);
        main.SetActive(true);
    }
    
    public void onDragEnd()
    { 
        // Only a drag that began may end one.
        if (!isDraging)
        {
            return;
        }
        // Cleared before dragEnd, so a later end event without a new start does nothing.
        isDraging = false;
        panelControl.dragEnd();
    }

    // if called from Listener , then interval between calls is based on frame rate
    public void onDrag()
    {
        
        if(isDraging)
        {
            float offset = Input.touches[0].position.x - pos.x;
            pos = Input.touches[0].position;

             // For example, with a start x of 0 and possibleOffset 300, a step that would put the
             // panel at 320 is dropped entirely, not clamped to 300.
             if (panelControl.currentPanel.transform.localPosition.x + offset <= currentStartPos.x + possibleOffset &&
                 panelControl.currentPanel.transform.localPosition.x + offset >= currentStartPos.x - possibleOffset)
            {
                panelControl.prevPanel.transform.position += new Vector3(offset, 0);
                panelControl.currentPanel.transform.position += new Vector3(offset, 0);
                panelControl.nextPanel.transform.position += new Vector3(offset, 0);
            }
        }
    }
}
