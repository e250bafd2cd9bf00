/*
 * Coordinates a play session: pausing with Escape, the game-over menu, and the scene changes that
 * follow retry, end, title or restart. Start gathers the player, attack and spawner components and
 * the click and select sounds. It spawns mirrored enemies when a stored reflection flag is set,
 * and hooks OnSceneLoaded so a reloaded scene places the player at the respawn point. Update polls
 * static flags on PlayerController each frame: a game over hands input to the menu, and a game end
 * lets Enter return to the title. Pause state lives in a static field that other scripts read.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance, filled by the first lookup rather than in Awake.
    /// </summary>
    private static GameManager _instance;
    public FadeSceneLoader fadeSceneLoader;
    public PlayerController playerController;
    Transform playerTr;
    public CreateManager createManager;
    public PlayerAttack playerAttack;
    private bool isRestarted = false;
    /// <summary>
    /// Static so other scripts can skip their own updates while paused without holding a reference
    /// to this component.
    /// </summary>
    public static bool isPause;
    //ゲームオーバー
    [SerializeField]
    private GameObject gameOverUI;
    [SerializeField]
    private GameObject pauseUI;
    AudioSource audioSource;
    //ゲームオーバーのボタン
    public Button retryButton;   // Retryボタン
    public Button endButton;     // Endボタン
    /// <summary>
    /// 0 selects Retry and 1 selects End; any other value leaves both buttons unscaled and runs
    /// nothing.
    /// </summary>
    private int currentSelectedIndex = 0;  // 現在選択されているボタンのインデックス
    private Vector3 retryButtonOriginalScale;
    private Vector3 endButtonOriginalScale;
    AudioSource audioSource2;
    /// <summary>
    /// Set by LateChangeBool once the game-end flag has held for 2.5 s; until then Enter on the end
    /// screen is ignored.
    /// </summary>
    bool isLateEnd;
    public float zoomScale = 1.3f;  // 選択されたボタンのズーム倍率


    private void Start()
    {
        //呼び出す↓↓
        playerAttack = FindAnyObjectByType<PlayerAttack>();
        playerController = FindAnyObjectByType<PlayerController>();
        createManager = FindAnyObjectByType<CreateManager>();

        //SEClickの音を取得
        GameObject soundObject = GameObject.Find("Click");
        // The Click object's AudioSource found here is the one every scene-change handler below
        // plays.
        audioSource = soundObject.GetComponent<AudioSource>();
        audioSource.volume = 0.4f;

        // プレイヤーの参照を取得
        playerTr = GameObject.FindGameObjectWithTag("Player").transform;

        // GameState が "playing" ならば、ボタンの初期スケールと選択音を取得
        if (PlayerPrefs.GetString("gameState", "") == "playing")
        {
            // 最初にボタンのスケールを設定
            retryButtonOriginalScale = retryButton.transform.localScale;
            // Original scales are captured only when the stored state is playing;
            // UpdateButtonSelection multiplies these stored values.
            endButtonOriginalScale = endButton.transform.localScale;
            UpdateButtonSelection();
            //SESelect音の取得
            GameObject soundSelect = GameObject.Find("Select");
            if (soundSelect != null)
            {
                audioSource2 = soundSelect.GetComponent<AudioSource>();
            }
        }


        //リフレクションシーンから呼び出されたときの処理
        if (PlayerPrefs.GetInt("isReflection", 0) == 1)
        {
            createManager.GenerateSymmetricalEnemies();
        }

        // Removing first keeps a single subscription if the handler was already added, for example
        // by GameRestartCoroutine.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    // シングルトンパターンでGameManagerのインスタンスを取得するプロパティ
    public static GameManager Instance
    {
        get
        {
            // インスタンスが存在しない場合、シーン内からGameManagerを検索して取得
            if (_instance == null)
            {
                // Gives null when no GameManager is in the scene; once found, the cached value is
                // returned without searching until that object is destroyed.
                _instance = FindFirstObjectByType<GameManager>();
            }
            return _instance;
        }
    }

    //一時停止
    public void Pause()
    {
        // A time scale of 0 freezes physics and scaled waits, but Update still runs, so Escape can
        // still resume.
        Time.timeScale = 0;
        isPause = true;
        pauseUI.SetActive(true);
    }

    //解除
    public void Resume()
    {
        Time.timeScale = 1;
        isPause = false;
        pauseUI.SetActive(false);
    }

    //リスタートのときの一時解除咳想定しないバグ防止
    public void ResumeforRestart()
    {
        // Unlike Resume this leaves pauseUI as it is, unfreezing time without touching the menu.
        Time.timeScale = 1;
        isPause = false;
    }

    private void Update()
    {
        // Game over takes priority: the menu handles input and the rest of Update, including
        // Escape pausing, is skipped that frame.
        if(PlayerController.isGameOver)
        {
            HandleGameOverUI();
            return;
        }
        else if(PlayerController.isGameEnd)
        {
            // A new 2.5 s wait starts every frame while the game-end flag holds; the first one to
            // finish sets isLateEnd.
            StartCoroutine(LateChangeBool());
        }
        if(PlayerController.isGameEnd && isLateEnd && Input.GetKeyDown(KeyCode.Return))
        {
            LoadTitleScene();
        }
        if (audioSource != null)
        {
            // Only a volume equal to the float 0.8 is lowered; values such as 0.79 or 0.81 are
            // left alone.
            if (audioSource.volume == 0.8f)
            {
                audioSource.volume = 0.7f;  // 0.8 から 0.7 に設定する
                Debug.Log("Volumeが0.8になったため、0.7に設定しました。");
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape)) // ESCキーが押されたとき
        {
            if (!isPause)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }
    }

    // ゲームオーバーボタン
    private void HandleGameOverUI()
    {
        // ゲームオーバー表示
        if (retryButton != null)
        {
            // Hover is tested in screen space against each button's rect with the main camera, so
            // resting the mouse on a button reselects it every frame.
            Vector2 mousePosition = Input.mousePosition;
            bool isRetryHovered = RectTransformUtility.RectangleContainsScreenPoint(retryButton.GetComponent<RectTransform>(), mousePosition, Camera.main);
            bool isEndHovered = RectTransformUtility.RectangleContainsScreenPoint(endButton.GetComponent<RectTransform>(), mousePosition, Camera.main);

            if (isRetryHovered)
            {
                currentSelectedIndex = 0;
                UpdateButtonSelection();
            }
            else if (isEndHovered)
            {
                currentSelectedIndex = 1;
                UpdateButtonSelection();
            }

            // 選択状態の切り替え（上下矢印キー）
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                Debug.Log("上キーが押されました");
                // With two buttons both arrows just toggle: from Retry (0) either key moves to End
                // (1), and pressing again moves back.
                currentSelectedIndex = currentSelectedIndex == 0 ? 1 : 0; // 選択切り替え
                UpdateButtonSelection();
                audioSource2.Play();            //AudioSource再生
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                Debug.Log("下キーが押されました");
                currentSelectedIndex = currentSelectedIndex == 0 ? 1 : 0; // 選択切り替え
                UpdateButtonSelection();
                audioSource2.Play();            //AudioSource再生
            }

            // Enterキーまたはスペースキーで選択されたボタンを処理
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
            {
                // Confirm runs whichever button is selected, whether chosen by arrows or by the
                // last hover.
                ExecuteSelectedButton();
            }

            // マウスクリックによる選択
            if (Input.GetMouseButtonDown(0))
            {
                // A click only counts while the pointer is over a button; clicks elsewhere do
                // nothing.
                if (isRetryHovered)
                {
                    currentSelectedIndex = 0;
                    ExecuteSelectedButton();
                }
                else if (isEndHovered)
                {
                    currentSelectedIndex = 1;
                    ExecuteSelectedButton();
                }
            }
        }
    }

    // 選択されたボタンを実行
    private void ExecuteSelectedButton()
    {
        if (currentSelectedIndex == 0)
        {
            // The button's listeners perform the action; clearing isGameOver afterwards stops
            // Update from running this menu on the next frame.
            retryButton.onClick.Invoke();
            PlayerController.isGameOver = false;
            
        }
        else if (currentSelectedIndex == 1)
        {
            endButton.onClick.Invoke();
            PlayerController.isGameOver = false;
        }
    }

    private IEnumerator LateChangeBool()
    {
        // WaitForSeconds uses scaled time, so pausing holds this delay.
        yield return new WaitForSeconds(2.5f);
        isLateEnd = true;
    }

    // ボタンの選択状態に応じてサイズを変更
    private void UpdateButtonSelection()
    {
        // Scales derive from the captured originals, not the current scale, so repeated calls do
        // not compound: with an original of (1,1,1) and zoomScale 1.3 the selected button becomes
        // (1.3,1.3,1.3) and the other returns to (1,1,1).
        if (currentSelectedIndex == 0)
        {
            // RetryボタンとEndボタンのスケールを変更
            retryButton.transform.localScale = retryButtonOriginalScale * zoomScale;  // 選択された方を拡大
            endButton.transform.localScale = endButtonOriginalScale;  // 選択されていない方を元に戻す
        }
        else if (currentSelectedIndex == 1)
        {
            retryButton.transform.localScale = retryButtonOriginalScale;  // 選択されていない方を元に戻す
            endButton.transform.localScale = endButtonOriginalScale * zoomScale;  // 選択された方を拡大
        }
    }

    /// <summary>
    /// 少し遅らせてゲームオーバーUIを表示する
    /// </summary>
    public void GameOver()
    {
        // Invoke runs on scaled time, so a time scale of 0 postpones showing the menu.
        Invoke("ShowGameOverUI", 0.3f);
    }

    private void ShowGameOverUI()
    {
        Debug.Log("ゲームオーバーUIを表示させます");
        gameOverUI.SetActive(true);             // GameOverの文字を表示する

        // The coroutine is started on the PlayerController, so it runs on the player's object
        // rather than this one.
        playerController.StartCoroutine(playerController.CheckGroundAndStop());
    }

    public void HideGameOverUI()
    {
        gameOverUI.SetActive(false);            // GameOverの文字を表示しない
    }

    //ゲームオーバーのリトライ押したとき
    public void LoadCurrentScene()
    {
        Debug.Log("リトライボタンが押されました!");
        audioSource.Play();

        // Order: hide the text, reset the player's hit count and ammo, then fade; the fade is
        // skipped entirely when no loader is assigned.
        HideGameOverUI();       // 文字を削除
        PlayerController.ResetHitsTaken();
        playerAttack.ResetAmmo();


        if (fadeSceneLoader != null)
        {
            fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOutAndLoadScene());
        }
    }

    /// <summary>
    /// Same as LoadCurrentScene except that the game-over text is left visible.
    /// </summary>
    public void LoadRestartScene()
    {
        Debug.Log("リスタートボタンが押されました!");
        audioSource.Play();
        PlayerController.ResetHitsTaken();
        playerAttack.ResetAmmo();

        if (fadeSceneLoader != null)
        {
            fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOutAndLoadScene());
        }
    }



    //ゲームオーバーの文字を消すようにここに追加↓
    public void LoadGOScene()
    {
        Debug.Log("エンドボタンが押されました!");
        audioSource.Play();
        HideGameOverUI();      // GameOverの文字を削除
        playerAttack.ResetAmmo();
        // Puts the player into its end state before the fade-out load starts.
        playerController.GameEnd();
        if (fadeSceneLoader != null)
        {
            fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOutAndLoadScene());
        }
    }

    public void LoadTitleScene()
    {
        Debug.Log("画面全体がおされますた!");
        // Both PlayerPrefs values are written and saved before any scene change, so the next
        // session reads cleared values.
        playerController.GameStateEnpty();   //PlayerPrefsのgameStateを最初の設定に戻す

        PlayerPrefs.SetString("bellyMonster", "");
        PlayerPrefs.Save();

        // Coming from the reflection scene, the flag is cleared first so the next load of this
        // scene does not spawn mirrored enemies again, and control goes back to Reflection instead
        // of the normal fade-out load.
        if (PlayerPrefs.GetInt("isReflection", 0) == 1)
        {
            PlayerPrefs.SetInt("isReflection", 0);
            PlayerPrefs.Save();

            fadeSceneLoader.FadeIn();

            //AudioSourceの再生
            audioSource.Play();
            StartCoroutine(CallReflectionScene());
        }
        else if (fadeSceneLoader != null)
        {
            fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOutAndLoadScene());
        }
    }

    private IEnumerator CallReflectionScene()
    {
        RespawnManager.Instance.ClearRespawnPoint();
        // The fade runs on the loader while this coroutine waits 1 s of scaled time, then the
        // named scene loads directly.
        fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOut());
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("Reflection");        
    }

    //ここから下Next↓

    public void LoadNextScene()
    {
        // Loads by name, so Stage1 must be in the build's scene list.
        SceneManager.LoadScene("Stage1");
    }

    public void CallGameRestart()
    {
        Debug.Log("CallGameRestartが呼ばれました");
        StartCoroutine(GameRestartCoroutine());
    }

    /// <summary>
    /// Reloads the active scene by name; LoadScene completes in the next frame, so the single yield
    /// lets that load happen before isRestarted is set, the handler is removed and a
    /// FadeSceneLoader is added to this object.
    /// </summary>
    private IEnumerator GameRestartCoroutine()
    {
        // シーンのロード後にOnSceneLoadedが呼ばれるようにする
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

        // シーンがロードされるまで待機
        yield return null;

        isRestarted = true;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        Debug.Log("シーンを取得してリスタート、ロードします！");

        gameObject.AddComponent<FadeSceneLoader>();
    }

    /// <summary>
    /// Read-only view of isRestarted, which only GameRestartCoroutine sets.
    /// </summary>
    public bool IsRestarted
    {
        get { return isRestarted; }
    }

    /// <summary>
    /// Only the x coordinate decides whether a respawn point exists: (0, 4, 0) counts as unset and
    /// the player stays where the scene placed it, while (12.5, 4, 0) moves the player there unless
    /// gameState is end.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
        {
            Transform playerTransform = playerObject.transform;
            Vector3 respawnPoint = RespawnManager.Instance.GetRespawnPoint();

            Debug.Log("現在のシーン: " + scene.name);
            Debug.Log("取得したリスポーンポイント: " + respawnPoint);

            if (Mathf.Approximately(respawnPoint.x, 0f))
            {
                Debug.Log("リスポーンポイントが初期化されています。デフォルト位置にプレイヤーを配置します。");
                respawnPoint = playerTransform.position; // デフォルトの位置
                Debug.Log("取得したリスポーンポイント: " + respawnPoint);
            }
            else
            {
                if (PlayerController.gameState != "end")         //ゲームエンドの位置にいる間は移動させられない
                {
                    Debug.Log("リスポーンポイントが初期化されていないため、プレイヤーを移動させます。");
                    playerTransform.position = respawnPoint;
                }
            }

            // Ammo is refilled and the stored point cleared on every load that finds a player, so
            // a point serves one load only.
            if (playerAttack != null)
            {
                playerAttack.ResetAmmo();
            }

            RespawnManager.Instance.ClearRespawnPoint(); // 復帰ポイントをリセット
        }
    }
}
