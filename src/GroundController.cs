/*
 * Creates one copy of each ground prefab under this object in GroundControllerInit and tracks the
 * copies in a list; GroundDestroy empties that list and drops its capacity to 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundController : MonoBehaviour {

    public GameObject[] ground;
    
    private List<GameObject> currentGround;

    public void GroundControllerInit()
    {
        currentGround = new List<GameObject>();
        for (int i = 0; i < ground.Length; i++)
        {
            GameObject groundController = Instantiate(ground[i]);
            groundController.transform.SetParent(transform, false);
            currentGround.Add(groundController);
        }
    }

    /// <summary>
    /// Only list entries are removed here; the ground objects themselves are not destroyed.
    /// </summary>
    public void GroundDestroy()
    {
        for (int i = 0; i < currentGround.Count; i++)
        {
            currentGround.Remove(currentGround[i]);
        }
        currentGround.Clear();
        currentGround.Capacity = 0;
    }

}
