/*
 * Initializes a level segment on Awake. It gathers the GroundController, EnemyManager and
 * TrashController components on itself and its children, then calls each one's init method, all
 * grounds first, then enemy managers, then trash controllers.
 */
using UnityEngine;

public class SegmentController : MonoBehaviour
{
    public static SegmentController segcontrol;
    public GroundController[] groundcontroller;
    public TrashController[] trashController;
    public EnemyManager[] enemyManager;
    void Awake()
    {
        SegmentControllerInit();
    }

    public void SegmentControllerInit()
    {
        groundcontroller = GetComponentsInChildren<GroundController>();
        for (int i = 0; i < groundcontroller.Length; i++)
        {
            groundcontroller[i].GroundControllerInit();
        }

        enemyManager = GetComponentsInChildren<EnemyManager>();
        for (int i = 0; i < enemyManager.Length; i++)
        {
            enemyManager[i].EnemyManagerInit();
        }

        trashController = GetComponentsInChildren<TrashController>();
        for (int i = 0; i < trashController.Length; i++)
        {
            trashController[i].TrashControllerInit();
        }
    }
}
