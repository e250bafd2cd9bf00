/*
 * Runs the player's bow and kick attacks and keeps the arrow count in PlayerPrefs under
 * PlayerAmmo, with an unlimited mode stored under IsMugen. On each unpaused frame, HandleActions
 * turns Shift, Down and Z into Animator bools and calls Attack or AttackUnder, which set
 * hasAttacked; AttackAnimationEnd clears it 0.2 seconds later. FireArrow and FireArrowUnder,
 * private and called from nowhere in the class as their animation-event comments describe, spend
 * an arrow unless unlimited, save, update shellLabel and spawn the arrow. The A key starts
 * KickMosion, guarded by isProc, and touching an arrow item refills to 99.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.SceneManagement;

public class PlayerAttack : MonoBehaviour

{
    private bool isShifting = false; 
    private bool hasAttacked = false;
    private bool isUnder = false;

    private bool hasCollectedItem = false;

    /// <summary>
    /// Public guard for the kick: KickMosion exits at once while it is true, so pressing A during a
    /// kick starts nothing.
    /// </summary>
    public bool isProc = false;

    private bool isKickInProgress = false;

    /// <summary>
    /// Used for the first load, for ResetAmmo and for both arrow items; it is the number shown
    /// after each refill.
    /// </summary>
    private int initialAmmo = 99;

    private string ammoKey = "PlayerAmmo";

    //Animatorコンポーネントを格納するための変数
    private Animator animator; 

    public GameObject yumiyaPrefab; //弓矢のプレハブ
    public GameObject yumiyaUnderPrefab;
    public GameObject mugenyumiyaPrefab;
    public GameObject mugenyumiyaUnderPrefab;

    //ムゲンモード用の変数
    public bool isMugen;

    private Transform playerTr; //プレイヤーのTransform
    private HPbar hpBar; //プレイヤーのHPバー
    public PlayerController playerController;
    private int currentAmmo; //現在の弾数を保持
    public TMP_Text shellLabel; //弾数のテキスト

    public SpriteRenderer mugenEmoji; //ムゲンモード取得時に出す絵文字
    public GameObject attackObjectPrefab; //攻撃オブジェクトのプレハブ

    //サウンドが入るオーディオソース
    private AudioSource audioSource;
    private AudioSource yumiyaCatch;

    /// <summary>
    /// Makes the unlimited-mode switch in Update run once per component, since nothing here clears
    /// it.
    /// </summary>
    private bool isChangeShellLabel = false;

    void Start()
    {

        animator = GetComponent<Animator>();// Animatorコンポーネントを取得
        // Uses the object tagged Player for spawn positions and facing, which need not be this
        // object.
        playerTr = GameObject.FindGameObjectWithTag("Player").transform; //プレイヤーの座標を取得
        hpBar = GetComponent<HPbar>(); //HPbarコンポーネントを取得
        playerController = FindAnyObjectByType<PlayerController>(); 

        // Must run before the label is written, because it fills currentAmmo and may set isMugen,
        // which Update then acts on.
        LoadAmmo(); //保存しているデータを取得

        shellLabel.text = currentAmmo.ToString();

        //ムゲンインジケーターを消す
        var noImage = GameObject.Find("mugen_emoji!");

        // If no object has that name, mugenEmoji keeps its Inspector value and is not made
        // transparent.
        if(noImage != null)
        {
            mugenEmoji = noImage.GetComponent<SpriteRenderer>();
            
            //透明度を変更(透明）
            Color color = mugenEmoji.color;
            color.a = 0f;
            mugenEmoji.color = color;
        }
        
        //サウンドコンポーネント取得
        var obj = GameObject.Find("Arrow");

        audioSource = obj.GetComponent<AudioSource>();

        //サウンドコンポーネントを取得
        var obj2 = GameObject.Find("Item_YumiyaCatch");

        yumiyaCatch = obj2.GetComponent<AudioSource>();
    } 

    void Update()
    {
        //ポーズ中なら何もしない
        if(GameManager.isPause) { return; }

        // Runs on the first unpaused frame where isMugen is true, whether LoadAmmo or another
        // script set the public field, and saves the flag so later loads stay unlimited.
        if(isMugen == true && isChangeShellLabel == false)
        {
            SaveIsMugen(isMugen);
            isChangeShellLabel = true;
            animator.SetBool("mugen" , true);
            ChangeShellLabel();
        }

        //ダウン時は攻撃処理を行わない
        if(!playerController.isDown)
        {
            // HandleActions is skipped while down, but the Shift-release and A-key checks below
            // still run.
            HandleActions(); 
        }

          //何かのキーが離されたら(キックのため）
        if(Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
        {
            GetKeyUp();
        }

        if(Input.GetKeyDown(KeyCode.A))
        {
               //Aが押されたときにキックアニメーションの再生と攻撃判定を有効にする処理
            StartCoroutine(KickMosion());

        }
    }


    //キックモーションのコルーチン
    private IEnumerator KickMosion()
    {
         // isProc is also cleared by KickAnimationEnd, so whichever runs first lets the next kick
         // start.
         if(isProc || isKickInProgress)
        {
            yield break;
        }

        isProc = true;
        Kick();

        yield return new WaitForSeconds(0.3f);

        //現在のアニメーションが終了するまで待機
        yield return new WaitUntil(() => !isKickInProgress);

         //処理完了
        isProc = false;
    }


    //Kickアニメーションのクリップの終わりにHPが35以下の時のアニメーションの再生動作
    private void GetKeyUp()
    {
        // Releasing either Shift key with HP strictly below 35 fires isStandDamege.
        if(hpBar.currentHP <35)
        {
            animator.SetTrigger("isStandDamege");
        }
    }

    //キックアニメーションを開始するメソッド
    private void Kick()
    {
        //キックのトリガー
        animator.SetTrigger("PlayerKick");
    }

     //弾数表示UIを変更する処理
    private void ChangeShellLabel()
    {
        shellLabel.gameObject.SetActive(false);

        //ムゲンマークを有効化
          if(mugenEmoji != null)
        {
            Color color = mugenEmoji.color;
            color.a = 1f;
            mugenEmoji.color = color;
        }
    }

    //ムゲンモードの保存
    public void SaveIsMugen(bool isMugen)
    {
        // Stored as 1 or 0 and written to disk right away; the ammo writes elsewhere call SetInt
        // without Save.
        PlayerPrefs.SetInt("IsMugen", isMugen ? 1 : 0);
        PlayerPrefs.Save();
    }

    //ムゲンモードの取得
    public bool LoadIsMugen()
    {
        // A missing key reads as 0, so unlimited mode stays off until SaveIsMugen stores 1.
        return PlayerPrefs.GetInt("IsMugen", 0) == 1;
    }
    
    private void FireKick()
    {
        //プレイヤーの位置を取得
        Vector3 playerPos = playerTr.position;

        //左右の方向を取得
        float direction = playerTr.localScale.x > 0 ? 1f : -1f;
        // Facing comes from the sign of the player's x scale: at (0,0,0) facing left, the hitbox
        // spawns at (-1.2, 1, -5).
        Vector3 offset = new Vector3(1.2f * direction, 1f, -5f); // 左右でオフセット
       
        //オブジェクトを生成
        GameObject newAttackObject = Instantiate(attackObjectPrefab, playerPos + offset, Quaternion.identity);
        // Parenting makes it a child that is destroyed with this object; SetParent keeps the world
        // position Instantiate gave it.
        newAttackObject.transform.SetParent(this.transform);
        newAttackObject.SetActive(true); // 攻撃オブジェクトを有効化

        //HPが35以下ならDownHpトリガー
        if(hpBar.currentHP<35)
        {
            // Same threshold as GetKeyUp: HP of exactly 35 does not count.
            animator.SetTrigger("KickHp35");
        }
    }

    //Kickのアニメーションの最後のクリップに仕込むためのメソッド
    private void KickAnimationEnd()
    {
        // Clearing isProc here lets a new kick start as soon as the clip ends, even while
        // KickMosion is still waiting; KickMosion then clears it again later.
        isKickInProgress = false;
        isProc = false;
    }

    public void LoadAmmo()
    {
        //ムゲンならムゲンの値を返す
        if(LoadIsMugen())
        {
            isMugen = true;
            // In unlimited mode, the stored count is read with GetInt's default of 0 if the key is
            // missing; it is never spent, and Update hides the label.
            currentAmmo = PlayerPrefs.GetInt(ammoKey);
        }
        else if(PlayerPrefs.HasKey(ammoKey))
        {
            //pugerPrefsに値が入っていたらそれをとる
            currentAmmo = PlayerPrefs.GetInt(ammoKey);

        }else
        {
            //なかったら初期値入れる
            currentAmmo = initialAmmo;
            // Written with SetInt only, so it reaches disk when Unity next saves PlayerPrefs, for
            // example on a normal quit.
            PlayerPrefs.SetInt(ammoKey, currentAmmo);
        }
    }

    //データを保存するメソッド
    public void SaveAmmo()
    {
        //弾のデータを保存
        PlayerPrefs.SetInt(ammoKey, currentAmmo);
    }

    //弾数をゲットする処理
    public int GetAmmo()
    {
        return currentAmmo;
    }


    //ゲームオーバー時の弓矢の数リセット
    public void ResetAmmo()
    {
        // The label is refreshed even in unlimited mode, where ChangeShellLabel has already hidden
        // it.
        Debug.Log("弾数を初期化します！");
        //弾数を初期値にする

        //99にする
        currentAmmo = initialAmmo;

        //データを保存
        PlayerPrefs.SetInt(ammoKey, currentAmmo);

        //弾UIを99に変更
        shellLabel.text = currentAmmo.ToString();
    }


    //処理をまとめたメソッド
    //攻撃の処理メソッド
    private void HandleActions()
    {
        //攻撃の準備と実行
        //シフト押してたら
        isShifting = Input.GetKey (KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        //下ボタンを押していたら
        isUnder = Input.GetKey(KeyCode.DownArrow);

        //シフトボタンと下キーを同時押し
        if(isShifting && isUnder) 
        {
            
            //ムゲンアニメーションに変更
            if(isMugen == true)
            {
                //アニメーションパラメータをおこなう
                animator.SetBool("mugen" , true);
            }

            //弾数が0以下だったら
            if(currentAmmo <1)
            {
                //アニメーションを実行
                animator.SetBool("UnderAttackNon",true);
                // Returning here skips the Shift block below, so StanceAttack and ArrowAttackNon
                // keep last frame's values while Shift+Down is held with no arrows.
                return;
            }
            else
            {
                //攻撃アニメーション
                animator.SetBool("isUnder", true);
                
                // These are held-key checks, so holding Z repeats attacks each time hasAttacked
                // clears. With arrows, Shift+Down+Z calls AttackUnder first; the Shift block then
                // sees hasAttacked true and skips Attack, though it still sets StanceAttack.
                if(Input.GetKey(KeyCode.Z) && !hasAttacked)
                {
                    AttackUnder();
                }
            }

        }
        else
        {
            // アニメーションを止める
            animator.SetBool("isUnder", false);
            // Both bools are cleared whenever Shift or Down is not held.
            animator.SetBool("UnderAttackNon",false);
        }


        //シフトボタンを押していたらアニメーション再生
        if(isShifting)
        {
            //弾数が0以下だったら
            if(currentAmmo < 1)
            {
                //アニメーションを実行
                animator.SetBool("ArrowAttackNon", true);
            }else
            {
                animator.SetBool("StanceAttack", true); // 権威アニメーション
                if(Input.GetKey(KeyCode.Z) && !hasAttacked)
                {
                    Attack();
                }
            }
        }
        else
        {
            animator.SetBool("StanceAttack",false); // 権威アニメーション停止
            animator.SetBool("ArrowAttackNon",false);
        }
    } 


    //攻撃メソッド
    private void Attack()
    {
        // The coroutine is started before the flag is set, but its first step is a 0.2 second
        // wait, so the order makes no difference within the frame.
        if(!hasAttacked)
        {
            //攻撃アニメーション表示
            animator.SetBool("ArrowAttack" , true);

            //アニメーションの再生時間を待ちながらフラグを返す       
            StartCoroutine(AttackAnimationEnd());

            hasAttacked = true;
        } 
    }


    //攻撃メソッド
    private void AttackUnder()
    {
        if(!hasAttacked)
        {
            //攻撃アニメーション表示
            animator.SetBool("UnderAttack" , true);

            //アニメーションの再生時間を待ちながらフラグを返す       
            StartCoroutine(AttackAnimationEnd());

            hasAttacked = true;
        } 
    }

    //弓矢のアニメーションイベントで呼び出されるメソッド
    private void FireArrow()
    {
        //音を再生
        audioSource.Play();

          //ムゲンじゃなかったらデータを保存する処理
        if(!isMugen)
        {
            //弾数を1減らす
            currentAmmo--;

            //データ保存
            SaveAmmo();

            //UIの更新
            shellLabel.text = currentAmmo.ToString();
        }
       
        //プレイヤーの位置を取得
        Vector3 playerPos = playerTr.position;

        //左右の方向を取得
        float direction = playerTr.localScale.x > 0 ? 1f : -1f;

        //弓矢のオブジェクトを生成
        if(isMugen)
        {
             //弓矢のオブジェクトを生成
            GameObject mugenArrow = Instantiate(mugenyumiyaPrefab, playerPos + new Vector3 ( 2.41f * direction, 3.91f,0), Quaternion.identity);

            // Facing left mirrors the spawn point, so a player at (0,0,0) gives (-2.41, 3.91, 0),
            // and the arrow's x scale is set to -1.
            if(playerTr.localScale.x < 0)
            {
                mugenArrow.transform.localScale = new Vector3 (-1, 1, 1);
            }
            //弓矢を親オブジェクトの子にする
            mugenArrow.transform.SetParent(this.transform);

            //弓矢オブジェクトを有効化
            mugenArrow.SetActive(true); 

            // AttackAnimationEnd is started again here, so the attack bools and hasAttacked are
            // cleared 0.2 seconds after whichever start came first.
            StartCoroutine(AttackAnimationEnd());
            
        }else
        {
            //弓矢のオブジェクトを生成
            GameObject newArrow = Instantiate(yumiyaPrefab, playerPos +  new Vector3(2.41f * direction , 3.91f, 0), Quaternion.identity);


            //弓矢を左向きに変更
            if(playerTr.localScale.x < 0)
            {
                newArrow.transform.localScale = new Vector3(-1, 1, 1);
            }

            //弓矢を親オブジェクトの子にする
            newArrow.transform.SetParent(this.transform);

            //弓矢オブジェクトを有効化
            newArrow.SetActive(true); 

            StartCoroutine(AttackAnimationEnd());
        }
    }

       //弓矢のアニメーションイベントで呼び出されるメソッド
    private void FireArrowUnder()
    {
        //音を再生
        audioSource.Play();

          //ムゲンじゃなかったらデータを保存する処理
        if(!isMugen)
        {
            //弾数を1減らす
            currentAmmo--;

            //データ保存
            SaveAmmo();

            //UIの更新
            shellLabel.text = currentAmmo.ToString();
        }
        else
        {
            // In unlimited mode the count is only logged and stays at whatever LoadAmmo read.
            Debug.Log(currentAmmo);
        }
       
        //プレイヤーの位置を取得
        Vector3 playerPos = playerTr.position;

        //左右の方向を取得
        float direction = playerTr.localScale.x > 0 ? 1f : -1f;

        //弓矢のオブジェクトを生成
        if(isMugen)
        {
             //弓矢のオブジェクトを生成
            GameObject mugenArrow = Instantiate(mugenyumiyaUnderPrefab, playerPos + new Vector3 ( 2.61f * direction, 2.41f,0), Quaternion.identity);

            // Under shots use their own offset, (2.61 × facing, 2.41, 0), lower and slightly
            // further out than the standard (2.41 × facing, 3.91, 0).
            if(playerTr.localScale.x < 0)
            {
                mugenArrow.transform.localScale = new Vector3 (-1, 1, 1);
            }
            //弓矢を親オブジェクトの子にする
            mugenArrow.transform.SetParent(this.transform);

            //弓矢オブジェクトを有効化
            mugenArrow.SetActive(true); 

            StartCoroutine(AttackAnimationEnd());
            
        }else
        {
            //弓矢のオブジェクトを生成
            GameObject newArrow = Instantiate(yumiyaUnderPrefab, playerPos +  new Vector3(2.61f * direction , 2.41f, 0), Quaternion.identity);


            //弓矢を左向きに変更
            if(playerTr.localScale.x < 0)
            {
                newArrow.transform.localScale = new Vector3(-1, 1, 1);
            }

            //弓矢を親オブジェクトの子にする
            newArrow.transform.SetParent(this.transform);

            //弓矢オブジェクトを有効化
            newArrow.SetActive(true); 

            StartCoroutine(AttackAnimationEnd());
        }
    }


    //アニメーションの終了時間を待ち、フラグを戻す処理（弓矢）
    private IEnumerator AttackAnimationEnd ()
    {
        //次の攻撃アニメーションが再生できるように移動した後に初期値に戻す。
        yield return new WaitForSeconds(0.2f);

        //攻撃アニメーション停止
        animator.SetBool("ArrowAttack" , false);
        // Clears both attack bools, whichever attack started the coroutine.
        animator.SetBool("UnderAttack" , false);

        //攻撃フラグを戻す
        hasAttacked = false;
    }


    //items_shellを取ったら
    private void OnTriggerStay2D(Collider2D collision)
    {
        //Item_Arrow
        if(collision.CompareTag("Item_Arrow") && hasCollectedItem == false)
        {   
            //アイテム取得フラグをたてる
            hasCollectedItem = true;

            //弾数99
            currentAmmo = initialAmmo;

            //弾を保存
            SaveAmmo();
            
            //テキスト表示の変更
            shellLabel.text = currentAmmo.ToString();

            //サウンドを再生
            yumiyaCatch.Play();

            //アイテム削除
            Destroy(collision.gameObject);

            //0.1秒後にアイテム取得フラグを戻す。
            StartCoroutine(SetBoolArrow());
            
        }

        //Item_Arrow_Lot
        if(collision.CompareTag("Item_Arrow_Lot") && hasCollectedItem == false)
        {   
            //アイテム取得フラグをたてる
            hasCollectedItem = true;

            //弾数99
            currentAmmo = initialAmmo;

            //弾を保存
            SaveAmmo();
            
            //テキスト表示の変更
            shellLabel.text = currentAmmo.ToString();

            //サウンドを再生
            yumiyaCatch.Play();

            //アイテム削除
            Destroy(collision.gameObject);

            //0.1秒後にアイテム取得フラグを戻す。
            StartCoroutine(SetBoolArrow());
            
        }
    }

    //弾数取得フラグを戻すコルーチン
    private IEnumerator SetBoolArrow ()
    {        
        // Both item tags refill to initialAmmo (99), save, update the label, play the pickup sound
        // and destroy the item. hasCollectedItem blocks further pickups for 0.1 seconds, such as
        // an overlapping second item or a repeated stay callback before Destroy takes effect.
        yield return new WaitForSeconds(0.1f);

        //アイテム取得フラグを戻す
        hasCollectedItem = false;
    }
}
