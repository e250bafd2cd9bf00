/*
 * Controls an enemy that rushes at the player. Start turns off collisions between its own collider
 * and the player's. FixedUpdate pauses with GameManager, plays a one-time down sound, and only
 * turns to face the player outside the playing state. It starts Attack when the player is within
 * 13 units and neither canAttack nor the player's down states block it. Attack moves toward a
 * point 6 units away along the horizontal part of the direction to the player. StopAttack ends the
 * rush 2.5 seconds later, and ResetAttackCooldown allows the next attack 2 seconds after that.
 * isDownUpWating holds off new attacks while the player recovers from being knocked down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WmController : MonoBehaviour
{
    private Transform enemyTr;
    /// <summary>
    /// Cleared when an attack starts and set again only by ResetAttackCooldown, so there is at most
    /// one attack at a time.
    /// </summary>
    public bool canAttack = true;
    private float attackCoolDown = 2f;
    private Rigidbody2D rb;
    private float search = 13f;
    private Transform playerTr;
    public PlayerDown playerDown;
    public PlayerController playerController;
    private Animator animator;
    public Enemy enemy;
    private float attackTime;
    /// <summary>
    /// The rush loop runs only while this is true. StopAttack clears it and ResetAttackCooldown
    /// sets it again.
    /// </summary>
    public bool isRushing = true;
    private float idleTimeAfterAttack = 2f; // 攻撃後の停止時間

    private Collider2D enemyCollider;   // 自身の Collider
    private Collider2D playerCollider;  // プレイヤーの Collider
    /// <summary>
    /// Set when a rush ends with the player down. It blocks new attacks until SetBool clears it 3
    /// seconds after isDownUp is seen, or until StopAttack clears it with the player up.
    /// </summary>
    public bool isDownUpWating;
    private bool isSoundOn = true;

    private AudioSource DownSE;


    void Start()
    {
        enemy = gameObject.GetComponent<Enemy>();
        rb = GetComponent<Rigidbody2D>();
       
        animator = GetComponent<Animator>();
        //PlayerDownスクリプトのインスタンスを取得
        playerDown = FindAnyObjectByType<PlayerDown>();
        //playerControllerスクリプトのインスタンスを取得
        playerController = FindAnyObjectByType<PlayerController>();

        //playerの座標を取得
        playerTr = GameObject.FindGameObjectWithTag("Player").transform;
        // 自身とプレイヤーの Collider を取得
        enemyCollider = GetComponent<Collider2D>();
        playerCollider = playerTr.GetComponent<Collider2D>();

        // 当たり判定を無効化
        if (enemyCollider != null && playerCollider != null)
        {
            // With collision ignored the rush can pass through the player, so the contact itself
            // does not stop the enemy's movement.
            Physics2D.IgnoreCollision(enemyCollider, playerCollider);
        }

        GameObject DownAudioObject = GameObject.Find("Wm_Down");
        DownSE = DownAudioObject.GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        if(GameManager.isPause)
        {
            return;
        }
        // The flag keeps the down sound to one play, even though HP stays at 0 or below.
        if (enemy.currentHP <= 0 && isSoundOn)
        {
            isSoundOn = false; // 再生後にフラグをオフにする
            DownSE.Play(); // 音を再生
        }
        if (PlayerController.gameState != "playing") // ゲーム終了時には目を合わせる処理のみ
        {

            if (playerTr != null)
            {
                // ゲーム終了時にはプレイヤーの方向を向く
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
            return; // プレイヤー方向を向いたらUpdateの処理を終了
        }

        if (enemy.newSpawn == false)
        {
            // attackTime is set in StopAttack, so this adds a 2-second idle after each rush ends,
            // the same length as the Invoke cooldown.
            if (Time.time - attackTime < idleTimeAfterAttack)
            {
                // 攻撃後の停止時間中は何も行わない
                return;
            }

            if (playerController.isDownUp)
            {
                // A new 3-second wait starts every physics step while isDownUp stays true; each
                // one clears isDownUpWating when it ends.
                StartCoroutine(SetBool());
            }
            

            // プレイヤーが探知範囲内にいる場合攻撃する
            if (Vector2.Distance(transform.position, playerTr.position) < search && canAttack
            && !playerController.isDown && !playerDown.isSSmotion && !playerController.isDownUp && !isDownUpWating)
            {
                // canAttack is cleared before the coroutine starts so the next physics step cannot
                // start a second attack.
                canAttack = false; // 攻撃中は次の攻撃を始めない
                StartCoroutine(Attack());
            }

        }
    }
        IEnumerator SetBool()
    {
        yield return new WaitForSeconds(3);
        isDownUpWating = false;
    }
    // 攻撃メソッド
    IEnumerator Attack()
    {
        // プレイヤーの方向を取得します
        float direction = playerTr.position.x - transform.position.x;

        // プレイヤーが右側にいるなら右を向く
        if (direction > 0)
        {
            // The enemy faces the player once, when the attack starts, and keeps that facing for
            // the whole rush.
            transform.localScale = new Vector3(-1, 1, 1);  // 右を向く
        }
        // プレイヤーが左側にいるなら左を向く
        else if (direction < 0)
        {
            transform.localScale = new Vector3(1, 1, 1);   // 左を向く
        }

        // 攻撃アニメーションの設定   
        animator.SetBool("Attack", true);

        // 進む方向を計算します
        Vector3 rushDirection = (playerTr.position - transform.position).normalized;

        // yの要素を削除
        rushDirection.y = 0;

        // 一気に進む距離
        float rushDistance = 6f;
        // Example: with the player at offset (3, 4), normalizing gives (0.6, 0.8) and dropping y
        // leaves (0.6, 0), so the target is 3.6 units away. At 0.1 units per second the loop
        // covers about 0.25 units before StopAttack clears isRushing at 2.5 seconds.
        float rushSpeed = 0.1f;
        StartCoroutine(StopAttack());

        // 進む場所を計算
        Vector3 targetPosition = transform.position + rushDirection * rushDistance;

        // 進む（一瞬のような）演出
        while (Vector2.Distance(transform.position, targetPosition) > 0.1f && isRushing == true && playerController.isDown == false)
        {
            // 一気に進む
            transform.position = Vector2.MoveTowards(transform.position, targetPosition, rushSpeed * Time.deltaTime);
            yield return null;

        }

        // プレイヤーに当たらないなら当たる位置の座標まで進む
        if (playerController.isDown == false)
        {
            // When the player is not down, the rush ends by placing the enemy exactly on the
            // target.
            transform.position = targetPosition;
        }
        // プレイヤーがダウン中のみ起き上がりを待つ
        if (playerController.isDown)
        {
            // If the player went down, the enemy stays where the loop stopped and waits for the
            // player to get up.
            isDownUpWating = true;
        }
    }

    private IEnumerator StopAttack()
    {
        // 2.5秒待ってからフラグをリセットしてアニメーションをオフにする
        yield return new WaitForSeconds(2.5f);
        // isDownUpWating is cleared only if the player is standing at the 2.5-second mark;
        // otherwise SetBool clears it later.
        if (playerController.isDown == false)
        {
            isDownUpWating = false;
        }
        // Ends the rush loop in Attack and turns off the attack animation 2.5 seconds after the
        // attack started.
        isRushing = false;
        animator.SetBool("Attack", false);
        // 攻撃を一時停止しクールダウンに入る
        canAttack = false;
        // 攻撃後の時間を記録
        attackTime = Time.time;

        // After this 2-second cooldown ResetAttackCooldown sets isRushing and canAttack again. The
        // next attack can therefore start 4.5 seconds after the previous one began.
        Invoke("ResetAttackCooldown", attackCoolDown);
    }

    // クールダウンを終了させるメソッド
    void ResetAttackCooldown()
    {
        isRushing = true;
        // 攻撃可能にする（クールダウンが終わったので攻撃できるようになる）
        canAttack = true;

        // Sets the Rigidbody2D back to Dynamic each time the cooldown ends.
        rb.bodyType = RigidbodyType2D.Dynamic;
    }

    void AttackAnimeOff()
    {
        animator.SetBool("Attack", false);
    }

   
}
