/*
 * Drives one enemy from FixedUpdate, which is skipped while paused. It plays the down sound once
 * when HP reaches 0 and stays idle for 2 seconds after each attack. After that it attacks when the
 * player is within 5.5 units, otherwise walks toward a player within 20 units, then flips its x
 * scale to face the player. Attack only starts the animation and records the time. FireSSm reads
 * the transform cached by Attack, spawns the hit object and removes it 0.2 seconds later.
 * EventAnimation plays a fixed trigger sequence, and the call* and SSmStandSE methods play sound
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class SSmController : MonoBehaviour
{
    //flaot
    private float search = 20.0f; //自分とプレイヤーの距離
    /// <summary>
    /// Branch order: within 5.5 units with canAttack true, the enemy attacks. Otherwise any
    /// distance under search (20) moves it, so a blocked attack at close range still walks toward
    /// the player.
    /// </summary>
    private float attackRange = 5.5f; //攻撃ゆ以外
    private float attackCooldown = 1.0f; // 攻撃クールダウン時間
    /// <summary>
    /// This is longer than attackCooldown, so this gate sets the pace. An attack at t = 10 s
    /// re-enables canAttack at 11 s, but FixedUpdate returns early until 12 s. Because attackTime
    /// starts at 0, the enemy also stands still for the first 2 s.
    /// </summary>
    private float idleTimeAfterAttack = 2.0f; // 攻撃後のアイドリング時間

    //Transform
    private Transform enemyTr; //自分の座標を格納する
    private Transform playerTr; //プレイヤーのの座標を格納する

    //Component
    public PlayerController playerController;
    public GameObject ssmAttackObjPrefab;
    private Animator animator;
    public Enemy enemy;

    //攻撃した時間
    private float attackTime;
    private bool canAttack = true; // 攻撃可能フラグ

    //SE
    AudioSource audiomizuoto5;
    AudioSource audiomizuoto9;
    AudioSource audioSource1;
    AudioSource attackssm;

    //スポンSE
    AudioSource DownSE;
    /// <summary>
    /// Cleared on the first fixed step with currentHP at or below 0, so DownSE plays only once
    /// while the check keeps running.
    /// </summary>
    bool isSoundOn = true;

    // Start is called before the first frame update
    void Start()
    {
        //Transformのコンポーネントを取得し格納する
        this.enemy = this.gameObject.GetComponent<Enemy>();
        this.animator = this.GetComponent<Animator>();
        this.playerController = FindAnyObjectByType<PlayerController>();

        this.playerTr = GameObject.FindGameObjectWithTag("Player").transform;

        this.ssmAttackObjPrefab = Resources.Load<GameObject>("SSmAtkObj");

        //SE
        GameObject obj = GameObject.Find("mizuoto5");
        this.audiomizuoto5 = obj.GetComponent<AudioSource>();

        //SE
        GameObject obj1 = GameObject.Find("mizuoto9");
        this.audiomizuoto9 = obj1.GetComponent<AudioSource>();

        //SE
        GameObject obj2 = GameObject.Find("SSm_Attack");
        // 攻撃SEのオーディオソース取得
        this.attackssm = obj2.GetComponent<AudioSource>();
        this.audioSource1 = GetComponent<AudioSource>();

        //スポン
        GameObject obj3 = GameObject.Find("SSm_Down");
        this.DownSE = obj3.GetComponent<AudioSource>();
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

        //攻撃した時間からアイドリング時間未満の時何もしない
        if (Time.time - attackTime < idleTimeAfterAttack) return;

        //アイドリング時間以上でかつ、プレイヤーと自分の距離が攻撃レンジよりも内側のとき
        if (Vector2.Distance(this.transform.position, playerTr.position) < attackRange && canAttack)
        {
            Attack();

        }
        //アイドリング時間以上でかつ、プレイヤーと自分の距離が検索範囲内以内のとき
        else if (Vector2.Distance(this.transform.position, playerTr.position) < search)
        {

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


    void MoveAction()
    {
        // Mathf.Sign returns 1 for a zero difference, so a player at exactly the same x still
        // moves the enemy to the right.
        float direction = Mathf.Sign(playerTr.position.x - this.transform.position.x);
        this.transform.Translate((Vector2.right * direction) * this.enemy.speed * Time.deltaTime);
    }

    void Attack()
    {
        // FireSSm spawns at enemyTr, which is assigned only here, so it must run after at least
        // one Attack.
        this.enemyTr = this.transform;

        canAttack = false; // 攻撃中は次の攻撃を許可しない

        // 攻撃アニメーションを再生
        this.animator.SetTrigger("Attack");

        //攻撃した時間
        attackTime = Time.time;

        // クールダウン時間後に攻撃可能に戻す
        Invoke(nameof(ResetAttackCooldown), attackCooldown);
    }

    void ResetAttackCooldown()
    {
        canAttack = true; // クールダウン終了後に攻撃可能状態に戻す
    }


    /// <summary>
    /// Worked example: with the player to the right, FixedUpdate has set localScale.x to -1.
    /// Direction becomes -1 and the offset is (+5.5, 2, 0), which places the hit on the player's
    /// side. The hit is parented to this enemy, so it moves with it.
    /// </summary>
    void FireSSm()
    {
        //弾を生成する
        Vector3 pos = enemyTr.position; //自分の位置

        //方向
        float direction = transform.localScale.x > 0 ? 1 : -1; // x軸スケールを基に方向を判定

        //敵SSmからの差分
        Vector3 posDifference = new Vector3(-5.5f * direction, 2f, 0f);

        //プレファブから生成する  敵SSmの親オブジェクト下に生成。
        GameObject ssmAttackObj = Instantiate(ssmAttackObjPrefab, pos + posDifference, Quaternion.identity, transform);

        // 攻撃プレファブの実態
        ssmAttackObj.SetActive(true);
        canAttack = true; // 攻撃可能状態に戻す

        // 攻撃終了後にオブジェクトを削除
        StartCoroutine(DestroyAttackObj(ssmAttackObj));
    }

    private IEnumerator DestroyAttackObj(GameObject ssmAttackObj)
    {
        //0.2秒後に消す
        yield return new WaitForSeconds(0.2f);

        // Unity objects compare equal to null once destroyed, so this skips a hit object that was
        // already removed with its parent or elsewhere.
        if (ssmAttackObj != null)
        {
            Destroy(ssmAttackObj);
        }
    }

    //もごもごの一連のアニメーション
    public void EventAnimation()
    {
        StartCoroutine(AnimationSequence());
    }

    /// <summary>
    /// Fires EventAttack after 1 s, mogomogo 0.5 s later and Reset 4 s after that, 5.5 s in all.
    /// EventAttack is then reset so an unconsumed trigger cannot play again.
    /// </summary>
    private IEnumerator AnimationSequence()
    {
        // 1秒後にトリガーを発火
        yield return new WaitForSeconds(1.0f);
        animator.SetTrigger("EventAttack");

        // 0.5秒後にmogomogoを実行
        yield return new WaitForSeconds(0.5f);
        animator.SetTrigger("mogomogo");

        //4秒後にアイドルに戻す

        yield return new WaitForSeconds(4.0f);
        animator.SetTrigger("Reset");
        animator.ResetTrigger("EventAttack");

    }

    //SE
    void callmizuSE5()
    {
        this.audiomizuoto5.Play();
    }

    //SE
    void callmizuSE9()
    {
        this.audiomizuoto9.Play();
    }

    //SE
    void callattackSE()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        // Plays the attack sound only when the sprite alpha is above 0. SSmStandSE uses the same
        // test, while callmoveSE plays without it.
        if (spriteRenderer != null && spriteRenderer.color.a > 0)
        {
            this.attackssm.Play();
        }
    }

    //SE
    void callmoveSE()
    {
        this.audioSource1.Play();
    }

    //SE
    void SSmStandSE()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer != null && spriteRenderer.color.a > 0)
        {
            this.audioSource1.Play();
        }
    }

}
