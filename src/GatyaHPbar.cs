/*
 * A struggle meter shown while the player is knocked down: it starts empty, each arrow-key release
 * adds to it, idle time and enemy hits drain it, and filling it stands the player back up. Update
 * counts releases every frame and FixedUpdate consumes them, so releases between physics steps are
 * not lost. When the stored game state is not playing, or the player is not down or a finish is in
 * progress, the bar and its frame are hidden. Recovery resets a set of PlayerController and
 * PlayerDown flags and the shared hit counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class GatyaHPbar: MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField]
    private int maxHP = 100;
    private int currentHP;
    private Rigidbody2D rbody;
    PlayerController playerController;
    PlayerDown playerDown;
    Enemy enemy;
    private CanvasGroup canvasGroup;
    public GameObject hpBarFrame;
    private float lastInputTime;  // 最後に方向キーが入力された時間
    private Rigidbody2D playerRigidbody; // プレイヤーのRigidbody
    /// <summary>
    /// True while the meter still needs clearing for the next knockdown; cleared on the first down
    /// step and set again on recovery.
    /// </summary>
    private bool HPInitialization = true;
    /// <summary>
    /// Read once in Start, so a change to the stored easy-mode value only affects bars created
    /// afterwards.
    /// </summary>
    private bool EasyBool;
    private int keyUpCount; // Updateで数えた、方向キーを離した回数

    private void Start()
    {
        playerController = FindAnyObjectByType<PlayerController>();
        playerDown = FindAnyObjectByType<PlayerDown>();

        //ゲームオブジェクトの取得
        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
        {
            rbody = playerObject.GetComponent<Rigidbody2D>();
        }

        //透明化
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        SetObjectAlpha(0);
        
        //現在のHPを最大値に設定
        ResetHP();

        EasyBool = PlayerPrefs.GetInt("isEasyMode", 0) == 1;
    }

    // キーを離したのはフレームごとにしか分からないので、Updateで数えてFixedUpdateで使う
    private void Update()
    {
        if (!GameManager.isPause && playerController.isDown && (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow)))
        {
            keyUpCount++;
        }
    }

    private void FixedUpdate()
    {
        if (GameManager.isPause) return;

        if (PlayerController.gameState != "playing")
        {
            SetObjectAlpha(0);
            return;
        }

        SetObjectAlpha(playerController.isDown ? 1 : 0);

        // isOneAction is a one-shot request from PlayerController; clearing it before Decrease
        // makes each request cost the meter once.
        if (playerController.isOneAction)
        {
            playerController.isOneAction = false;
            Decrease();
        }

        // プレイヤーがダウン中の場合
        if (playerController.isDown && !playerDown.isPlayerFinish && !playerDown.isPlayerFinishOver)
        {
            if(HPInitialization)
            {
                ResetHP();
                HPInitialization = false;
            }
            HandleDownState();
            // Recovery needs a full meter: on normal mode 20 releases of 5 reach 100; on easy 13
            // releases of 8 do, since 104 is clamped to 100.
            if (currentHP >= maxHP)
            {
                RecoverFromDownState();
            }
        }
        else
        {
            SetObjectAlpha(0); // ダウン中でない場合はアルファ値を0に
        }
    }

    //ダウン中の処理
    private void HandleDownState()
    {
        if (playerController.onGround)
        {
            // A static body while grounded pins the player for the whole knockdown;
            // RecoverFromDownState makes it dynamic again.
            rbody.bodyType = RigidbodyType2D.Static;
        }

        // 矢印キーが押されたら現在のHPを増やす
         if (keyUpCount > 0)
         {
             // Only key releases count, each once, so holding a key adds nothing. Steps without a
             // release drain the meter instead.
             for (; keyUpCount > 0; keyUpCount--) IncreaseHP();
             lastInputTime = Time.time; // 最後に方向キーが押された時間を記録
         }
         else
         {
            DecreaseHPOverTime();
         }
    }

    private void RecoverFromDownState()
    {
        if(playerController.isKmAtk)
        {
            playerController.isKmAtk = false;
            if (playerController.isNowNN)
            {
                playerController.nowAnime = "PlayerNN!stand";
                playerDown.isDoubleEnemy = false;
            }
        }
            // The resets below run on every recovery, whether or not isKmAtk was set.
            playerDown.isPlayerFinish = false;
            playerDown.isSSmbool = true;
            playerDown.isKmComing = true;
            playerDown.isNowX = false;
            playerController.isKmAtk = false;
            rbody.bodyType = RigidbodyType2D.Dynamic;
            playerController.isDown = false;
            ResetHits();
            ResetHP();
            playerController.isDownUp = true; // 立ち上がり状態に移行
            playerDown.isJustOne = true;
            playerDown.isCoroutineOff = true;
            playerDown.ResetAnimationTrigger();
            playerDown.isDownNow = false;
            playerDown.isNowNNBool();
            playerDown.GetComponent<Animator>().SetBool("cousoku", false);         //加速アニメーションを止める
            // Re-arming this makes the next knockdown start from an empty meter.
            HPInitialization = true;

    }
        //透明化指定処理を分けて記述
        //目で見えないように透明化する
    private void SetObjectAlpha(float alpha)
    {
        canvasGroup.alpha = Mathf.Clamp01(alpha);
        if (hpBarFrame != null)
        {
            // Gives the frame a CanvasGroup on first use if it lacks one, so the bar and frame
            // always share one alpha.
            CanvasGroup frameCanvasGroup = hpBarFrame.GetComponent<CanvasGroup>();
            if (frameCanvasGroup == null)
            {
                frameCanvasGroup = hpBarFrame.AddComponent<CanvasGroup>();
            }
            frameCanvasGroup.alpha = Mathf.Clamp01(alpha);         //0~1で透明度が設定させる
        }
    }

    //現在のHPを最初に戻す処理
    public void ResetHP()
    {
        currentHP = 0;
        UpdateHPBar();
    }

    // 矢印キーを押したときに現在の状態を上げる
    private void IncreaseHP()
    {
        // Easy mode adds 8 per release, otherwise 5; the clamp keeps the value within 0 to maxHP.
        if(EasyBool)
        {
            currentHP += 8;
        }
        else{
            currentHP += 5;
        }
        currentHP = Mathf.Clamp(currentHP, 0, maxHP);         //左側のやつを最小値に、右を最大値に、真ん中が決め地になる
        UpdateHPBar();
    }

    // 方向キー未入力が200ms続いた場合に現在のHPをゆっくり減らす
    private void DecreaseHPOverTime()
    {
        // Also clears the player's damage flag on every down step without a release.
        playerController.isDamege = false;
        // 一定時間が経過しているかを確認
        if (Time.time - lastInputTime > 0.2f)  // 0.2秒
        {
            // After 0.2 s with no release the meter loses 1 per physics step; from 40 it takes 40
            // steps to empty, and it never goes below 0.
            currentHP -= 1;
            currentHP = Mathf.Max(0, currentHP);
            UpdateHPBar();
        }
    }

    // PlayerController に定義されているカウントをリセットするメソッドを呼び出す
    public static void ResetHits()
    {
        PlayerController.ResetHitsTaken();
    }

    // HPバーの更新
    private void UpdateHPBar()
    {
        // Casting before dividing keeps the fraction: 45 of 100 gives 0.45, where integer division
        // would give 0.
        float fillAmount = (float)currentHP / maxHP;
        _image.fillAmount = fillAmount;
    }

    //プレイヤーに当たったとき現在のHPを減らしていく
    void Decrease()
    {
        // Uses the enemy PlayerDown has stored; nothing is subtracted when there is none or it has
        // no Enemy component.
        Collider2D storedEnemy = playerDown.GetStoredNearestEnemy();
        if (storedEnemy != null)
        {
            enemy = storedEnemy.GetComponent<Enemy>();
            if (enemy != null)
            {
                // A meter at 30 hit by an enemy with gatyaHPDec 40 drops to 0, not -10.
                currentHP -= enemy.gatyaHPDec;
                currentHP = Mathf.Max(0, currentHP);
                UpdateHPBar();
            }
            else
            {
                Debug.Log("enemyが取得できていません");
            }
        }
    }

    void DecreaseDivision()
    {
        Collider2D storedEnemy = playerDown.GetStoredNearestEnemy();
        if (storedEnemy != null)
        {
            enemy = storedEnemy.GetComponent<Enemy>();
            if (enemy != null)
            {
                // Integer halving rounds down: a gatyaHPDec of 15 subtracts 7.
                currentHP -= enemy.gatyaHPDec / 2;
                currentHP = Mathf.Max(0, currentHP);
                UpdateHPBar();
            }
            else
            {
                Debug.Log("enemyが取得できていません");
            }
        }
    }
}
