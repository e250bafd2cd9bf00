/*
 * Tracks the player's run state in the static gameState, mirrored to PlayerPrefs, and counts enemy
 * hits until a down. It also respawns the player after a fall below fallLine. Trigger contacts
 * deal damage through HPbar only while the state is "playing"; contacts during a down only set
 * isOneAction. GameOver waits a frame, then saves the nearest enemy recorded by PlayerDown to
 * PlayerPrefs and JsonDataManager. onGround follows collisions with the Ground layer, and
 * CheckGroundAndStop relies on it to halt the player on landing.
 */
using System.Collections;
using UnityEngine;

// プレイヤーの状態(gameState)、被弾、ダウン、接地を管理する
public class PlayerController : MonoBehaviour
{
    public static bool isGameOver;
    public static bool isGameEnd;
    /// <summary>
    /// Static, so the value outlives scene loads: FadeSceneLoader reads it to choose the next
    /// scene, and Awake sees an "end" left by the previous scene.
    /// </summary>
    public static string gameState = "";

    // 敵に当たった回数(ダウンで0に戻す)
    private static int hitsTaken;
    /// <summary>
    /// With 3, the third enemy body contact since the last reset sets isDown; hitsTaken is static,
    /// so ResetHitsTaken can clear it without an instance.
    /// </summary>
    private int hitsToDown = 3;
    public float fallLine = -10f; // これより下に落ちたら転落

    public bool isDown;
    public bool isNowNN;
    public bool isOneAction;
    public bool onGround;
    public bool isKmAtk;
    public bool isDownUp;
    public bool isDamege = true; // trueなら被弾する
    public bool isNAnimationNow;
    public string nowAnime;

    private HPbar hpBar;
    private Rigidbody2D rb;
    private PlayerDown playerDown;
    private bool isDownUpWaiting;

    // どのStartより先にgameStateを決める
    void Awake()
    {
        hitsTaken = 0; // ステージごとに0から数える

        // エンドシーンでは"end"のまま、ゲームは終わり
        if (gameState == "end")
        {
            isGameEnd = true;
            // Writes "end" again so PlayerPrefs matches the static value.
            SetGameState(gameState);
        }
        else
        {
            SetGameState("playing");
        }
    }

    void Start()
    {
        hpBar = GetComponent<HPbar>();
        rb = GetComponent<Rigidbody2D>();
        playerDown = GetComponent<PlayerDown>();
    }

    void Update()
    {
        // Kmの泡に当たったらダウン
        if (isKmAtk && !isDown)
        {
            // isKmAtk is not cleared here, but isDown latches it; PlayerDown watches isDown to
            // start the down animation.
            isDown = true;
        }

        // 立ち上がったら再び被弾するようにし、少し後にisDownUpを戻す
        if (isDownUp && !isDownUpWaiting)
        {
            // isDownUpWaiting keeps one ClearDownUp running; isDownUp stays true for one second,
            // and isDamege is set again each frame during that second.
            isDamege = true;
            StartCoroutine(ClearDownUp());
        }

        // ステージの下に落ちたら最後の復帰ポイントに戻し、体力を戻す
        if (transform.position.y < fallLine)
        {
            // The respawn comes before the HP refill; both are left to RespawnManager and HPbar.
            RespawnManager.Instance.RespawnPlayer(gameObject);
            HPbar.OnPlayerFall();
        }
    }

    IEnumerator ClearDownUp()
    {
        isDownUpWaiting = true;
        yield return new WaitForSeconds(1f);
        isDownUp = false;
        isDownUpWaiting = false;
    }

    // gameStateとPlayerPrefsを合わせて変える
    private void SetGameState(string state)
    {
        gameState = state;
        // No PlayerPrefs.Save follows, so the value reaches disk only when Unity next saves prefs,
        // for example on quit or at a later Save call.
        PlayerPrefs.SetString("gameState", state);
    }

    public static void ResetHitsTaken()
    {
        hitsTaken = 0;
    }

    // イベント中はプレイヤーを止める
    public void EventPlayerStay()
    {
        SetGameState("stay");
        // Zeroing the velocity stops drift, and OnTriggerEnter2D ignores all contacts while the
        // state is "stay".
        rb.velocity = Vector2.zero;
    }

    public void EventPlayerMove()
    {
        SetGameState("playing");
    }

    public void GameOver()
    {
        isGameOver = true;
        SetGameState("gameover");
        Debug.Log("プレイヤーのゲームオーバー");
        StartCoroutine(SaveNearEnemy());
    }

    // 同じ接触でPlayerDownが敵を覚えてから、ダウンさせた敵を保存して数える
    IEnumerator SaveNearEnemy()
    {
        yield return null;
        Collider2D nearEnemy = playerDown.GetStoredNearestEnemy();
        if (nearEnemy != null)
        {
            // The enemyType becomes the "nearEnemy" key that
            // CreateManager.GenerateSymmetricalEnemies loads as a prefab name, and also a JSON
            // count raised by 1.
            string enemyType = nearEnemy.GetComponent<Enemy>().enemyType;
            PlayerPrefs.SetString("nearEnemy", enemyType);
            PlayerPrefs.Save();
            // With no JsonDataManager instance the count is skipped, but PlayerPrefs has already
            // been written.
            if (JsonDataManager.instance != null)
            {
                JsonDataManager.instance.AddValueToKey(enemyType, 1);
            }
            Debug.Log("nearEnemyを保存しました: " + enemyType);
        }
    }

    public void GameEnd()
    {
        isGameEnd = true;
        SetGameState("end");
    }

    // タイトルに戻るとき最初の状態に戻す
    public void GameStateEnpty()
    {
        // An empty state makes FadeOutAndLoadScene load Title.
        SetGameState("");
        isGameEnd = false;
    }

    // 着地を待ってから止める
    public IEnumerator CheckGroundAndStop()
    {
        // WaitUntil checks the flag once per frame; if onGround never turns true, the coroutine
        // keeps waiting.
        yield return new WaitUntil(() => onGround);
        rb.velocity = Vector2.zero;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Only "playing" passes, so "stay", "gameover" and "end" ignore every contact.
        if (gameState != "playing") return;

        Enemy enemy = collision.GetComponent<Enemy>();

        // ダウン中に敵が触れたらガチャHPを減らす
        if (isDown)
        {
            if (enemy != null)
            {
                isOneAction = true;
            }
            return;
        }

        // With isDamege false the player takes no damage; enemy bodies and enemy attack objects
        // both cost HP, but only bodies count toward a down.
        if (isDamege && (enemy != null || collision.GetComponent<EnemyAtkObj>() != null))
        {
            hpBar.decreaseHP(collision);

            // 敵に何回か当たったらダウン(ゲームオーバーにした接触は数えない)
            if (enemy != null && gameState == "playing")
            {
                // Example: contacts one and two only cost HP; contact three reaches hitsToDown and
                // sets isDown.
                hitsTaken++;
                if (hitsTaken >= hitsToDown)
                {
                    isDown = true;
                    Debug.Log("プレイヤーがダウンしました");
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            onGround = true;
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            onGround = false;
        }
    }
}
