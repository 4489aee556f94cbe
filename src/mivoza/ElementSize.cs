/*
 * Holds a 2D element's width and height, plus its edge distances from the pivot: maxPosition to
 * the right and top, minPosition to the left and bottom. Placement code such as AttachTo reads
 * these. Start first builds them from all BoxCollider2D bounds in the hierarchy. It can then take
 * width and height from the sprite texture, then rebuild everything from child ElementSize
 * objects. getCenterPos and getCorners turn the extents into world-space points.
 */
using UnityEngine;

namespace mivoza{
	public class ElementSize : MonoBehaviour {
		public float elementWidth;
		public float elementHeight;
		public Vector2 maxPosition = new Vector2(0f, 0f);
		public Vector2 minPosition = new Vector2(0f, 0f);
		public bool sizeFromSprite;
		public bool disableBoxCollidersInGame;
		public float offsetY;
		public float offsetX;
		public bool sizeFromChilds;

		/// <summary>
		/// The getter adds offsetX but the setter stores the value as given, so writing back a
		/// value read from here widens the stored width by offsetX.
		/// </summary>
		public float ElementWidth
		{
			get {return elementWidth + offsetX;}
			set {elementWidth=value;}
		}

		public float ElementHeight
		{
			get {return elementHeight;}
			set {elementHeight=value;}
		}
		
		public void Start ()
		{
			calculateBounds(true);
			if (sizeFromSprite) {
				getSizeFromSprite();
			}
			if(sizeFromChilds){
					calculateBoundsFromChilds();
				
			}
		}
		
		public void getSizeFromSprite()
		{
			SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
			
			if(sr!=null){
				Sprite mySprite = sr.sprite;
				if(mySprite!=null){
					// Pixel size times 0.01 gives world units at 100 pixels per unit; for example,
					// a 256-pixel-wide texture gives width 2.56. The edge distances are left
					// unchanged.
					ElementHeight = mySprite.texture.height * 0.01f ;
					ElementWidth = mySprite.texture.width * 0.01f;
				}
			}
		}
		public Vector2 getCenterPos()
		{
			// Half the difference of the two edge distances is the centre's offset from the pivot.
			float w = (maxPosition.x - minPosition.x)*0.5f;
			float h = (maxPosition.y - minPosition.y)*0.5f;

			return new Vector2(this.transform.position.x + w , this.transform.position.y + h);
		}
		public Vector3[] getCorners()
		{
			float w = (maxPosition.x - minPosition.x)*0.5f;
			float h = (maxPosition.y - minPosition.y)*0.5f;

			// Returns the box's four edges as consecutive point pairs: left, bottom, right, then
			// top. The box is centred on the bounds centre, using the stored width and height.
			Vector3[] temp = new Vector3[8];
			temp[0]=new Vector3(this.transform.position.x - (elementWidth*0.5f)+w, this.transform.position.y + (elementHeight*0.5f)+h, this.transform.position.z);
			temp[1]=new Vector3(this.transform.position.x - (elementWidth*0.5f)+w, this.transform.position.y -  (elementHeight*0.5f)+h, this.transform.position.z);
			temp[2]=temp[1];
			temp[3]=new Vector3(this.transform.position.x + (elementWidth*0.5f)+w, this.transform.position.y -  (elementHeight*0.5f)+h, this.transform.position.z);
			temp[4]=temp[3];
			temp[5]=new Vector3(this.transform.position.x + (elementWidth*0.5f)+w, this.transform.position.y +  (elementHeight*0.5f)+h, this.transform.position.z);
			temp[6]= temp[5];
			temp[7]= temp[0];
			return temp;
		}
		
		public void calculateBoundsFromChilds() {
		
				ElementSize child = null;
				// If no child has an ElementSize, these start values remain, giving a width of
				// -2000.
				float minX = 1000;
				float maxX = -1000;
				float maxY = -1000;
				float minY = 1000;
				foreach (Transform t in this.transform) {
				child = t.GetComponent<ElementSize>();


					if(child!=null){
					child.getSizeFromSprite();
					Vector2 childPos = child.transform.localPosition;
					float halfW = child.elementWidth*0.5f;
					float halfH= child.elementHeight*0.5f;
						if(childPos.x - halfW < minX)
							minX = childPos.x - halfW;
						if(childPos.x + halfW > maxX)
							maxX = childPos.x + halfW;
						if(childPos.y + halfH > maxY)
							maxY = childPos.y + halfH;
						if(childPos.y - halfH < minY)
							minY = childPos.y - halfH;

					}

				}



				maxPosition = new Vector2 (maxX, maxY);
				// Distances from the pivot, as calculateBounds keeps them; offsetX widens only the
				// left side, and the ElementWidth getter adds it.
				minPosition = new Vector2 (offsetX-minX, -minY);
				ElementWidth =  maxX - minX;
				ElementHeight = maxPosition.y + minPosition.y;

		}

		public void calculateBounds(bool isInGame=false){
			// Grows a box that starts at this object's position to cover every BoxCollider2D found
			// in the hierarchy, so the pivot always lies inside it. For example, one collider
			// spanning x 2 to 6 with the pivot at 3 gives maxPosition.x 3, minPosition.x 1 and
			// width 4.
			BoxCollider2D [] childBoxColliders = this.GetComponentsInChildren<BoxCollider2D>();
			//Componets are evaluated of bottomlef ane up right corner
			//From this points we calculate the size of prefab.
			Vector3 maxBound = this.transform.position;
			Vector3 minBound = this.transform.position;
			foreach(BoxCollider2D tBox in childBoxColliders){
				
				Vector3 max = tBox.bounds.max;
				Vector3 min = tBox.bounds.min;
				
				if(maxBound.x < max.x)
					maxBound.x =max.x;
				
				if(maxBound.y < max.y)
					maxBound.y =max.y;
				
				if(minBound.x > min.x)
					minBound.x=min.x;
				
				if(minBound.y > min.y)
					minBound.y=min.y;
				// Colliders are disabled only when isInGame is true, as Start passes it, and
				// disableBoxCollidersInGame is set.
				if(isInGame && disableBoxCollidersInGame==true)
					tBox.enabled=false;
				
			}
			
			maxPosition = new Vector2(Mathf.Abs(maxBound.x- this.transform.position.x), Mathf.Abs (maxBound.y-this.transform.position.y));
			minPosition = new Vector2(Mathf.Abs(this.transform.position.x-minBound.x),  Mathf.Abs(this.transform.position.y- minBound.y));
			
			
			ElementWidth = maxPosition.x + minPosition.x;
			ElementHeight = maxPosition.y + minPosition.y;
			if(sizeFromSprite)
			{
				
				getSizeFromSprite();
			}
		}
	}
}
