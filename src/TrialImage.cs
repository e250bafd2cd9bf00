/*
 * Hides this sprite, prints the JSON data and, 0.1 seconds later, shows the sprite if
 * JsonDataManager reports a zero count. A separate coroutine returns to the Title scene 4 seconds
 * after Start, whatever the check found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TrialImage : MonoBehaviour
{

    public FadeSceneLoader fadeSceneLoader;

    public JsonDataManager jsonDataManager;


    void Start()
    {
        jsonDataManager = FindAnyObjectByType<JsonDataManager>();
       // 最初は画像を非表示にする
        SpriteRenderer imageRenderer = GetComponent<SpriteRenderer>();
        // With no SpriteRenderer, both the hiding here and the later showing are skipped, and the
        // title transition still runs.
        if (imageRenderer != null)
        {
            Color tempColor = imageRenderer.color;
            // Only alpha changes, so the sprite keeps its tint and becomes fully visible when
            // alpha goes back to 1.
            tempColor.a = 0f;  // 透明に設定
            imageRenderer.color = tempColor;
        }
        StartCoroutine(TransitionToTitle());  // タイトルへの遷移を開始する
        jsonDataManager.DisplayAllData();
        StartCoroutine(CheckPlayerCount());
    }

    IEnumerator TransitionToTitle()
    {
        // 3.5秒待機
        yield return new WaitForSeconds(3.5f);

        fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOut());

        // 0.5秒待機
        yield return new WaitForSeconds(0.5f);

        // タイトルシーンをロードする
        Debug.Log("タイトルシーンに移行します");
        SceneManager.LoadScene("Title");
    }
    /// <summary>
    /// The 0.1-second wait comes before CheckValueCount and the isZeroCount read. The image can
    /// therefore appear at 0.1 seconds and stay until the scene loads at 4 seconds.
    /// </summary>
    IEnumerator CheckPlayerCount()
    {
        // 0.1秒待機
        yield return new WaitForSeconds(0.1f);
        jsonDataManager.CheckValueCount();

        // playerの残機が0なら画像を表示する
        if (jsonDataManager.isZeroCount)
        {
            // trial画像の処理を記述
            SpriteRenderer imageRenderer = GetComponent<SpriteRenderer>();
            if (imageRenderer != null)
            {
                Debug.Log("trial画像を表示します");
                Color tempColor = imageRenderer.color;
                tempColor.a = 1f;  // 不透明に設定
                imageRenderer.color = tempColor;
            }
        }else{
            Debug.Log("trial画像を非表示にします");
        }
    }
}
