/*
 * Creates one copy of each prefab in trash as a child of this object, keeping the prefab's local
 * position, rotation and scale because SetParent is called with false, and records the copies in
 * currentTrash.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrashController : MonoBehaviour
{
    public GameObject[] trash;
    private List<GameObject> currentTrash;

    public void TrashControllerInit()
    {
        currentTrash = new List<GameObject>();
        for( int i = 0; i < trash.Length; i++)
        {
            GameObject trashObj = Instantiate(trash[i]);
            trashObj.transform.SetParent(this.transform, false);
            currentTrash.Add(trashObj);
        }
    }
}
