using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitionManager : MonoBehaviour
{
    // 轉場
    public FadeSceneLoader fadeSceneLoader;

    // Start is called before the first frame update
    void Start()
    {
        // ゲーム開始から4秒後に次のシーン遷移を実行
        StartCoroutine(TransitionToSplash());
    }

    /// <summary>
    /// Waits 4 s, starts the fade, and loads Splash after 0.5 s, so the fade must fit in that half
    /// second.
    /// </summary>
    IEnumerator TransitionToSplash()
    {
        // 前の初期化
        yield return new WaitForSeconds(4.0f);

        Debug.Log("fadeout関数を起動します");

        fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOut()); // フェードアウト

        // フェードアウトの猶予
        yield return new WaitForSeconds(0.5f);

        // シーンの遷移
        SceneManager.LoadScene("Splash");
    }

}
