/*
 * Slides three panels horizontally as a carousel. The panels sit at -d, 0 and +d, where d is
 * nextPanel's starting x recorded by StartPanels. dragEnd decides whether a drag went far enough
 * to change panel or should snap back. Update then shifts all three panels each frame until the
 * target crosses x 0, snaps it there, rotates the prev/current/next references, moves the far
 * panel to the other side, and calls updateOnMoveEnd for subclasses.
 */
using UnityEngine;

public class MoveablePanels : MonoBehaviour {

 

    public float moveSpeed = 1;

    public GameObject currentPanel;
    public GameObject prevPanel;
    public GameObject nextPanel;

    public float minSwipeOffset = 100;
    private GameObject targetElement;
    private bool isMoving;
    private float initElementsDistance;
    int moveDir = 1;

    public void StartPanels()
    {
         initElementsDistance = nextPanel.transform.localPosition.x;
    }
    public bool isStillMoving()
    {
        return isMoving;
    }

    public void dragEnd()
    {
        // For example, with d 800 and minSwipeOffset 100: next dragged left past 700 goes forward,
        // prev dragged right past -700 goes back, and anything less snaps back.
        if (nextPanel.transform.localPosition.x < initElementsDistance- minSwipeOffset)
        {
            moveToNext();
        }
        else if (prevPanel.transform.localPosition.x > -initElementsDistance + minSwipeOffset)
        {
            moveToPrev();
        }
        else
        {
            restoreCurrent();
        }
    }

    public void restoreCurrent()
    {
        isMoving = true;
        targetElement = currentPanel;
        // The current panel is pulled back toward 0. If it already sits exactly at 0, no movement
        // starts.
        if (currentPanel.transform.localPosition.x > 0)
        {
            moveDir = -1;
        }
        else if (currentPanel.transform.localPosition.x < 0)
        {
            moveDir = 1;
        }
        else
        {
            isMoving = false;
        }
    }

    public virtual void moveToNext()
    {
        
        targetElement = nextPanel;

        moveDir = -1;
        isMoving = true;


    }

    public virtual void moveToPrev()
    {
       
        targetElement = prevPanel;

        moveDir = 1;
        isMoving = true;



    }

    public virtual void updateOnMoveEnd()
    {
      
    }

    private void Update()
    {

        if (isMoving)
        {
            // moveSpeed is in local units per second and uses scaled time, so a time scale of 0
            // stops the slide.
            float offset = Time.deltaTime * moveDir * moveSpeed;
            prevPanel.transform.localPosition +=  new Vector3(offset, 0);
            currentPanel.transform.localPosition +=  new Vector3(offset, 0);
            nextPanel.transform.localPosition +=  new Vector3(offset, 0);

            // The slide ends once the target crosses 0 in its direction of travel. Any overshoot,
            // up to one frame's offset, is removed by the snap below.
            if ((targetElement.transform.localPosition.x < 0 && moveDir == -1) ||
            (targetElement.transform.localPosition.x > 0 && moveDir == 1))
            {
                isMoving = false;

                targetElement.transform.localPosition = new Vector2(0, targetElement.transform.localPosition.y);
                if (targetElement == prevPanel)
                {
                    // Going back: the old next panel jumps to -d and becomes prev, and the old
                    // current becomes next.
                    nextPanel.transform.localPosition = new Vector2(-initElementsDistance, nextPanel.transform.localPosition.y);
                    prevPanel = nextPanel;
                    nextPanel = currentPanel;
                    currentPanel = targetElement;
                    
                   
                }
                else if (targetElement == nextPanel)
                {
                    // Going forward: the old prev panel jumps to +d and becomes next. A snap back
                    // matches neither branch but still calls updateOnMoveEnd.
                    nextPanel = prevPanel;
                    nextPanel.transform.localPosition = new Vector2(initElementsDistance, nextPanel.transform.localPosition.y);
                    prevPanel = currentPanel;
                    currentPanel = targetElement;
                    

                }

                updateOnMoveEnd();
            }
        }
    }
}
