/*
 * Moves a projectile 20 degrees downward, to the side the player faces, in each physics step. It
 * is destroyed once it is more than maxDistance from its spawn point or when it touches an enemy
 * that is not already blinking.
 */
using UnityEngine;

public class UnderArrow : MonoBehaviour
{
    [Header("スピード")] public float speed = 3.0f;       // 移動スピード

    [Header("最大移動距離")] public float maxDistance = 100.0f; // 最大移動距離

    Rigidbody2D rb;            // 物理演算エンジン
    Vector3 defaultPos;        // 初期位置格納用変数
    private Transform playerTr;

    private void Start()
    {
        // Rigidbody2D コンポーネントを変数にアタッチしてます
        rb = GetComponent<Rigidbody2D>();

        // アタッチ結果をチェックしてます。
        if (rb == null)
        {
            UnityEngine.Debug.Log("nullです！");
            Destroy(this.gameObject);
        }
        // The travel limit is measured from this spawn position, not from the player.
        defaultPos = transform.position; // 初期位置格納
        
        playerTr = GameObject.FindGameObjectWithTag("Player").transform;

    }

    private void FixedUpdate()
    {
        if(GameManager.isPause)
        {
            return;
        }
        // 移動先が最大距離を超えているかどうかチェック
        if (Vector3.Distance(transform.position, defaultPos) > maxDistance)
        {
            // 移動可能範囲外
            Destroy(gameObject);
        }
        else
        {
            // The direction is worked out again every step from the player's current x scale, so a
            // player who turns mid-flight turns the arrow too.
            Vector3 moveDir = Vector3.zero;
            if(playerTr.localScale.x > 0)
            {
                // Rotating right by -20 degrees aims down-right, about (0.94, -0.34).
                moveDir = Quaternion.Euler(0, 0, -20) * Vector3.right;
            }else{
                // Rotating left by +20 degrees aims down-left, about (-0.94, -0.34). Example: at
                // speed 3 with a 0.02-second fixed step, the arrow moves 0.06 units per step.
                moveDir = Quaternion.Euler(0, 0, 20) * Vector3.left;
            }
            // 座標を移動
            rb.MovePosition(transform.position + moveDir * Time.deltaTime * speed);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // 敵と衝突しているかチェック
        Enemy enemy = collision.gameObject.GetComponent<Enemy>();

        // Hits on blinking enemies or on objects without Enemy leave the arrow alive. A valid hit
        // starts the enemy's blink and removes the arrow.
        if (enemy != null && enemy.isEnemyBlink == false)
        {
            enemy.isEnemyBlink = true; // 無敵状態を開始
            UnityEngine.Debug.Log("isenemyblinkをplayerattackからtrueにします");
            Destroy(gameObject);      // 自身を削除
        }
    }
}
