/*
 * Acts as a trigger zone that ends the spawn-event chase when an enemy of type "Im" enters it. It
 * clears both `isOffChaseFlag` on the ImController found in Start and `isChasePlayer` on the
 * SpwnEnemyEvent.
 */
using UnityEngine;

public class ImStopObj : MonoBehaviour
{
    public Enemy enemy; // 取得した敵のスクリプト
    public ImController imController;
    public SpwnEnemyEvent spwnEnemyEvent;
    // Start is called before the first frame update
    void Start()
    {
        this.imController = FindAnyObjectByType<ImController>();
        this.spwnEnemyEvent = FindAnyObjectByType<SpwnEnemyEvent>();
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            // 敵オブジェクトからEnemyスクリプトを取得
            Enemy enemy = other.GetComponent<Enemy>();
            // Both the "Enemy" tag and an `enemyType` of "Im" are required. Other enemies pass
            // through without effect.
            if (enemy != null && enemy.enemyType == "Im")
            {
                
                Debug.Log("Imがイベントオブジェクトにぶつかりました！");
                // ImStopObjに接觸したらイベントを止める
                this.imController.isOffChaseFlag = false;
                this.spwnEnemyEvent.isChasePlayer = false;
                
                
            }
        }
    }
}
