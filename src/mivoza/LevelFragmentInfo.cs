/*
 * Gives the world-space left and right edges of a fragment from its two ElementSize ends.
 */
using UnityEngine;

namespace mivoza
{
    public class LevelFragmentInfo : MonoBehaviour
    {
        public ElementSize left;
        public ElementSize right;

        public float getLeftEnd()
        {
            float x = left.transform.position.x;
            // Abs makes the edge always lie left of the element, whatever the sign; x 5 with
            // minPosition.x -2 gives 3.
            x -= Mathf.Abs(left.minPosition.x);
            return x;
        }

        public float getRightEnd()
        {
            float x = right.transform.position.x;
            x += Mathf.Abs(right.maxPosition.x);
            return x;
        }
    }
}
