/*
 * Spawns enemies from Resources prefabs. One coroutine instantiates "Im" at this object's position
 * every spawnInterval seconds, with no end. GenerateSymmetricalEnemies places two copies of the
 * enemy type saved under the PlayerPrefs key "nearEnemy", spawnDistance to either side of the
 * player.
 */
using System.Collections;
using UnityEngine;

// 敵をResourcesのプレハブから生成する
public class CreateManager : MonoBehaviour
{
    public float spawnInterval = 3f;
    public float spawnDistance = 5f;

    // Imを無限発生させる
    public void InfiniteCreateEnemy()
    {
        // Each call starts another independent loop, so calling twice doubles the spawn rate; a
        // loop ends only when this object is destroyed or deactivated.
        StartCoroutine(CreateEnemyLoop());
    }

    IEnumerator CreateEnemyLoop()
    {
        while (true)
        {
            GameObject enemy = Instantiate(Resources.Load<GameObject>("Im"), transform.position, Quaternion.identity);
            enemy.GetComponent<Enemy>().newSpawn = true;
            Debug.Log("Imを生成しました");
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    // 保存したnearEnemyの敵をプレイヤーの左右に生成する
    public void GenerateSymmetricalEnemies()
    {
        string enemyCode = PlayerPrefs.GetString("nearEnemy", "");
        GameObject prefab = Resources.Load<GameObject>(enemyCode);
        // A name with no matching prefab under Resources gives null, so nothing is spawned and the
        // method only logs.
        if (prefab == null)
        {
            Debug.Log("敵のプレハブが見つかりません: " + enemyCode);
            return;
        }

        Transform playerTr = GameObject.FindWithTag("Player").transform;
        Vector3 pos = playerTr.position;

        // -1で右向き、1で左向き(プレイヤーの方を向く)
        GameObject leftEnemy = Instantiate(prefab, new Vector3(pos.x - spawnDistance, pos.y, pos.z), Quaternion.identity);
        leftEnemy.transform.localScale = new Vector3(-1, 1, 1);
        // Example: with the player at x 3 and spawnDistance 5, the enemies appear at x -2 (scale x
        // -1) and x 8 (scale x 1), both at the player's y and z.
        GameObject rightEnemy = Instantiate(prefab, new Vector3(pos.x + spawnDistance, pos.y, pos.z), Quaternion.identity);
        rightEnemy.transform.localScale = new Vector3(1, 1, 1);
        Debug.Log(enemyCode + "を左右に生成しました");
    }
}
