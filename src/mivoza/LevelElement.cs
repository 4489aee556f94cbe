/*
 * A plain holder for a level piece's middle, left-end and right-end objects, all starting null.
 */
using UnityEngine;
namespace mivoza{
	public class LevelElement {
		public GameObject Middle;
		public GameObject LeftEnd;
		public GameObject RightEnd;
		public LevelElement()
		{
			LeftEnd = null;
			RightEnd = null;
			Middle = null;
		}
	}
}
