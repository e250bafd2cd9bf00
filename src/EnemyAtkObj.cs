/*
 * An enemy attack object that carries its damage value; destroyObj removes its whole GameObject.
 */
using UnityEngine;

// 敵の攻撃オブジェクト
public class EnemyAtkObj : MonoBehaviour
{
    public int attackPower;

    public void destroyObj()
    {
        Destroy(gameObject);
    }
}
