/*
 * Gives the world x of a fragment's outer edges. The right edge is the right element's centre plus
 * half its sprite texture width; the left edge is the left element's centre minus that half-width,
 * plus leftOffsetToNextFragment. Both use 100 pixels per unit, and a missing element gives 0.
 */
using UnityEngine;
namespace mivoza{
	public class FragmentInfo : MonoBehaviour {

		public float leftOffsetToNextFragment;
		public GameParams levelParams;
		public GameObject leftElement;
		public GameObject rightElement;
		public float getRightEnd()
		{
			  if(rightElement==null)
				return 0;
			float texOffsetx = getRightTexOffset ();
				return rightElement.transform.position.x  + texOffsetx;
		}
		
		public float getRightTexOffset()
		{
			Sprite mySprite = rightElement.GetComponent<SpriteRenderer>().sprite;
			return mySprite.texture.width*0.01f*0.5f;
		}
		
		
		public float getLeftEnd()
		{
			if(leftElement==null)
				return 0;
			float texOffsetx = getLeftTexOffset ();
			return leftElement.transform.position.x  - texOffsetx +leftOffsetToNextFragment;
		}
		
		public float getLeftTexOffset()
		{
			Sprite mySprite = leftElement.GetComponent<SpriteRenderer>().sprite;
			return mySprite.texture.width*0.01f*0.5f;
			
		}
	}

}
