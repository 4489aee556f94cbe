/*
 * Moves an object back and forth between startMove and targetMove, and spins it about z unless
 * rotateAround is set. Start reparents both markers to the object's own parent so they stay put as
 * it moves. Update steps toward currentTarget, then switches target once within 0.01 units.
 */
using UnityEngine;

namespace mivoza
{
public class MovingRotElement : MonoBehaviour {
    public float rotSpeed = 1.0f;
    public Space RotSpace = Space.Self;
    public bool isRotating = true;
    public bool isMoving = true;

    public Transform targetMove;
    public Transform startMove;
    public float movingSpeed = 10.0f;    
    private Transform currentTarget;
    public bool lerpingActive; 
    public Transform rotateAround;

    /// <summary>
    /// 1 while heading to targetMove, 0 while heading to startMove.
    /// </summary>
    private int target = 1;

	// Use this for initialization
	void Start () {
        if(targetMove != null)
        {
           currentTarget = targetMove;
        }
        Transform commonParent = transform.parent;
	    if(targetMove != null){
            // startMove must be assigned whenever targetMove is.
            startMove.SetParent(commonParent);
            targetMove.SetParent(commonParent);
        }
	}
	
	// Update is called once per frame
	void Update () {

        // Movement needs targetMove set, since currentTarget is only assigned from it; without it
        // the element only spins.
        if (isMoving && targetMove != null)
        {
            Vector2 currentPos = new Vector2(0.0f, 0.0f);

            if(lerpingActive)
            {
                // Lerp covers a fraction of the remaining gap each frame. With deltaTime 0.016,
                // movingSpeed 10 and multiplier 1, it closes 16% per frame, easing in, and the
                // 0.01 threshold ends each leg.
                currentPos.x = Mathf.Lerp(transform.position.x, currentTarget.position.x, Time.deltaTime * movingSpeed * GameSettings.Instance.gameParams.gameSpeedMultiplier);
                currentPos.y = Mathf.Lerp(transform.position.y, currentTarget.position.y, Time.deltaTime * movingSpeed * GameSettings.Instance.gameParams.gameSpeedMultiplier);
            }
            else
            {
                // MoveTowards moves at constant speed without overshoot, 10 units per second at
                // multiplier 1.
                currentPos.x = Mathf.MoveTowards(transform.position.x, currentTarget.position.x, Time.deltaTime * movingSpeed * GameSettings.Instance.gameParams.gameSpeedMultiplier);
                currentPos.y = Mathf.MoveTowards(transform.position.y, currentTarget.position.y, Time.deltaTime * movingSpeed * GameSettings.Instance.gameParams.gameSpeedMultiplier);
            }

            // Assigning a Vector2 sets z to 0.
            transform.position = currentPos;
        }
        if (isRotating && rotateAround == null)
        {
            // rotSpeed is in degrees per second and, unlike movement, is not scaled by the game
            // speed multiplier.
            transform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * rotSpeed , RotSpace);
        }



        if(targetMove != null && targetReached())
        {
            if(target == 1)
            {
                currentTarget = startMove;
                target = 0;
            }
            else
            {
                currentTarget = targetMove;
                target = 1;
            }
        }

	}

    bool targetReached()
    {
        if(Vector2.Distance(new Vector2(transform.position.x, transform.position.y), currentTarget.position) < 0.01f)
        {
            return true;
        }
        return false;
    }
}
}
