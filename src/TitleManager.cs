/*
 * Runs the title screen. Start finds the click sound and the Continue, stage and extra buttons by
 * their scene object names, and it wipes PlayerPrefs on the very first launch. It then shows or
 * hides buttons according to saved flags. Each scene-changing button plays the click, hides the
 * title UI and starts a coroutine that fades out, waits a fixed 2 seconds and loads a scene.
 * Continue and the three stage buttons share FadeOutAndContinueScene, which reads the respawn
 * point before the load and registers a one-shot sceneLoaded handler that moves the player to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class TitleManager : MonoBehaviour
{
    /// <summary>
    /// Only the New Game and Continue coroutines check this for null before fading.
    /// </summary>
    public FadeSceneLoader fadeSceneLoader;

    [SerializeField]
    private GameObject titleUI;
    [SerializeField]
    private GameObject optionUI;
    [SerializeField]
    private GameObject omakeUI;

    // 無敵モードのToggle
    [SerializeField]
    private Toggle invincibleModeToggle;

    // Continueボタンのアニメーションを管理するスクリプト
    public Button continueButton;
    /// <summary>
    /// Start overwrites any Inspector value with the Button on the object named Button (1). Start
    /// treats it as the Continue button when it sets interactable.
    /// </summary>
    public Button btn;
    /// <summary>
    /// Taken from the first TMP_Text under the Continue button; its color is grey while Continue is
    /// locked and white once unlocked.
    /// </summary>
    private TMP_Text continueButtonText;
    private ButtonTextAnimation buttonTextAnimation;

    public GameManager gameManager;

    private AudioSource audioSource;
    /// <summary>
    /// Filled just before the scene load and read by OnSceneLoaded after it, because the next scene
    /// clears the stored point while it loads.
    /// </summary>
    private Vector3 continuePoint; // Continueで置く位置

    public JsonDataManager jsonDataManager;

    public Button stage1Button;
    /// <summary>
    /// btn1 to btn4 are the objects named Button (5) to Button (8); Start hides all four unless
    /// GameCleared is 1.
    /// </summary>
    public Button btn1;
    public Button stage2Button;
    public Button btn2;
    public Button stage3Button;
    public Button btn3;
    public Button reflectionButton;
    public Button btn4;

    private void Start()
    {
        // FindAnyObjectByType returns one instance with no guaranteed choice, so the scene is
        // expected to hold one of each manager.
        gameManager = FindAnyObjectByType<GameManager>();
        jsonDataManager = FindAnyObjectByType<JsonDataManager>();

        // These lookups expect active objects with exactly these names. GameObject.Find returns
        // null otherwise, and the GetComponent call that follows then throws.
        GameObject AudioObject = GameObject.Find("Click");
        audioSource = AudioObject.GetComponent<AudioSource>();
        audioSource.volume = 0.4f;

        GameObject Button = GameObject.Find("Button (1)");
        btn = Button.GetComponent<Button>();

        GameObject Button1 = GameObject.Find("Button (5)");
        btn1 = Button1.GetComponent<Button>();

        GameObject Button2 = GameObject.Find("Button (6)");
        btn2 = Button2.GetComponent<Button>();

        GameObject Button3 = GameObject.Find("Button (7)");
        btn3 = Button3.GetComponent<Button>();

        GameObject Button4 = GameObject.Find("Button (8)");
        btn4 = Button4.GetComponent<Button>();

        // Animal Titleオブジェクトを特定
        GameObject animalTitleObject = Button.transform.GetChild(0).gameObject;
        // The zoom animation sits on child index 0 of the Continue button, so the child order in
        // the hierarchy matters.
        buttonTextAnimation = animalTitleObject.GetComponent<ButtonTextAnimation>();

        // Continueボタンのテキストを取得
        continueButtonText = Button.GetComponentInChildren<TMP_Text>();

        // 初回起動時にPlayerPrefsを初期化
        if (PlayerPrefs.GetInt("IsFirstRun", 1) == 1)
        {
            // PlayerPrefsの値を初期化
            PlayerPrefs.DeleteAll(); // すべてのPlayerPrefs値を削除
            // DeleteAll runs only while IsFirstRun is missing or 1. Writing 0 right after stops it
            // from running again, so later launches keep their progress.
            PlayerPrefs.SetInt("IsFirstRun", 0); // 初回起動フラグを0に設定
            PlayerPrefs.Save();
            Debug.Log("PlayerPrefs を初期化しました。");
        }

        // Continueボタンの状態をPlayerPrefsに基づいて設定
        if (PlayerPrefs.GetInt("ContinueButtonEnabled", 0) == 1)
        {
            // ContinueButtonEnabled is read here but not written in this class; 1 unlocks Continue
            // and any other value leaves it grey and disabled.
            btn.interactable = true;
            continueButtonText.color = Color.white;  // 白色に設定
            buttonTextAnimation.SetZoomEnabled(true); // 変身後に小刻みズームを有効化
        }
        else
        {
            btn.interactable = false;
            continueButtonText.color = Color.gray;  // 最初にゲームをクリアするまではグレーに設定
            buttonTextAnimation.SetZoomEnabled(false); // 小刻みズームを無効化
        }
        // The toggle and the four extra buttons are hidden first and shown again only when
        // GameCleared is 1.
        invincibleModeToggle.gameObject.SetActive(false);
        btn1.gameObject.SetActive(false);
        btn2.gameObject.SetActive(false);
        btn3.gameObject.SetActive(false);
        btn4.gameObject.SetActive(false);

        //クリア済みか判定
        if (PlayerPrefs.GetInt("GameCleared", 0) == 1)
        {
            invincibleModeToggle.gameObject.SetActive(true);
            btn1.gameObject.SetActive(true);
            btn2.gameObject.SetActive(true);
            btn3.gameObject.SetActive(true);
            jsonDataManager.CheckAndEnableAllFlags();
            btn4.gameObject.SetActive(true);


            // 無敵モードが続いているかを判定し、Toggleの状態を設定
            bool isInvincible = PlayerPrefs.GetInt("InvincibleMode", 0) == 1;
            // The saved mode is set before the listener is added at the end of Start, so restoring
            // it does not write InvincibleMode back.
            invincibleModeToggle.isOn = isInvincible;

            Debug.Log($"無敵モードの初期状態: {isInvincible}");
        }

        // シーン遷移時のPlayerPrefs.isReflectionとisReflectionEndingを0に戻す
        if (PlayerPrefs.GetInt("isReflection", 0) == 1 || PlayerPrefs.GetInt("isReflectionEnding", 0) == 1)
        {
            // シーン遷移時にリグラビエイションモードをリセットする処理
            PlayerPrefs.SetInt("isReflection", 0);
            // Both reflection flags go back to 0 whenever either one is 1, so the title screen
            // always starts with them cleared.
            PlayerPrefs.Save();
            PlayerPrefs.SetInt("isReflectionEnding", 0);
            PlayerPrefs.Save();

        }

        // Toggleのイベントハンドラを設定
        invincibleModeToggle.onValueChanged.AddListener(OnToggleValueChanged);


    }

    // Toggle値が変更されたときに呼ばれるメソッド
    private void OnToggleValueChanged(bool isOn)
    {
        // Stored as 1 or 0 and saved at once, so a toggle change survives a quit made without
        // pressing any other button.
        PlayerPrefs.SetInt("InvincibleMode", isOn ? 1 : 0);
        PlayerPrefs.Save();

        Debug.Log($"無敵モードが変更されました: {isOn}");
    }
    public void NewGameButton()
    {
        // The fade coroutine starts first. The resets below run in this same frame, so they finish
        // long before the 2-second wait ends and OpeningMovie loads.
        audioSource.Play();

        // フェード処理を開始
        StartCoroutine(FadeOutAndLoadScene());

        // ボタンのテキストを白色に戻す
        continueButtonText.color = Color.white;  // 白色に設定

        // Continueボタンの小刻みズームを有効化
        buttonTextAnimation.SetZoomEnabled(true); // 変身後に小刻みズームを有効化

        // A new game resets the JSON data and flags, sets PlayerCount and IsMugen to 0 and then
        // removes the stored respawn coordinates.
        jsonDataManager.InitializeData();
        jsonDataManager.InitializeFlags();
        PlayerPrefs.SetInt("PlayerCount", 0);
        PlayerPrefs.Save();
        PlayerPrefs.SetInt("IsMugen", 0);
        PlayerPrefs.Save();

        //リスポーンポイントの座標をリセットする
        PlayerPrefs.DeleteKey("RespawnPointX");
        // All three coordinates are removed, so no respawn position carries over from an earlier
        // run.
        PlayerPrefs.DeleteKey("RespawnPointY");
        PlayerPrefs.DeleteKey("RespawnPointZ");
        PlayerPrefs.Save(); // リセット後に保存

        titleUI.SetActive(false);
    }

    IEnumerator FadeOutAndLoadScene()
    {
        // フェードアウトを開始
        if (fadeSceneLoader != null)
        {
            // The wait below is a fixed 2 seconds, whatever length the fade has.
            fadeSceneLoader.callFadeOut();
        }

        // フェード完了を待つ
        yield return new WaitForSeconds(2f);

        // シーンをロード
        SceneManager.LoadScene("OpeningMovie");
    }

    public void ContinueButton()
    {
        audioSource.Play();

        // Continueボタンがクリックされた時の処理
        titleUI.SetActive(false);
        StartCoroutine(FadeOutAndContinueScene());

    }
    IEnumerator FadeOutAndContinueScene()
    {
        // Registered before the load so the handler fires for the next scene; OnSceneLoaded
        // unsubscribes itself after one call.
        SceneManager.sceneLoaded += OnSceneLoaded;
        // 前のステージのGameManagerがロード時に復帰ポイントを消すので、先に読んでおく
        continuePoint = RespawnManager.Instance.GetRespawnPoint();
        Debug.Log("SceneManager.sceneLoadedコールバックを登録しました。");

        if (fadeSceneLoader != null)
        {
            fadeSceneLoader.callFadeOut();
            Debug.Log("フェードアウトを呼び出しました。");
        }
        yield return new WaitForSeconds(2f);

        // Stage buttons write SavedScene before starting this coroutine; an empty value leaves the
        // title scene loaded.
        string savedScene = PlayerPrefs.GetString("SavedScene", string.Empty);
        if (!string.IsNullOrEmpty(savedScene))
        {
            Debug.Log("保存されたシーンをロードします: " + savedScene);
            SceneManager.LoadScene(savedScene);
        }

    }
    /// <summary>
    /// Runs once after the new scene loads. It finds the object tagged Player and keeps only the x
    /// of continuePoint.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
        {
            // プレイヤーオブジェクトの位置を設定
            Transform playerTransform = playerObject.transform;
            Vector3 respawnPoint = continuePoint;
            Debug.Log("リスポーンポイントを読み込んで移動させます" + respawnPoint);


            // Example: a continuePoint of (12.3, 5, 1) puts the player at (12.3, -3.6, 0).
            respawnPoint.y = -3.6f;
            respawnPoint.z = 0f;
            playerTransform.position = respawnPoint;
        }
        else
        {
            // The handler is removed on this path as well, because the unsubscribe line comes
            // after the if/else.
            Debug.LogError("プレイヤーオブジェクトが見つかりません。");
        }
        // イベントの登録を解除
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void OmakeButton()
    {
        audioSource.Play();

        // Omake and Reflection hide the title UI before fading, then load a fixed scene by name
        // after 2 seconds.
        titleUI.SetActive(false);
        StartCoroutine(FadeOutAndOmakeScene());
    }
    IEnumerator FadeOutAndOmakeScene()
    {
        // フェードアウトを開始
        fadeSceneLoader.callFadeOut();

        // フェード完了を待つ
        yield return new WaitForSeconds(2f);

        // シーンをロード
        SceneManager.LoadScene("Omake");

    }

    public void OptionButton()
    {
        audioSource.Play();
        // Option and Back only swap which panel is active; no scene changes and nothing is saved.
        optionUI.SetActive(true);    // オプションUIを表示
        titleUI.SetActive(false);  // タイトルUIを非表示
    }

    public void BackButton()
    {
        audioSource.Play();
        optionUI.SetActive(false);  // オプションUIを非表示
        titleUI.SetActive(true);  // タイトルUIを表示
    }

    public void ExitButton()
    {
        // Application.Quit has no effect in the Unity Editor.
        Application.Quit();
    }

    public void Stage1Button()
    {
        audioSource.Play();

        // タイトルUIを非表示
        titleUI.SetActive(false);

        // Each stage button stores a start scene, a start x and 20 ammo, then goes through the
        // same path as Continue.
        PlayerPrefs.SetString("SavedScene", "Stage1");
        PlayerPrefs.SetFloat("RespawnPointX", -4.8f);
        PlayerPrefs.SetInt("PlayerAmmo", 20);
        PlayerPrefs.Save();

        // フェード処理を開始
        StartCoroutine(FadeOutAndContinueScene());
    }

    public void Stage2Button()
    {
        audioSource.Play();

        // タイトルUIを非表示
        titleUI.SetActive(false);

        // Same steps as Stage1Button; only the scene name and x value differ.
        PlayerPrefs.SetString("SavedScene", "Stage2");
        PlayerPrefs.SetFloat("RespawnPointX", -1.85f);
        PlayerPrefs.SetInt("PlayerAmmo", 20);
        PlayerPrefs.Save();

        // フェード処理を開始
        StartCoroutine(FadeOutAndContinueScene());
    }
    public void Stage3Button()
    {
        audioSource.Play();
        // タイトルUIを非表示
        titleUI.SetActive(false);

        PlayerPrefs.SetString("SavedScene", "Stage3");
        // Same steps again, with Stage3 and its own start x.
        PlayerPrefs.SetFloat("RespawnPointX", -207.98f);
        PlayerPrefs.SetInt("PlayerAmmo", 20);
        PlayerPrefs.Save();

        // フェード処理を開始
        StartCoroutine(FadeOutAndContinueScene());
    }

    public void ReflectionButton()
    {
        audioSource.Play();

        titleUI.SetActive(false);
        StartCoroutine(FadeOutAndReflectionScene());
    }
    IEnumerator FadeOutAndReflectionScene()
    {
        // フェードアウトを開始
        fadeSceneLoader.callFadeOut();

        // フェード完了を待つ
        yield return new WaitForSeconds(2f);

        // シーンをロード
        SceneManager.LoadScene("Reflection");

    }
}
