/*
 * Builds and maintains a 2D level fragment: a floor row and an optional upper row of tiles cloned
 * from template children, with end caps at the row ends and physics colliders along the rows.
 * generateLevel creates the whole hierarchy from scratch. ReconnectLevel, run from Awake, instead
 * reads an existing hierarchy back into the element tables and then calls UpdateLevel. UpdateLevel
 * adds or removes caps to match which tiles are currently active, then destroys and regenerates
 * the colliders so that each run of consecutive active tiles gets one collider. Tile spacing and
 * collider sizes come from sprite texture widths divided by pixelScale.
 */
using UnityEngine;
using System.Collections.Generic;

namespace mivoza{
	/// <summary>
	/// ExecuteInEditMode makes Awake run in the editor as well, so loading the scene reconnects any
	/// fragment already under this object.
	/// </summary>
	[ExecuteInEditMode]
	public class LevelFragmentCreator : MonoBehaviour {

		/// <summary>
		/// pixelScale is the pixels-per-unit divisor behind every pixelSize below; at 100, a 256 px
		/// wide texture spans 2.56 units.
		/// </summary>
		[Header("Basic")]
		public int pixelScale = 100;

		/// <summary>
		/// A pixel count, converted with pixelSize and added to heightOffsetUpper; 50 at a
		/// pixelScale of 100 lifts the upper row by 0.5.
		/// </summary>
		public int upperPlatformSpriteOffset;

		/// <summary>
		/// Only y is read, as the local height of upper-row caps; floor caps sit at y 0.
		/// </summary>
		public Vector2 endsOffset = new Vector2 (0, 5);
		/// <summary>
		/// All four marker objects made by generateLevel start at this local position.
		/// </summary>
		public Vector3 playerStartPos;
		/// <summary>
		/// These two flags only affect the floor row in generateLevel; the upper row gets both caps
		/// regardless.
		/// </summary>
		public bool addLeftEnd = true;
		public bool addRightEnd = true;

		[Header("Level Links")]
		public GameObject floorParent;
		public GameObject levelParent;
		public GameObject upperParent;

		[Header("Upper Platform")]
		public Sprite upperMiddleElement;
		public Sprite upperLeftEnd;
		public Sprite upperRightEnd;
		public float upperColliderSizeMul;
		public float upperColliderYOffset;
		/// <summary>
		/// Entries follow sibling order under upperParent, so index order is left to right.
		/// </summary>
		public LevelElement[] upperElements;

		/// <summary>
		/// ReconnectLevel overwrites this with the child count of upperParent.
		/// </summary>
		public int upperElementsPerFragment;
		private GameObject upperPrefabMiddle;
		private GameObject upperPrefabLeftEnd;
		private GameObject upperPrefabRightEnd;
		/// <summary>
		/// The prefab needs a PlatformControl, and its first Collider2D must be a BoxCollider2D,
		/// because addColliderForUpper casts it and resizes it.
		/// </summary>
		public GameObject platformTriggerPrefab;
		public PhysicsMaterial2D upperMat;
		/// <summary>
		/// Holds both the box collider objects and the trigger prefab instances, so UpdateLevel can
		/// destroy them all before regenerating.
		/// </summary>
		private List<GameObject> collidersUpper;
		public float heightOffsetUpper;

		[Header("Floor")]
		public Sprite floorMiddleElement;
		public Sprite floorLeftEnd;
		public Sprite floorRightEnd;
		/// <summary>
		/// A null table means no fragment is loaded, and UpdateLevel then does nothing.
		/// </summary>
		public LevelElement[] LevelElements;
		public int LevelElementsPerFragment;
		private GameObject floorPrefabMiddle;
		private GameObject floorPrefabLeftEnd;
		private GameObject floorPrefabRightEnd;
		public float floorColliderSizeMul;
		public PhysicsMaterial2D floorMat;
		/// <summary>
		/// posXFloorOffset and heightOffsetFloor are reapplied on every UpdateLevel, so editing
		/// them moves an existing floor row.
		/// </summary>
		public float posXFloorOffset;
		private List<GameObject> collidersFloor;
		public float heightOffsetFloor;

		[Header("Background")]
		public GameObject backParent;
		public Sprite backgroundSprite;
		public int elementsCount;
		public int zOrder;

		/// <summary>
		/// Filled by getSizeFromSprite and used only as the background tile step.
		/// </summary>
		private Vector2 elementSize=new Vector2();

		/// <summary>
		/// Uses a fixed 0.01 instead of pixelScale, so a 512 px wide texture gives 5.12 units; with
		/// no sprite the previous size is kept.
		/// </summary>
		private void getSizeFromSprite()
		{
			if(backgroundSprite!=null)
			{
				elementSize.y = backgroundSprite.texture.height*0.01f;
				elementSize.x = backgroundSprite.texture.width*0.01f;
			}
		}

		/// <summary>
		/// Each call adds one more BackgroundLayer group; it requires levelParent but parents the
		/// group under backParent, which generateLevel assigns.
		/// </summary>
		public void addBackgroundLayer()
		{
			if (levelParent == null)
				return;

			getSizeFromSprite ();
			float actX = 0;
			GameObject newElement = null;
			GameObject subParent = new GameObject ();
			subParent.name = "BackgroundLayer";

			// Copies are laid edge to edge; with a width of 5.12 they land at x 0, 5.12, 10.24 and
			// so on.
			for (int i =0;i<elementsCount;i++)
			{
				newElement = new GameObject ();
				SpriteRenderer sr = newElement.AddComponent<SpriteRenderer>();
				sr.sprite = backgroundSprite;
				sr.sortingOrder = zOrder;
				newElement.transform.SetParent (subParent.transform);
				newElement.transform.localPosition = new Vector2 (actX, 0f);
				actX += elementSize.x;

			}

			subParent.transform.SetParent (backParent.transform);
			subParent.transform.localPosition = Vector2.zero;
		}

		private void Awake()
		{
			ReconnectLevel ();
		}
		/// <summary>
		/// Expects a child named Templates holding six template objects found by exact name; the
		/// floor and upper tiles and caps are Instantiate clones of these.
		/// </summary>
		void findTemplates()
		{
			Transform prefabs = this.transform.FindChild ("Templates");
			this.floorPrefabMiddle = prefabs.FindChild ("platforma_podloga_srodek").gameObject;
			this.floorPrefabLeftEnd = prefabs.FindChild ("platforma_podloga_zakonczenie_lewa").gameObject;
			this.floorPrefabRightEnd = prefabs.FindChild ("platforma_podloga_zakonczenie_prawa").gameObject;
			
			upperPrefabMiddle = prefabs.FindChild ("platforma1_srodek").gameObject;
			this.upperPrefabLeftEnd = prefabs.FindChild ("platforma1_zakonczenie_lewa").gameObject;
			this.upperPrefabRightEnd = prefabs.FindChild ("platforma1_zakonczenie_prawa").gameObject;
		}

		/// <summary>
		/// This rebuilds the element tables from an existing fragment in the hierarchy. It needs a
		/// child of this object tagged LevelParent, holding a child tagged FloorElements and, when
		/// the fragment has an upper row, one tagged UpperElements.
		/// </summary>
		public void ReconnectLevel()
		{
			// Templates are loaded first because the UpdateLevel call at the end may instantiate
			// new caps.
			findTemplates ();
			// The first child tagged LevelParent is taken; any later ones are ignored.
			foreach(Transform child in transform)
			{
				if(child.CompareTag("LevelParent"))
				{
					levelParent = child.gameObject;
					break;
				}
			}

			// Without a tagged fragment the method returns and leaves the existing tables and
			// links as they were.
			if(levelParent!=null)
			{
				foreach(Transform child in levelParent.transform)
				{
					if(child.CompareTag("UpperElements"))
					{
						upperParent = child.gameObject;
					}
					if(child.CompareTag("FloorElements"))
					{
						floorParent = child.gameObject;
					}
				}
			}
			else
				return;

			// Collider objects are children of the same parents as the tiles, and DestroyImmediate
			// removes them at once, so the childCount read below counts only tiles.
			List<GameObject> existingColliders = new List<GameObject>();

			if(floorParent!=null)
			{
				if(upperParent!=null)
				foreach(Transform child in upperParent.transform)
				{
					if(child.CompareTag("LevelCollider"))
					{
						existingColliders.Add(child.gameObject);
					}
				}
				foreach(Transform child in floorParent.transform)
				{
					if(child.CompareTag("LevelCollider"))
					{
						existingColliders.Add(child.gameObject);
					}
				}
				for(int i = 0;i<existingColliders.Count;i++)
				{
					DestroyImmediate(existingColliders[i]);
				}
				existingColliders.Clear();
			}




			// Every remaining child is taken as one tile, in sibling order.
			LevelElementsPerFragment = floorParent.transform.childCount;
			upperElementsPerFragment = upperParent!=null ? upperParent.transform.childCount : 0;
			LevelElements = new LevelElement[LevelElementsPerFragment];
			upperElements = new LevelElement[upperElementsPerFragment];
			for(int i = 0;i<LevelElements.Length;i++)
			{
				LevelElement element = new LevelElement ();
				element.Middle = floorParent.transform.GetChild (i).gameObject;

				// Caps are recognised only by their Left or Right tag; other children of a tile
				// are ignored.
				if(element.Middle.transform.childCount > 0)
				{
					foreach(Transform child in element.Middle.transform)
					{
						if(child.tag == "Left")
						{
							element.LeftEnd = child.gameObject;
						}
						else if(child.tag == "Right")
						{
							element.RightEnd = child.gameObject;
						}
					}
				}

				LevelElements [i] = element;
			}
			for(int i = 0;i<upperElements.Length;i++)
			{
				LevelElement element = new LevelElement ();
				element.Middle = upperParent.transform.GetChild (i).gameObject;

				if(element.Middle.transform.childCount>0)
				{
					foreach(Transform child in element.Middle.transform)
					{
						if(child.tag == "Left")
						{
							element.LeftEnd = child.gameObject;
						}
						else if(child.tag == "Right")
						{
							element.RightEnd = child.gameObject;
						}
					}
				}

				upperElements [i] = element;
			}

			// The old collider objects were destroyed above, so fresh lists are enough before
			// UpdateLevel regenerates them.
			collidersFloor = new List<GameObject> ();
			collidersUpper = new List<GameObject> ();
			UpdateLevel ();
		}

		/// <summary>
		/// Only forgets the links and empties the lists; no object is destroyed, so the fragment
		/// stays in the scene. The lists must already exist.
		/// </summary>
		public void DisconnectLevel()
		{
			this.levelParent = null;
			floorParent = null;
			upperParent = null;
			collidersFloor.Clear ();
			collidersUpper.Clear ();
		}

		/// <summary>
		/// Starts with clearLevel, destroying the fragment linked through levelParent, then builds
		/// markers, groups, the floor row and finally the upper row.
		/// </summary>
		public void generateLevel()
		{
			clearLevel();

			levelParent = new GameObject("LevelFragment");

			levelParent.tag = "LevelParent";
			levelParent.transform.SetParent(this.transform);
			levelParent.transform.localPosition = new Vector2(0,0);

			// FragmentInfo collects the marker transforms, the background parent and the outer
			// floor tiles for other code to read.
			FragmentInfo info = levelParent.AddComponent<FragmentInfo>();

			GameObject player = new GameObject("InitPlayerPosition");
			player.transform.SetParent(levelParent.transform);
			player.transform.localPosition = playerStartPos;

			if (info.levelParams == null)
				info.levelParams = new GameParams ();
			
			info.levelParams.playerStartPos = player.transform;

			GameObject camera = new GameObject("InitCameraPosition");
			camera.transform.SetParent(levelParent.transform);
			camera.transform.localPosition = playerStartPos;
			info.levelParams.cameraStartPos = camera.transform;

			GameObject endLevel = new GameObject("EndLevelPosition");
			endLevel.transform.SetParent(levelParent.transform);
			endLevel.transform.localPosition = playerStartPos;
			info.levelParams.endLevelPos = endLevel.transform;

			GameObject up_down_border = new GameObject("UpDownBorderPosition");
			up_down_border.transform.SetParent(levelParent.transform);
			up_down_border.transform.localPosition = playerStartPos;
			info.levelParams.upDownBorder = up_down_border.transform;

			GameObject parent_back = new GameObject("Background");
			parent_back.transform.SetParent(levelParent.transform);
			parent_back.transform.localPosition = Vector2.zero;
			backParent = parent_back;

			info.levelParams.background = parent_back.transform;

			GameObject obstacleObject = new GameObject("Obstacles");
			obstacleObject.transform.SetParent(levelParent.transform);
			obstacleObject.transform.localPosition = new Vector2(0,0);

			obstacleObject = new GameObject("Enemies");
			obstacleObject.transform.SetParent(levelParent.transform);
			obstacleObject.transform.localPosition = new Vector2(0,0);

			obstacleObject = new GameObject("Collectables");
			obstacleObject.transform.SetParent(levelParent.transform);
			obstacleObject.transform.localPosition = new Vector2(0,0);

			// This check runs after the markers and groups are created, so a zero count leaves a
			// fragment with them but no tiles.
			if(LevelElementsPerFragment == 0)
			{
				Debug.LogError("Cannot generate level, level fragments count must by greater than 0");
				return;
			}
			collidersFloor = new List<GameObject> ();
			LevelElements = new LevelElement[LevelElementsPerFragment];
			floorParent = new GameObject ();
			floorParent.name = "FloorElements";
			floorParent.tag = "FloorElements";
			floorParent.transform.SetParent(levelParent.transform);
			floorParent.transform.localPosition = new Vector2(posXFloorOffset,heightOffsetFloor);
	
			// Tile i sits at local x i times the middle width; with 256 px at a pixelScale of 100
			// that is 0, 2.56, 5.12.
			float actX = 0;
			float pixelSize = 1f / pixelScale;

			//making level fragment elements
			for(int i = 0;i<LevelElementsPerFragment;i++)
			{
				LevelElements[i] = new LevelElement();

				GameObject newElement = Instantiate(floorPrefabMiddle,new Vector3(0f,0f,0f),Quaternion.identity);
				newElement.transform.SetParent(floorParent.transform);
				newElement.transform.localPosition = new Vector2(actX,0f);
				actX += floorMiddleElement.texture.width * pixelSize;

				LevelElements[i].Middle = newElement;
			}


			//making ends for level fragment

			if(addLeftEnd)
			{
				// The cap is a child of the outer tile placed flush with its edge: a 256 px middle
				// and a 64 px cap at scale 100 give x = -(1.28 + 0.32) = -1.6.
				GameObject leftEnd = Instantiate(floorPrefabLeftEnd,new Vector2(0f,0f),Quaternion.identity);
				LevelElements[0].LeftEnd = leftEnd;
				leftEnd.transform.SetParent(LevelElements[0].Middle.transform) ;
				leftEnd.transform.localPosition = new Vector2(-floorMiddleElement.texture.width* pixelSize*0.5f- floorLeftEnd.texture.width * pixelSize*0.5f,0f);
				leftEnd.tag = "Left";
				info.leftElement = LevelElements [0].Middle;
			}

			if(addRightEnd)
			{
				GameObject RightEnd = Instantiate(floorPrefabRightEnd,new Vector2(0f,0f),Quaternion.identity);
				LevelElements[LevelElementsPerFragment - 1].RightEnd = RightEnd;
				RightEnd.transform.SetParent(LevelElements[LevelElementsPerFragment - 1].Middle.transform) ;
				// Mirrors the left cap: half a middle width plus half the right cap's width.
				RightEnd.transform.localPosition = new Vector2(floorMiddleElement.texture.width* pixelSize*0.5f+ floorRightEnd.texture.width * pixelSize*0.5f,0f);
				RightEnd.transform.tag = "Right";
				info.rightElement = LevelElements [LevelElementsPerFragment - 1].Middle;
			}

			// Floor colliders are built before the upper check, so the floor is complete even when
			// the upper row is skipped.
			generateFloorColliders ();


			// A zero upper count ends generation here with no UpperElements object created.
			if(upperElementsPerFragment == 0)
			{
				Debug.LogError("Cannot generate level, level fragments count must by greater than 0");
				return;
			}
			collidersUpper = new List<GameObject> ();
			upperElements = new LevelElement[upperElementsPerFragment];
			upperParent = new GameObject ();
			upperParent.name = "UpperElements";
			upperParent.tag = "UpperElements";
			upperParent.transform.SetParent(levelParent.transform);

			float upperOffset = upperPlatformSpriteOffset * pixelSize;
			upperParent.transform.localPosition = new Vector2(0f,heightOffsetUpper+upperOffset);
			actX = 0;

			//making upper level fragment elements
			for(int i = 0;i<upperElementsPerFragment;i++)
			{
				upperElements[i] = new LevelElement();

				GameObject newElement = Instantiate(upperPrefabMiddle,new Vector3(0f,0f,0f),Quaternion.identity);
				newElement.transform.SetParent(upperParent.transform);
				newElement.transform.localPosition = new Vector2(actX,0f);
				actX += upperMiddleElement.texture.width * pixelSize;

				upperElements[i].Middle = newElement;
			}


			//making ends for level fragment

			GameObject upperLeftEndObject = Instantiate(upperPrefabLeftEnd,new Vector2(0f,0f),Quaternion.identity);
			upperElements[0].LeftEnd = upperLeftEndObject;
			upperLeftEndObject.transform.SetParent(upperElements[0].Middle.transform) ;
			upperLeftEndObject.transform.localPosition = new Vector2(-upperMiddleElement.texture.width* pixelSize*0.5f- upperLeftEnd.texture.width * pixelSize*0.5f,endsOffset.y);
			upperLeftEndObject.transform.tag = "Left";

			GameObject upperRightEndObject = Instantiate(upperPrefabRightEnd,new Vector2(0f,0f),Quaternion.identity);
			upperElements[upperElementsPerFragment - 1].RightEnd = upperRightEndObject;
			upperRightEndObject.transform.SetParent(upperElements[upperElementsPerFragment - 1].Middle.transform) ;
			upperRightEndObject.transform.localPosition = new Vector2(upperMiddleElement.texture.width* pixelSize*0.5f+ upperRightEnd.texture.width * pixelSize*0.5f,endsOffset.y);
			upperRightEndObject.transform.tag = "Right";

			generateUpperColliders ();
		}

		/// <summary>
		/// Works like generateFloorColliders on the upper table: it skips leading inactive tiles,
		/// stops if none are active, and otherwise lets each addColliderForUpper call return where
		/// the next run starts.
		/// </summary>
		private void generateUpperColliders()
		{
			int currentIndex = 0;

			currentIndex = getNextEmptyIndexUpper(0);

			if(currentIndex == 0)
			{
				currentIndex = moveToNextFilledUpper (currentIndex);

				if(currentIndex == upperElementsPerFragment)
				{
					return;
				}
			}
			else
			{
				currentIndex = 0;
			}

			if(currentIndex == upperElementsPerFragment)
			{
				addColliderForUpper (0);
			}
			else
			{
				while (currentIndex < upperElementsPerFragment) 
				{
					currentIndex = addColliderForUpper (currentIndex);
				}
			}
		}

		/// <summary>
		/// Splits the floor into runs of active tiles. For active flags [on, on, off, on, on] it
		/// starts at 0; the first call covers tiles 0 and 1 and returns 3; the second covers 3 and
		/// 4 and returns 5, which ends the loop.
		/// </summary>
		private void generateFloorColliders()
		{
			int currentIndex = 0;

			currentIndex = getNextEmptyIndex(0);

			if(currentIndex == 0)
			{
				currentIndex = moveToNextFilled (currentIndex);

				if(currentIndex == LevelElementsPerFragment)
				{
					return;
				}
			}
			else
			{
				currentIndex = 0;
			}

			if(currentIndex == LevelElementsPerFragment)
			{
				addColliderForFloor (0);
			}
			else
			{
				while (currentIndex < LevelElementsPerFragment) 
				{
					currentIndex = addColliderForFloor (currentIndex);
				}
			}
		}

		/// <summary>
		/// Builds three objects for one run: a trigger box on layer 8, a PlatformControl trigger
		/// above it, and an edge with a PlatformEffector2D on its top face on layer 16. It returns
		/// the start of the next run.
		/// </summary>
		private int addColliderForUpper(int startIndex)
		{
			int lastIndex = getNextEmptyIndexUpper (startIndex);
			GameObject collider = new GameObject ();
			collider.tag = "LevelCollider";
			BoxCollider2D bc = collider.AddComponent<BoxCollider2D> ();

			// count is the run length, as lastIndex is exclusive; the width adds a cap's width
			// only where the run's outer tiles carry one.
			int count = lastIndex - startIndex;

			float pixelSize = 1f / pixelScale;

			float width = count * upperMiddleElement.texture.width * pixelSize ;

			if(upperElements[startIndex].LeftEnd != null)
				width += pixelSize*upperLeftEnd.texture.width;
			if(upperElements[lastIndex-1].RightEnd != null)
				width += pixelSize*upperRightEnd.texture.width;

			bc.size = new Vector2 (width, upperMiddleElement.texture.height * pixelSize * upperColliderSizeMul);
			bc.sharedMaterial = upperMat;
			bc.isTrigger = true;
			collider.transform.SetParent (upperParent.transform);

			// The centre is start*w + count*w/2 - w/2; start 3, count 2, w 2.56 gives 8.96, midway
			// between tiles at 7.68 and 10.24. Caps widen the box but do not shift it.
			collider.transform.localPosition = new Vector2 (startIndex * upperMiddleElement.texture.width * pixelSize + count * upperMiddleElement.texture.width * pixelSize * 0.5f - upperMiddleElement.texture.width * pixelSize * 0.5f, upperColliderYOffset);
			collider.layer = 8;

			collidersUpper.Add (collider);

			//platform control
			GameObject trigger = Instantiate(this.platformTriggerPrefab,new Vector2(0,0),Quaternion.identity);
			PlatformControl cntrl = trigger.GetComponent<PlatformControl>();
			cntrl.controledCollider = bc;
			BoxCollider2D triggerBox = trigger.GetComponent<Collider2D> () as BoxCollider2D;
			triggerBox.size = new Vector2(width,upperMiddleElement.texture.height * pixelSize * upperColliderSizeMul);
			trigger.transform.SetParent (collider.transform);
			// Raised by one collider height plus 0.001, so the trigger box lies above the platform
			// box.
			trigger.transform.localPosition =  new Vector2 (0, upperMiddleElement.texture.height * pixelSize * upperColliderSizeMul+0.001f);
			collidersUpper.Add(trigger);

			//edge ejector
			GameObject edgeEjector = new GameObject ();

			EdgeCollider2D edge = edgeEjector.AddComponent<EdgeCollider2D> ();
			edge.usedByEffector = true;
			edge.sharedMaterial = upperMat;

			edgeEjector.transform.SetParent (collider.transform);
			edgeEjector.layer = 16;
			// Half the box height is the box's top face, where the edge spans the full run width.
			edgeEjector.transform.localPosition = new Vector2 (0, upperMiddleElement.texture.height * pixelSize * 0.5f * upperColliderSizeMul);
				PlatformEffector2D ef = edgeEjector.AddComponent<PlatformEffector2D> ();
				ef.colliderMask = -22529;
			Vector2 p1 = new Vector2(-width*0.5f,0);
			Vector2 p2 = new Vector2(width*0.5f,0);
			Vector2[] points = new Vector2[]{p1,p2};
				edge.points = points;

			// The next start is the first active tile after the gap that ended this run, or the
			// tile count when none remain.
			return moveToNextFilledUpper (lastIndex);
		}

		/// <summary>
		/// Sized and centred like addColliderForUpper, but the box is solid, goes on the
		/// FloorPlatform layer and gets no trigger or effector.
		/// </summary>
		private int addColliderForFloor(int startIndex)
		{
			int lastIndex = getNextEmptyIndex (startIndex);
			GameObject collider = new GameObject ();
			collider.tag = "LevelCollider";
			BoxCollider2D bc = collider.AddComponent<BoxCollider2D> ();

			int count = lastIndex - startIndex;

			float pixelSize = 1f / pixelScale;

			float width = count * floorMiddleElement.texture.width * pixelSize ;

			if(LevelElements[startIndex].LeftEnd != null)
				width += pixelSize*floorLeftEnd.texture.width;
			if(LevelElements[lastIndex-1].RightEnd != null)
				width += pixelSize*floorRightEnd.texture.width;

			bc.size = new Vector2 (width, floorMiddleElement.texture.height * pixelSize * floorColliderSizeMul);
			bc.sharedMaterial = floorMat;
			collider.transform.SetParent (floorParent.transform);

			collider.transform.localPosition = new Vector2 (startIndex * floorMiddleElement.texture.width * pixelSize + count * floorMiddleElement.texture.width * pixelSize * 0.5f - floorMiddleElement.texture.width * pixelSize * 0.5f, 0);
			collider.layer = LayerMask.NameToLayer("FloorPlatform");

			collidersFloor.Add (collider);

			return moveToNextFilled (lastIndex);
		}

		/// <summary>
		/// activeInHierarchy is used, so a tile also counts as empty when one of its parents is
		/// disabled.
		/// </summary>
		private int moveToNextFilled(int index)
		{
			for(int i = index;i<LevelElementsPerFragment;i++)
			{
				if(LevelElements[i].Middle.activeInHierarchy)
				{
					return i;
				}
			}

			return LevelElementsPerFragment;
		}

		private int moveToNextFilledUpper(int index)
		{
			for(int i = index;i<upperElementsPerFragment;i++)
			{
				if(upperElements[i].Middle.activeInHierarchy)
				{
					return i;
				}
			}

			return upperElementsPerFragment;
		}

		/// <summary>
		/// Returns the exclusive end of the run starting at current, or the tile count if the run
		/// reaches the row's end.
		/// </summary>
		private int getNextEmptyIndexUpper(int current)
		{
			for(int i = current;i<upperElementsPerFragment;i++)
			{
				if(!upperElements[i].Middle.activeInHierarchy)
				{
					return i;
				} 
			}

			return upperElementsPerFragment;
		}

		private int getNextEmptyIndex(int current)
		{
			for(int i = current;i<LevelElementsPerFragment;i++)
			{
				if(!LevelElements[i].Middle.activeInHierarchy)
				{
					return i;
				} 
			}

			return LevelElementsPerFragment;
		}

		//jezeli zmienilo sie cos w stosunku do aktualnego stanu
		public void UpdateLevel()
		{
			// Reapplies row offsets, makes caps match active neighbours and regenerates colliders
			// for the floor and then the upper row; it returns at once when no floor table exists.
			if(LevelElements==null)
				return;

			float pixelSize = 1f / pixelScale;

			floorParent.transform.localPosition = new Vector2(posXFloorOffset,heightOffsetFloor);
			for(int i = 0;i<LevelElementsPerFragment;i++)
			{
				if(LevelElements[i].Middle.activeInHierarchy)
				{

					// A cap facing an active neighbour is removed so the two tiles join. The i>0
					// check keeps the outermost caps, which are made only by generateLevel.
					if(LevelElements[i].LeftEnd!=null && i>0 && LevelElements[i-1].Middle.activeInHierarchy)
					{
						DestroyImmediate(LevelElements[i].LeftEnd);
						LevelElements[i].LeftEnd = null;
					}


					if(LevelElements[i].RightEnd!=null && i < LevelElementsPerFragment-1 && LevelElements[i+1].Middle.activeInHierarchy)
					{
						DestroyImmediate(LevelElements[i].RightEnd);
						LevelElements[i].RightEnd = null;
					}


					// A cap is added only where an inner tile borders an inactive one; tile 0 and
					// the last tile never get new caps here.
					if(LevelElements[i].LeftEnd==null && i!=0 && LevelElements[i-1].Middle.activeInHierarchy==false)
					{
						//create LeftEnd
						GameObject leftEnd = Instantiate(floorPrefabLeftEnd,new Vector2(0f,0f),Quaternion.identity);
						LevelElements[i].LeftEnd = leftEnd;
						leftEnd.transform.SetParent(LevelElements[i].Middle.transform) ;
						leftEnd.transform.localPosition = new Vector2(-floorMiddleElement.texture.width* pixelSize*0.5f- floorLeftEnd.texture.width * pixelSize*0.5f,0f);
						leftEnd.transform.tag = "Left";
					}


					if(LevelElements[i].RightEnd==null && i < LevelElementsPerFragment-1 && LevelElements[i+1].Middle.activeInHierarchy==false)
					{
						//create RightEnd
						GameObject rightEnd = Instantiate(floorPrefabRightEnd,new Vector2(0f,0f),Quaternion.identity);
						LevelElements[i].RightEnd = rightEnd;
						rightEnd.transform.SetParent(LevelElements[i].Middle.transform) ;
						rightEnd.transform.localPosition = new Vector2(floorMiddleElement.texture.width* pixelSize*0.5f+ floorRightEnd.texture.width * pixelSize*0.5f,0f);
						rightEnd.transform.tag = "Right";
					}

				}
				else
				{
					// An inactive tile loses both caps, so reactivating it lets the checks above
					// recreate them where needed.
					DestroyImmediate(LevelElements[i].RightEnd);
					DestroyImmediate(LevelElements[i].LeftEnd);
				}
			}

			//regenerate colliders
			foreach(GameObject o in collidersFloor)
			{
				DestroyImmediate(o);
			}
			collidersFloor.Clear ();
			generateFloorColliders ();

			//UPPER
			if(upperParent==null)
				return;
			float upperOffset = upperPlatformSpriteOffset * pixelSize;
			upperParent.transform.localPosition = new Vector2(0f,heightOffsetUpper+upperOffset);
			for (int i = 0; i < upperElementsPerFragment; i++) 
			{
				if (upperElements [i].Middle.activeInHierarchy) 
				{

					if(upperElements [i].LeftEnd!=null && i>0 && upperElements [i-1].Middle.activeInHierarchy)
					{
						DestroyImmediate(upperElements[i].LeftEnd);
						upperElements[i].LeftEnd = null;
					}


					if(upperElements [i].RightEnd!=null && i < upperElementsPerFragment-1 && upperElements [i+1].Middle.activeInHierarchy)
					{
						DestroyImmediate(upperElements[i].RightEnd);
						upperElements[i].RightEnd = null;
					}


					if(upperElements[i].LeftEnd==null && i!=0 && upperElements [i-1].Middle.activeInHierarchy==false)
					{
						//create LeftEnd
						GameObject leftEnd = Instantiate(upperPrefabLeftEnd,new Vector2(0f,0f),Quaternion.identity);
						upperElements[i].LeftEnd= leftEnd;
						leftEnd.transform.SetParent(upperElements [i].Middle.transform) ;
						leftEnd.transform.localPosition = new Vector2(-upperMiddleElement.texture.width* pixelSize*0.5f- upperLeftEnd.texture.width * pixelSize*0.5f,endsOffset.y);
						leftEnd.transform.tag = "Left";
					}


					if(upperElements[i].RightEnd==null && i < upperElementsPerFragment-1 && upperElements [i+1].Middle.activeInHierarchy==false)
					{
						//create RightEnd
						GameObject rightEnd = Instantiate(upperPrefabRightEnd,new Vector2(0f,0f),Quaternion.identity);
						upperElements[i].RightEnd = rightEnd;
						rightEnd.transform.SetParent(upperElements[i].Middle.transform) ;
						rightEnd.transform.localPosition = new Vector2(upperMiddleElement.texture.width* pixelSize*0.5f+ upperRightEnd.texture.width * pixelSize*0.5f,endsOffset.y);
						rightEnd.transform.tag = "Right";
					}

				} 
				else 
				{
					DestroyImmediate(upperElements [i].RightEnd);
					DestroyImmediate(upperElements [i].LeftEnd);
				}
			}

			// Resets every remaining upper cap to endsOffset.y, so changing that value moves
			// existing caps too, not only new ones.
			for(int i = 0;i<upperElementsPerFragment;i++)
			{
				if(upperElements[i].LeftEnd!=null)
				{
					Vector2 pos = upperElements[i].LeftEnd.transform.localPosition;
					pos.y = this.endsOffset.y;
					upperElements[i].LeftEnd.transform.localPosition = pos;
				}
				if(upperElements[i].RightEnd!=null)
				{
					Vector2 pos = upperElements[i].RightEnd.transform.localPosition;
					pos.y = this.endsOffset.y;
					upperElements[i].RightEnd.transform.localPosition = pos;
				}
			}

			//regenerate colliders
			foreach(GameObject o in collidersUpper)
			{
				DestroyImmediate(o);
			}
			collidersUpper.Clear ();
			generateUpperColliders ();
		}

		/// <summary>
		/// Destroying the root takes every child with it; nulling the tables makes UpdateLevel do
		/// nothing until a reconnect or regeneration.
		/// </summary>
		public void clearLevel() {
			DestroyImmediate(this.levelParent);
			LevelElements = null;
			upperElements = null;
		}
	
		// Update is called once per frame
		void Update () {
	
		}
	}
}
