/*
 * Chases and attacks the player from FixedUpdate, which is skipped while paused, behind two extra
 * gates. When PlayerController.gameState is not "playing", the enemy only turns to face the
 * player. When enemy.newSpawn is true, it neither moves nor attacks and starts a timer that clears
 * the flag 5 real seconds later. Otherwise it attacks within 3 units when allowed, walks toward a
 * player within 15 units, and faces the player. The SmAttack animator bool stays on for the
 * 1-second cooldown, and FireSm spawns a hit object that is removed after 0.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmController : MonoBehaviour
{
    //flaot
    private float search = 15.0f; //自分とプレイヤーの距離
    private float attackRange = 3.0f; //攻撃ゆ以外
    /// <summary>
    /// The cooldown ends before the 2.1 s idle gate does. An attack at t = 10 s re-allows attacks
    /// at 11 s, but FixedUpdate stays idle until 12.1 s.
    /// </summary>
    private float attackCooldown = 1.0f; // 攻撃クールダウン時間
    private bool canAttack = true; // 攻撃可能フラグ

    // 攻撃後のアイドリング時間
    private float idleTimeAfterAttack = 2.1f;

    //Transform
    private Transform enemyTr; //自分の座標を格納する
    private Transform playerTr; //プレイヤーのの座標を格納する

    //Component
    private Animator animator;
    public Enemy enemy;
    public PlayerController playerController;

    //攻撃した時間
    private float attackTime;

    //攻撃プレファブ
    public GameObject smAttackObjPrefab;

    //SE
    AudioSource audioSource1;

    //SE
    AudioSource attacksm;

    //スポンSE
    AudioSource DownSE;
    bool isSoundOn=true;

    // Start is called before the first frame update
    void Start()
    {
        //Transformのコンポーネントを取得し格納する
        this.enemyTr = this.transform;
        this.animator = this.GetComponent<Animator>();
        this.enemy = this.gameObject.GetComponent<Enemy>();

        this.playerTr = GameObject.FindGameObjectWithTag("Player").transform;

        this.smAttackObjPrefab = Resources.Load<GameObject>("SmAtkObj");

        //SE
        this.audioSource1 = GetComponent<AudioSource>();

        //SE
        GameObject obj = GameObject.Find("Sm_Attack");
        // 攻撃SEのオーディオソース取得
        this.attacksm = obj.GetComponent<AudioSource>();

        //スポン
        GameObject obj2 = GameObject.Find("Sm_Down");
        this.DownSE = obj2.GetComponent<AudioSource>();
    }



    // 一定間隔で呼ばれる
    void FixedUpdate()
    {

        // 一時停止中はUpdateを実行しない
        if (GameManager.isPause) return;

        // 死んだSE
        if (enemy.currentHP <= 0 && isSoundOn)
        {
            isSoundOn = false;
            this.DownSE.Play();
        }

        //プレイヤーがStayとき
        if (PlayerController.gameState != "playing")
        {
            if (playerTr != null)
            {
                float direction = playerTr.position.x - transform.position.x;

                // Facing rule, used again below: a player to the right (positive difference) sets
                // x scale to -1, a player to the left sets it to 1, and equal x keeps the current
                // scale.
                if(direction > 0)
                {
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if(direction < 0)
                {
                    transform.localScale = new Vector3(1, 1, 1);
                }

            }
            return;
        }


        //死んだ時动きを止める
        if (enemy.newSpawn == false)
        {
            //攻撃した時間からアイドリング時間未満の時何もしない
            if (Time.time - attackTime < idleTimeAfterAttack) return;

            //アイドリング時間以上でかつ、プレイヤーと自分の距離が攻撃レンジよりも内側のとき
            if (Vector2.Distance(this.transform.position, playerTr.position) < attackRange && canAttack)
            {
                //攻撃処理へ
                Attack();
            }
            //アイドリング時間以上でかつ、プレイヤーと自分の距離が検索範囲内以内のとき
            else if (Vector2.Distance(this.transform.position, playerTr.position) < search)
            {
                //動く処理へ
                MoveAction();
            }

            //プレイヤーの向きを取る

            if (playerTr != null)
            {
                // プレイヤーと敵の位置の差分を計算
                float direction = playerTr.position.x - transform.position.x;

                // 敵がプレイヤーの左側にいる場合（direction > 0）
                if (direction > 0)
                {
                    // 敵を左向きにする（X軸を反転）
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (direction < 0)
                {
                    // 敵を右向きにする（X軸を元に戻す）
                    transform.localScale = new Vector3(1, 1, 1);
                }
            }

        }
        else
        {
            // This runs on every fixed step while newSpawn is true, so several ResumeAfterCooldown
            // coroutines can be running at once. The first to finish clears the flag, and the
            // others set it to false again.
            StartCoroutine(ResumeAfterCooldown(5));
            return;
        }
        
    }

    void MoveAction()
    {
        // A zero difference gives Sign 1, so the enemy steps right. The step is speed times
        // Time.deltaTime, which is the fixed timestep inside FixedUpdate.
        float direction = Mathf.Sign(playerTr.position.x - this.transform.position.x);
        this.transform.Translate((Vector2.right * direction) * this.enemy.speed * Time.deltaTime);
    }

    void Attack()
    {
        canAttack = false; // 攻撃中は次の攻撃を許可しない

        // 攻撃アニメーションを再生
        this.animator.SetBool("SmAttack",true);

        //攻撃した時間
        attackTime = Time.time;

        // クールダウン時間後に攻撃可能に戻す
        Invoke(nameof(ResetAttackCooldown), attackCooldown);
    }

    /// <summary>
    /// Uses enemyTr from Start. Worked offset: a player to the right leaves localScale.x at -1, so
    /// direction is -1 and the hit spawns at (+2.5, +2, 0) from the enemy, on the player's side, as
    /// a child of this enemy.
    /// </summary>
    void FireSm()
    {

        //素材の色による判別
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if(spriteRenderer != null && spriteRenderer.color.a > 0)
        {
            attacksm.Play();
        }

        //弾を生成する
        Vector3 pos = enemyTr.position; //自分の位置

        //方向
        float direction = transform.localScale.x > 0 ? 1 : -1; // x軸スケールを基に方向を判定

        //敵Smからの差分
        Vector3 posDifference = new Vector3(-2.5f * direction, 2f, 0f);

        //プレファブから生成する  敵SMの親オブジェクト下に生成。
        GameObject smAttackObj = Instantiate(smAttackObjPrefab, pos + posDifference, Quaternion.identity, transform);

        //攻撃プレファブの実態
        if (enemy.isEnemyBlink)
        {
            // While the enemy blinks, the hit object is created but left inactive. It is still
            // destroyed after 0.5 s like an active one.
            smAttackObj.SetActive(false);

        }
        else
        {
            smAttackObj.SetActive(true);
        }

        // 攻撃終了後にオブジェクトを削除
        StartCoroutine(DestroyAttackObj(smAttackObj));
    }

    private IEnumerator DestroyAttackObj(GameObject smAttackObj)
    {
        yield return new WaitForSeconds(0.5f);

        if (smAttackObj != null)
        {
            Destroy(smAttackObj);
        }
    }

    void ResetAttackCooldown()
    {
        canAttack = true; // クールダウン終了後に攻撃可能状態に戻す
        // The attack animation is held by a bool rather than a trigger, so it is turned off here
        // together with the cooldown.
        animator.SetBool("SmAttack", false);
    }

    private IEnumerator ResumeAfterCooldown(float spawnCooldown)
    {
        // This is a realtime wait, so Time.timeScale does not stretch the 5-second spawn delay.
        yield return new WaitForSecondsRealtime(spawnCooldown);
        enemy.newSpawn = false;
    }

    //SE
    void SmSE()
    {
        // The movement sound plays only while the game state is "playing" and the sprite alpha is
        // above 0.
        if(PlayerController.gameState == "playing")
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

            if (spriteRenderer != null &&spriteRenderer.color.a > 0)
            {
            this.audioSource1.Play();
            }

        }
    }
}
