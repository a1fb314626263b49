/*
 * Holds one intro page's blocks in the order IntroStoryController reveals them.
 */
using UnityEngine;
using System.Collections.Generic;

public class IntroStoryPageController : MonoBehaviour {
	public List<RectTransform> _list_blocks;
}
