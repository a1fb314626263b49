using UnityEngine;

/// <summary>
/// Marks the start and end children that LevelManager uses to measure a segment's width.
/// </summary>
public class ObjectController : MonoBehaviour {
	public bool isStart;
	public bool isEnd;
	/// <summary>
	/// Read only on the end marker. Each unit adds 1.2 units of gap after the segment.
	/// </summary>
	public float numTypeExp;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
