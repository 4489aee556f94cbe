/*
 * Cycles spikes through four states that share one counter. They wait showTime while shown, slide
 * to hidePos, wait showOffset while hidden, then slide back to the position recorded at Start. A
 * sound plays at the start of each slide.
 */
using UnityEngine;

public class DynamicSpikes : MonoBehaviour
{
    public AudioSource showSpikesSound;
    public AudioSource hideSpikesSound;
    public float showOffset = 2;
    public float showTime = 1;
    public float moveSpeed = 1;
    public Transform hidePos;

    private float counter;
    private BoxCollider2D colliderBox;
    private SpriteRenderer sr;
    private Vector2 showPos;
    /// <summary>
    /// Starting at 1 means the spikes begin shown: 1 is the shown wait, 2 the hiding slide, 3 the
    /// hidden wait and 4 the showing slide.
    /// </summary>
    private int state = 1;
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        colliderBox = GetComponent<BoxCollider2D>();
        counter = 0;
        // Captured once, so the spikes always return to where they were placed at Start, even if
        // hidePos moves.
        showPos = transform.position;
    }
    void Update()
    {
        if (state == 1)
        {
            counter += Time.deltaTime;
            if (counter > showTime)
            {
                counter = 0;
                state = 2;
                hideSpikesSound.Play();
            }
        }
        else if (state == 2)
        {
            // Each slide lasts until the counter reaches 1, whatever moveSpeed is; Lerp clamps t
            // at 1, so with moveSpeed 2 the spikes reach hidePos at 0.5 s and stay there for the
            // rest of the second.
            Vector2 newPos = Vector2.Lerp(showPos, hidePos.position, counter * moveSpeed);
            transform.position = newPos;
            counter += Time.deltaTime;
            if (counter >= 1)
            {
                counter = 0;
                state = 3;
            }
        }
        else if (state == 3)
        {
            counter += Time.deltaTime;
            if (counter >= showOffset)
            {
                counter = 0;
                showSpikesSound.Play();
                state = 4;
            }
        }
        else if (state == 4)
        {
            Vector2 newPos = Vector2.Lerp(hidePos.position, showPos, counter * moveSpeed);
            transform.position = newPos;
            counter += Time.deltaTime;
            if (counter >= 1)
            {
                counter = 0;
                state = 1;
            }
        }
    }
}
