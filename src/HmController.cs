/*
 * Drives a ground enemy that chases and leaps at the player. Outside the playing state it only
 * turns to face the player; during play it waits out a 2 s idle after each jump, starts a jump
 * attack within 6 units (0.4 s wind-up, 2.2 s cooldown), walks toward the player within 15 units,
 * and otherwise stands still. While flagged as newly spawned it does nothing until a 5 s real-time
 * wait clears the flag. A down sound plays once when the Enemy's HP reaches 0.
 */
using UnityEngine;

public class HmController : MonoBehaviour
{
    private float search = 15f;                     // 敵の感知距離
    private float attackRange = 6f;                // 敵の攻撃範囲
    /// <summary>
    /// Used as the jump's apex height in JumpAttack, not as a force.
    /// </summary>
    private float jumpForce = 2.5f;                    // ジャンプ力
    private float horizontalJumpDistance = 7.2f;     // 横方向にプレイヤーに向かって移動する距離
    private float jumpCooldown = 2.2f;               // ジャンプ攻撃のクールダウン時間
    private bool canJump = true;                    // ジャンプ可能かどうか
    private float idleTimeBeforeJump = 0.4f;        // ジャンプ準備中の待機時間
    private float idleTimeAfterJump = 2f;           // ジャンプ後の待機時間
    private Transform playerTr;                     // プレイヤーのTransformオブジェクト
    private Animator animator;
    public Enemy enemy;
    public LayerMask groundLayer;
    /// <summary>
    /// Starts at 0, so while Time.time is below 2 s the enemy also sits in the post-jump idle.
    /// </summary>
    private float jumpTime; // ジャンプ時にTime.timeを記録
    public PlayerController playerController;
    //SE
    AudioSource attackhm;
    AudioSource DownSE;
    bool isSoundOn = true;
   

    void Start()
    {
        animator = GetComponent<Animator>();
        enemy = gameObject.GetComponent<Enemy>();
        playerTr = GameObject.FindGameObjectWithTag("Player").transform; // プレイヤーのTransformを取得
        //HmAttackのAudioSource取得
        GameObject AttackAudioObject = GameObject.Find("Hm_Attack");
        attackhm = AttackAudioObject.GetComponent<AudioSource>();
        //Downの音を取得
        GameObject DownAudioObject = GameObject.Find("Hm_Down");
        DownSE = DownAudioObject.GetComponent<AudioSource>();
    }

    void Update()
    {
        if (GameManager.isPause) return;

        // isSoundOn lets the down sound play once even though Update keeps running.
        if (enemy.currentHP <= 0 && isSoundOn)
        {
            isSoundOn = false;
            DownSE.Play();
        }

        if (PlayerController.gameState != "playing")
        {
            if (playerTr != null)
            {
                float directionToPlayer = playerTr.position.x - transform.position.x;
                // 敵がプレイヤーの左にいる場合（directionToPlayerが正の値）
                if (directionToPlayer > 0)
                {
                    // Flipping x to -1 when the player has the larger x turns the sprite toward
                    // them; equal x keeps the last facing.
                    transform.localScale = new Vector3(-1f, 1f, 1f);  // 左向き
                }
                else if (directionToPlayer < 0)
                {
                    transform.localScale = new Vector3(1f, 1f, 1f);  // 右向き
                }
            }
            return;
        }

        if (!enemy.newSpawn)
        {
            // 待機状態の計算
            if ((Time.time - jumpTime) < idleTimeAfterJump)
            {
                animator.SetBool("Walk", false);
                // A zero-distance circle cast of radius 0.2 tests for ground overlapping the
                // current position, so Attack ends once the enemy has landed.
                if (Physics2D.CircleCast(transform.position, 0.2f, Vector2.down, 0f, groundLayer))
                {
                    animator.SetBool("Attack", false);
                }
                return;
            }

            // canJump stays false from takeoff until ResetJumpCooldown, so at most one leap
            // happens per 2.2 s.
            if ((Vector2.Distance(transform.position, playerTr.position) < attackRange) && canJump)
            {
                animator.SetBool("Attack", true);          // ジャンプ時にAttacktrue中もループしている。
                
                // The jump runs 0.4 s after the Attack animation starts; one is queued per wind-up.
                if (!IsInvoking("JumpAttack")) Invoke("JumpAttack", idleTimeBeforeJump); // 待機時間を設けてジャンプ
            }
            else if (Vector2.Distance(transform.position, playerTr.position) < search)
            {
                animator.SetBool("Walk", true);
                MoveAction();
            }
            else
            {
                animator.SetBool("Walk", false);
            }

            if (playerTr != null)
            {
                float directionToPlayer = playerTr.position.x - transform.position.x;
                // 敵がプレイヤーの左にいる場合（directionToPlayerが正の値）
                if (directionToPlayer > 0)
                {
                    transform.localScale = new Vector3(-1f, 1f, 1f);  // 左向き
                }
                // 敵がプレイヤーの右にいる場合（directionToPlayerが負の値）
                else if (directionToPlayer < 0)
                {
                    transform.localScale = new Vector3(1f, 1f, 1f);  // 右向き
                }
            }
        }
        else
        {
            // Each Update while newSpawn is set starts another wait; the first to finish clears
            // the flag, and the real-time wait is not stretched by a zero time scale.
            StartCoroutine(ResumeAfterCooldown(5));
            return;
        }
    }

    // 移動アクション
    private void MoveAction()
    {
        // プレイヤーの位置を取得し、それに向かって移動する
        float directionX = Mathf.Sign(playerTr.position.x - transform.position.x);
        // Translate moves the transform directly, bypassing the rigidbody; at speed 2 and a 0.016
        // s frame the step is 0.032 units, and Mathf.Sign gives 1 when x is equal, so it then
        // steps right.
        transform.Translate(Vector2.right * directionX * enemy.speed * Time.deltaTime);
    }

    // ジャンプ攻撃メソッド
    private void JumpAttack()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        float horizontalDirection = (playerTr.position.x < transform.position.x) ? -horizontalJumpDistance : horizontalJumpDistance;
        // Takeoff speed for apex height h is sqrt(2·g·h): with gravity -9.81 and h 2.5 this is
        // about 7.0 upward, while the horizontal speed is a fixed 7.2 toward the player.
        float verticalForce = Mathf.Sqrt(2 * Mathf.Abs(Physics2D.gravity.y) * jumpForce);
        rb.velocity = new Vector2(horizontalDirection, verticalForce);
        canJump = false;
        jumpTime = Time.time;

        // クールダウン後にジャンプ可能にする
        Invoke("ResetJumpCooldown", jumpCooldown);
    }

    // 一時的に当たり判定を無効にするコルーチン
    private System.Collections.IEnumerator DisableCollisionTemporarily()
    {
        // Layer collision ignoring is global, so every Enemy-layer object passes through every
        // Player-layer object for 0.1 s.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Player"), true);
        yield return new WaitForSeconds(0.1f); // 例: 0.1秒間だけ無効にする

        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Player"), false);
    }

    // 見えているときだけ攻撃音を鳴らす
    private void AttackSE()
    {
        // The sound is skipped when the sprite is fully transparent or has no SpriteRenderer.
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null && sr.color.a > 0f)
        {
            attackhm.Play();
        }
    }

    // ジャンプ可能状態にリセットするメソッド
    private void ResetJumpCooldown()
    {
        canJump = true;
        // Clearing Attack here also ends the attack pose if it is still set.
        animator.SetBool("Attack", false);
    }

    private System.Collections.IEnumerator ResumeAfterCooldown(float spawnCooldown)
    {
        yield return new WaitForSecondsRealtime(spawnCooldown); // 出現後の待機が終わった後に再開
        enemy.newSpawn = false;
    }
}
