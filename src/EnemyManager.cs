/*
 * Creates one copy of each enemy prefab under this object when EnemyManagerInit runs, gives each
 * the shared speedMove, and keeps the copies in a list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour {
    public EnemyController[] enemy;
    public float speedMove;


    private List<EnemyController> currentEnemy;

    public void EnemyManagerInit()
    {
        currentEnemy = new List<EnemyController>();
        for (int i = 0; i < enemy.Length; i++)
        {
            EnemyController enemyController = Instantiate<EnemyController>(enemy[i]);
            enemyController.transform.SetParent(transform, false);
            enemyController.speed = speedMove;
            currentEnemy.Add(enemyController);
        }
    }

}
