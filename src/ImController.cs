/*
 * Drives an enemy that chases the player and attacks at close range. Each FixedUpdate first
 * handles pause and the down sound. Outside the "playing" state it only turns to face the player.
 * While playing, it waits out a post-attack idle, then either walks toward the player or calls
 * Attack, and faces the player. `spwnEnemyEvent.isChasePlayer` allows chasing from any distance,
 * and ImStopObj can clear it. FireIm spawns the short-lived attack object, and ImStandSE plays a
 * sound only outside play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImController : MonoBehaviour
{
    private Transform enemyTr;
    private Transform playerTr;
    public PlayerController playerController;
    public GameObject imAttackObjPrefab; 
    public Animator animator;
    public Enemy enemy;
    public PlayerDown playerDown;
    public bool isOffChaseFlag;
    public SpwnEnemyEvent spwnEnemyEvent;

    
    /// <summary>
    /// Distance within which the enemy walks toward the player; it must exceed `attackRange` (4) to
    /// leave a band where it approaches instead of attacking.
    /// </summary>
    private float search = 15.0f;
    
    //motion
    private float attackRange = 4.0f;
    
    /// <summary>
    /// Movement waits out the longer `idleTimeAfterAttack`, so attacks come about 4 s apart. For
    /// example, an attack at t=10 re-enables `canAttack` at 11.6, but the enemy stays idle until
    /// 14.
    /// </summary>
    private float attackCooldown = 1.6f;
    private float idleTimeAfterAttack = 4f; 
    /// <summary>
    /// Starting at negative infinity makes Time.time - attackTime infinite, so no idle wait happens
    /// before the first attack.
    /// </summary>
    private float attackTime = Mathf.NegativeInfinity;
    private AudioSource audioSource1;
    private bool canAttack = true; // 攻撃が可能かどうかのフラグ

    // 走る方向を変えないフラグ
    public bool isOffPlayerDirection; 
    
    // grayに変化する際の音フラグ
    private bool isSoundOn = true;
    private AudioSource DownSE;

    void Start()
    {
        this.enemyTr = this.transform;
        this.enemy = gameObject.GetComponent<Enemy>();
        this.animator = GetComponent<Animator>();
        this.playerController = FindAnyObjectByType<PlayerController>();
        this.spwnEnemyEvent = FindAnyObjectByType<SpwnEnemyEvent>();

        this.playerDown = FindAnyObjectByType<PlayerDown>();

        // Playerを検索
        this.playerTr = GameObject.FindGameObjectWithTag("Player").transform;

        // 攻撃オブジェクトの参照を取得
        imAttackObjPrefab = Resources.Load<GameObject>("ImAtkObj");
        
        audioSource1 = GetComponent<AudioSource>();
        
        GameObject soundObject = GameObject.Find("Im_Down");
        this.DownSE = soundObject.GetComponent<AudioSource>();
    }
    
    void FixedUpdate()
    {
        if (GameManager.isPause || this.isOffPlayerDirection){
            return;
        }
        // `isSoundOn` makes the down sound play once. The check comes after the pause and
        // `isOffPlayerDirection` return, so it is deferred while either holds.
        if(this.enemy.currentHP <= 0 && this.isSoundOn == true){
            this.isSoundOn = false;
            this.DownSE.Play();
        }
        
        
        // playingでない場合プレイヤーの方向を向くだけ
        if (PlayerController.gameState != "playing")
        {
            // プレイヤーの位置を取得
            if (this.playerTr != null)
            {
                // プレイヤーが右にいる場合
                float dx = playerTr.position.x - this.transform.position.x;
                if (dx > 0)
                {
                    // localScaleを-1, 1, 1に設定（右方向）
                    this.transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (dx < 0)
                {
                    // プレイヤーが左にいる場合
                    // localScaleを1, 1, 1に設定（左方向）
                    this.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            return;
        }
        
        // While `newSpawn` is false the enemy acts normally; while it is true, the else branch
        // waits for it to clear.
        if(!this.enemy.newSpawn){
            // もし、攻撃後の動きが終わっていないのなら、その場で待機
            if (Time.time - attackTime < idleTimeAfterAttack)
            {
                // During the idle both walk and attack bools are cleared and the step ends, so the
                // enemy neither moves nor turns.
                this.animator.SetBool("Attack", false);
                this.animator.SetBool("Walk", false);
                return; // 何もせずに戻り、待機
            }
            
            // spwneventからの追跡の場合は、spwnへの移動
            bool isChaseMoved = false;
            // Chasing for the spawn event needs `canAttack` and a player who is neither down nor
            // in the SS motion; otherwise walking is switched off for this step.
            if (this.spwnEnemyEvent.isChasePlayer && this.canAttack && !playerController.isDown && !playerDown.isSSmotion){ 
                this.MoveAction();
                isChaseMoved = true;
            }else {
                this.animator.SetBool("Walk", false);
            }
            
            // The distance checks run after the chase branch; a step that already moved there does not
            // move again.
            if (Vector2.Distance(this.transform.position, playerTr.position) < attackRange && this.canAttack){
                // Attack runs only when `canAttack` is true, so a player in range during the
                // cooldown falls through to the walk check instead.
                this.Attack(); // xをzoneに進めるまでの攻撃
            }else if (Vector2.Distance(this.transform.position, playerTr.position) < search && !isChaseMoved){
                // Normal pursuit within `search`, skipped if the chase branch already moved this
                // step.
                this.MoveAction();
            }else if(!this.spwnEnemyEvent.isChasePlayer && !isOffChaseFlag){
                // Out of range, walking stops only when no spawn-event chase is active and
                // `isOffChaseFlag` is false.
                this.animator.SetBool("Walk", false); 
            }
        
            // プレイヤーの位置を取得
            if (this.playerTr != null)
            {
                // プレイヤーが右にいる場合
                float dx = playerTr.position.x - this.transform.position.x;
                if (dx > 0)
                {
                    // localScaleを-1, 1, 1に設定（右方向）
                    this.transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (dx < 0)
                {
                    // プレイヤーが左にいる場合
                    // localScaleを1, 1, 1に設定（左方向）
                    this.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }else{
            // Every fixed step while `newSpawn` holds starts another wait, and the first one to
            // finish clears the flag about 5 real seconds after spawning.
            StartCoroutine(ResumeAfterCooldown(5f));
        }
        
    }

    /// <summary>
    /// Mathf.Sign returns 1 for zero, so a player at the same x still moves the enemy right.
    /// Time.deltaTime gives the fixed step length when called from FixedUpdate.
    /// </summary>
    private void MoveAction(){
        this.animator.SetBool("Walk", true);
        
        // 球体とプレイヤの位置を比較し、移動する方向を決める
        // -1だと左向き、1だと右向き
        float dir = Mathf.Sign(this.playerTr.position.x - this.transform.position.x);
        
        // 追跡
        this.transform.Translate(Vector2.right * dir * enemy.speed * Time.deltaTime);
        
    
    }
    
    private void Attack(){
        // Clearing `canAttack` first stops both attack and chase branches until
        // ResetAttackCooldown runs 1.6 s later.
        this.canAttack = false;
        this.animator.SetTrigger("ImAttack");
        attackTime = Time.time;
        Invoke("ResetAttackCooldown", this.attackCooldown);
        
    }
    
    private void FireIm(){
         
        Vector3 enemyPosition = enemyTr.position;
        
        // A scale of 1 gives a direction of 1 and an offset x of -2.5, so the object spawns on the
        // left. A scale of -1 puts it 2.5 to the right, one unit up in both cases.
        float direction = (transform.localScale.x > 0) ? 1f : -1f;
        Vector3 offset = new Vector3(-2.5f * direction, 1.0f, 0f);
        GameObject imAttackObj = Instantiate(imAttackObjPrefab, enemyPosition + offset, Quaternion.identity);
        
        // enemyBlink状態ならば攻撃オブジェクトを非表示に
        if(enemy.isEnemyBlink){
            // While the enemy blinks, the attack object is created but inactive, so it cannot hit;
            // it is still destroyed after 0.5 s.
            imAttackObj.SetActive(false);  
        }else{
            imAttackObj.SetActive(true);
        }

        
        // 攻撃オブジェクトを一定時間後に破壊する
        StartCoroutine(DestroyAttackObj(imAttackObj));
    }
    
    
    // 攻撃オブジェクトをn秒後に破壊
    IEnumerator DestroyAttackObj(GameObject imAttackObj){
        yield return new WaitForSeconds(0.5f);
       
        
        // The null check covers an object that is already destroyed before the half-second wait
        // ends.
        if(imAttackObj != null){
            Destroy(imAttackObj);
        }
    }
    
    // クールダウンタイム後に攻撃を再開するための関数
    void ResetAttackCooldown()
    { 
        this.canAttack = true;
        this.animator.SetBool("ImAttack", false);
    }
    
    // spwn地点に移動し、クールタイム(spawnCooldown)経ったら再起動
    IEnumerator ResumeAfterCooldown(float spawnCooldown){
        // Uses unscaled real time, so this wait keeps running when Time.timeScale is changed.
        yield return new WaitForSecondsRealtime(spawnCooldown);
        this.enemy.newSpawn = false;
    }
    
    // prepやresultではないpip連打でのとなり移動で使用する
    private void ImStandSE(){
        // Plays only outside the "playing" state and only while the sprite is not fully
        // transparent.
        if (PlayerController.gameState != "playing"){
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.color.a > 0)
            {
                this.audioSource1.Play();   
            }
        }
    }
}
