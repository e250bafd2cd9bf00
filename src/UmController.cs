/*
 * Controls an enemy that walks toward the player and leaps at them. Update pauses with
 * GameManager, plays a one-time down sound at 0 HP, and only turns to face the player once the
 * game state is no longer playing. Otherwise it picks one of three actions by distance: a delayed
 * JumpAttack within 6 units when canJump is set, walking within 13, or standing still. JumpAttack
 * sets the Rigidbody2D velocity and starts a 2.5-second cooldown. Update also holds the enemy idle
 * for 1.5 seconds after each leap. While Enemy.newSpawn is true, all of this waits for
 * ResumeAfterCooldown to clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UmController : MonoBehaviour
{
    private Transform playerTr;
    /// <summary>
    /// Walking range; it is larger than attackRange, so distances from 6 up to 13 units make the
    /// enemy walk.
    /// </summary>
    private float search = 13f;
    private Animator animator;
    private float attackRange = 6f; // 攻撃範囲
    private float jumpForce = 3.5f; // ジャンプ力
    private float horizontalJumpDistance = 6.8f; // ジャンプ時の水平距離
    /// <summary>
    /// Starts at 0, so the 1.5-second idle check also holds the enemy still until Time.time reaches
    /// 1.5.
    /// </summary>
    private float jumpTime; // ジャンプした時間を保存
    private float jumpCooldown = 2.5f; // ジャンプ後からのクールダウン時間
    /// <summary>
    /// Cleared by JumpAttack and set again by ResetJumpCooldown 2.5 seconds later. While it is
    /// false, a player within 6 units only makes the enemy walk toward them.
    /// </summary>
    private bool canJump = true; // ジャンプ可能かどうか

    private float idleTimeBeforeJump = 0.3f;  // ジャンプ前の停止時間
    private float idleTimeAfterJump = 1.5f; // ジャンプ後の停止時間

    public Enemy enemy;
    /// <summary>
    /// Keeps the down sound to one play, even though HP stays at 0 or below on later frames.
    /// </summary>
    private bool isSoundOn = true;


    // Groundレイヤーを指定するためのプロパティ
    public LayerMask groundLayer;
    public PlayerController playerController;
    private AudioSource DownSE;
    void Start()
    {
        animator = GetComponent<Animator>();
        enemy = gameObject.GetComponent<Enemy>();
        
        //playerの座標を取得
        playerTr = GameObject.FindGameObjectWithTag("Player").transform;

        GameObject DownAudioObject = GameObject.Find("Um_Down");
        DownSE = DownAudioObject.GetComponent<AudioSource>();

    }

    void Update()
    {
        // Returning here freezes every behavior, including the down sound check and turning.
        if(GameManager.isPause)
        {
            return;
        }
        if (enemy.currentHP <= 0 && isSoundOn)
        {
            isSoundOn = false; // 再生後にフラグをオフにする
            DownSE.Play(); // 音を再生
        }
        // Outside the playing state the enemy only turns toward the player; it neither moves nor
        // attacks.
        if (PlayerController.gameState != "playing") // ゲーム終了時には目を合わせる処理のみ
        {
            if (playerTr != null)
            {
                // ゲーム終了時にはプレイヤーの方向を向く
                float direction = playerTr.position.x - transform.position.x;

                // プレイヤーが右側にいるなら右を向く
                if (direction > 0)
                {
                    // A negative x scale faces right and a positive one faces left. When both x
                    // values are equal, the scale stays as it is.
                    transform.localScale = new Vector3(-1, 1, 1);  // 右を向く
                }
                // プレイヤーが左側にいるなら左を向く
                else if (direction < 0)
                {
                    transform.localScale = new Vector3(1, 1, 1);   // 左を向く
                }
            }
            return; // プレイヤー方向を向いたらUpdateの処理を終了
        }

        if (enemy.newSpawn == false)
        {
            // ジャンプ後の停止状態を確認
            if (Time.time - jumpTime < idleTimeAfterJump)
            {
                // ジャンプ後は攻撃やジャンプを行わない
                animator.SetBool("Walk", false);
                // A CircleCast with zero distance only tests overlap at the current position.
                // Attack is cleared only once the 0.2-radius circle touches groundLayer, so the
                // leap pose lasts until landing.
                RaycastHit2D hit = Physics2D.CircleCast(transform.position, 0.2f, Vector2.down, 0f, groundLayer);
                if(hit){
                    animator.SetBool("Attack", false);
                }
                return;
            }
            // プレイヤーとの距離を計算
            if (Vector2.Distance(transform.position, playerTr.position) < attackRange && canJump)
            {
                // IsInvoking keeps repeated frames in range from queuing more than one leap during
                // the 0.3-second wind-up.
                animator.SetBool("Attack", true);

                // 攻撃範囲内に入ったらインボーク（遅延して実行）、待機中は一度だけ
                if (!IsInvoking("JumpAttack")) Invoke("JumpAttack", idleTimeBeforeJump);
            }
            else if (Vector2.Distance(transform.position, playerTr.position) < search)// 攻撃範囲外なら近づく
            {
                // Example: at 8 units, or at 4 units while canJump is false, the enemy walks
                // toward the player.
                animator.SetBool("Walk", true);
                MoveAction();
            }
            else
            {
                // 攻撃もジャンプもできない場合は歩行を停止
                animator.SetBool("Walk", false);
            }

            // プレイヤー方向を向く処理
            if (playerTr != null)
            {
                float direction = playerTr.position.x - transform.position.x;

                // プレイヤーが右側にいるなら右を向く
                if (direction > 0)
                {
                    transform.localScale = new Vector3(-1, 1, 1);  // 右を向く
                }
                // プレイヤーが左側にいるなら左を向く
                else if (direction < 0)
                {
                    transform.localScale = new Vector3(1, 1, 1);   // 左を向く
                }
            }
        }
        else
        {
            // Each frame with newSpawn true starts another wait. The first one ends 5 unscaled
            // seconds later and clears the flag.
            StartCoroutine(ResumeAfterCooldown(5f));
            return;
        }
    }

    // プレイヤーに近づく処理
    private void MoveAction()
    {
        // Mathf.Sign returns 1 for 0, so the enemy steps right when both x values are equal.
        float directionSign = Mathf.Sign(playerTr.position.x - transform.position.x);
        // 横移動のみを行う
        transform.Translate(Vector2.right * directionSign * enemy.speed * Time.deltaTime);
    }

    // プレイヤーに向かって飛びかかる処理
    private void JumpAttack()
    {
        // Vertical speed is sqrt(2 × |gravity.y| × 3.5), about 8.29 with gravity -9.81, which
        // lifts the body about 3.5 units. horizontalJumpDistance is applied as the horizontal
        // velocity, 6.8 units per second toward the player.
        Rigidbody2D rb = GetComponent<Rigidbody2D>();

        // プレイヤーの位置に基づいて横方向のジャンプ距離を決定
        float targetHorizontalDistance = playerTr.position.x < transform.position.x
            ? -horizontalJumpDistance // プレイヤーが左にいる場合は左方向
            : horizontalJumpDistance; // プレイヤーが右にいる場合は右方向

        // ジャンプ力を使って垂直方向の速度を決定（重力を考慮）
        float calculatedJumpForce = Mathf.Sqrt(2f * Mathf.Abs(Physics2D.gravity.y) * jumpForce);

        // ジャンプ力と水平方向の速度を与える
        rb.velocity = new Vector2(targetHorizontalDistance, calculatedJumpForce);

        // ジャンプ後、一定時間ジャンプをクールダウンする
        canJump = false;
        // jumpTime starts the 1.5-second idle in Update; canJump stays false for the longer
        // 2.5-second cooldown.
        jumpTime = Time.time;
        Invoke("ResetJumpCooldown", jumpCooldown); // クールダウンタイムを待ってジャンプ可能にする
    }

    // ジャンプ後のクールダウン状態をリセット
    private void ResetJumpCooldown()
    {
        // Clearing Attack here also ends the pose if the landing check in Update has not cleared
        // it yet.
        canJump = true;

        animator.SetBool("Attack", false);
    }


    /// <summary>
    /// WaitForSecondsRealtime counts unscaled time, so a changed Time.timeScale does not stretch
    /// the 5 seconds.
    /// </summary>
    private System.Collections.IEnumerator ResumeAfterCooldown(float spawnCooldown)
    {
        // クールダウン時間を待つ
        yield return new WaitForSecondsRealtime(spawnCooldown);

        // ボスとプレイヤーが再度戦闘を開始できるように設定
        enemy.newSpawn = false;
    }
}
