/*
 * Handles the buttons of a reflection screen. Each button plays the shared click sound, hides
 * titleUI, writes PlayerPrefs flags and starts a coroutine that calls the fade, waits 2 seconds
 * and loads a scene. TitleButton goes to Title and saves nothing. The three Ending buttons store a
 * rank string under "Test", set isReflectionEnding to 1 and isReflection to 0, then load UntilEnd.
 * The enemy buttons store a code in Enemy and go through StartGameOver, which sets the game state
 * to "end", saves nearEnemy, sets isReflection to 1 and loads GameOverS2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class ReflectionManager : MonoBehaviour
{
    // 轉場渐变动画
    public FadeSceneLoader fadeSceneLoader;
    // タイトルに戻るボタンを管理する
    [SerializeField] GameObject titleUI;
     //クリックSE
    private ButtonTextAnimation buttonTextAnimation;
    public GameManager gameManager;

    AudioSource audioSource;
    public JsonDataManager jsonDataManager;
    /// <summary>
    /// Each *End method writes this just before calling StartGameOver, which copies it into the
    /// nearEnemy key.
    /// </summary>
    public string Enemy;
    void Start()
    {
        GameObject obj = GameObject.Find("Click");
		// AudioSourceコンポーネントを取得する
		this.audioSource = obj.GetComponent<AudioSource>();
        // Start needs an object named Click with an AudioSource. The volume is set on that shared
        // source, so it applies to every script that plays it.
        this.audioSource.volume = 0.4f;

        jsonDataManager = FindAnyObjectByType<JsonDataManager>();
    }

    public void TitleButton()
    {
        //クリックSE
        this.audioSource.Play();
        // タイトルを消す
        titleUI.SetActive(false);

        // シーンを渐変转
        StartCoroutine(FadeOutAndTitleScene());
    }
    private IEnumerator FadeOutAndTitleScene()
    {
        // FadeOut実行
        fadeSceneLoader.callFadeOut();

        // 2.0秒後にシーン切り替え
        yield return new WaitForSeconds(2.0f);

        // Titleシーンに切り替え
        SceneManager.LoadScene("Title");
    }

    /// <summary>
    /// Ending2Button and Ending3Button repeat these steps and differ only in the value saved under
    /// Test: High here, Medium and Low there.
    /// </summary>
    public void Ending1Button()
    {
        //クリックSE
        this.audioSource.Play();

        // Eding１状態を保存
        PlayerPrefs.SetString("Test", "High");
        PlayerPrefs.Save();

        // タイトルを消す
        titleUI.SetActive(false);

        // シーンを渐変转
        StartCoroutine(FadeOutAndEndingScene());
    }
    public void Ending2Button()
    {
        //クリックSE
        this.audioSource.Play();

        // Eding2状態を保存  
        PlayerPrefs.SetString("Test", "Medium");
        PlayerPrefs.Save();

        // タイトルを消す
        titleUI.SetActive(false);

        // シーンを渐変转
        StartCoroutine(FadeOutAndEndingScene());
    }
    public void Ending3Button()
    {
        //クリックSE
        this.audioSource.Play();

        // Eding３状態を保存
        PlayerPrefs.SetString("Test", "Low");
        PlayerPrefs.Save();

        // タイトルを消す
        titleUI.SetActive(false);

        // シーンを渐変转
        StartCoroutine(FadeOutAndEndingScene());
    }

    private IEnumerator FadeOutAndEndingScene()
    {
        // Endingシーンから始まるフラグを保存
        PlayerPrefs.SetInt("isReflectionEnding", 1);
        // isReflectionEnding is raised and isReflection is cleared here, which is the reverse of
        // StartGameOver, where isReflection is set to 1.
        PlayerPrefs.Save();
        // リフレクションを入ったフラグをリセット
        PlayerPrefs.SetInt("isReflection", 0);
        PlayerPrefs.Save();

        // FadeOut実行
        fadeSceneLoader.callFadeOut();

        // 2.0秒後にシーン切り替え
        yield return new WaitForSeconds(2.0f);

        // UntilEndシーンに切り替え
        SceneManager.LoadScene("UntilEnd");
    }

    public void HmEnd()
    {
        Enemy = "Hm";
        StartGameOver();
    }
    public void MmEnd()
    {
        Enemy = "Mm";
        StartGameOver();
    }
    public void SmEnd()
    {
        Enemy = "Sm";
        StartGameOver();
    }
    public void UmEnd()
    {
        Enemy = "Um";
        StartGameOver();
    }
    public void WmEnd()
    {
        Enemy = "Wm";
        StartGameOver();
    }
    public void BmEnd()
    {
        Enemy = "Bm";
        StartGameOver();
    }
    public void ImEnd()
    {
        Enemy = "Im";
        StartGameOver();
    }
    public void KmEnd()
    {
        Enemy = "Km";
        StartGameOver();
    }
    public void MWEnd()
    {
        Enemy = "MW";
        StartGameOver();
    }

    /// <summary>
    /// This is the shared tail of the nine *End methods. It reads Enemy, so the caller must set
    /// that field first.
    /// </summary>
    private void StartGameOver()
    {
        // クリックSE
        this.audioSource.Play();

        // 死んだボタンボタンを消す
        titleUI.SetActive(false);

        // 状態を保存
        PlayerController.gameState = "end";
        PlayerPrefs.Save();
        Debug.Log(PlayerController.gameState);

        // エネミー種類判定
        PlayerPrefs.SetString("nearEnemy", Enemy);
        PlayerPrefs.Save();

        // リフレクション中フラグを保存
        PlayerPrefs.SetInt("isReflection", 1);
        PlayerPrefs.Save();

        // シーンを渐変转
        StartCoroutine(FadeOutAndGOScene());
    }

    private IEnumerator FadeOutAndGOScene()
    {
        // 渐變
        fadeSceneLoader.callFadeOut();

        // 2.0秒後にシーン切り替え
        yield return new WaitForSeconds(2.0f);

        // GameOverシーンに切り替え
        SceneManager.LoadScene("GameOverS2");

        // 再起を待つ
        if (PlayerPrefs.GetInt("isReflection", 0) == 1)
        {
            // StartGameOver sets isReflection to 1 before it starts this coroutine, so on that
            // path this extra 1.5-second wait is always taken.
            yield return new WaitForSeconds(1.5f);
        }

    }
}
