/*
 * Fades a full-screen Image's alpha over fadeDuration, then loads a scene. FadeOutAndLoadScene
 * picks the scene from PlayerController.gameState. StageClearLoadScene moves Stage1 to Stage2 to
 * Stage3 to UntilEnd and clears the respawn point first. FadeOut hands back the routine for
 * callers to yield on, while FadeIn and callFadeOut start it themselves on this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// 画面全体の画像のアルファでフェードし、シーンを切り替える
public class FadeSceneLoader : MonoBehaviour
{
    public Image fadeImage; // なければ時間だけ待つ
    public float fadeDuration = 0.5f;

    public IEnumerator FadeOut()
    {
        // Returns an unstarted iterator, so nothing fades until someone starts it or yields on it.
        return Fade(0f, 1f);
    }

    public void FadeIn()
    {
        StartCoroutine(Fade(1f, 0f));
    }

    public void callFadeOut()
    {
        StartCoroutine(FadeOut());
    }

    IEnumerator Fade(float from, float to)
    {
        float elapsedTime = 0f;
        // With 0.5 s at 60 frames per second, alpha passes through about 30 values; the loop stops
        // short of the target, so the final SetAlpha sets it exactly.
        while (elapsedTime < fadeDuration)
        {
            SetAlpha(Mathf.Lerp(from, to, elapsedTime / fadeDuration));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        SetAlpha(to);
    }

    void SetAlpha(float alpha)
    {
        if (fadeImage == null) return;
        Color color = fadeImage.color;
        color.a = alpha;
        fadeImage.color = color;
    }

    // リトライ、リスタート、エンド、タイトルへ
    public IEnumerator FadeOutAndLoadScene()
    {
        yield return StartCoroutine(FadeOut());

        // "end" goes to GameOverS2 and an empty state goes to Title; any other state, such as
        // "playing", "gameover" or "stay", reloads the current scene.
        if (PlayerController.gameState == "end")
        {
            Debug.Log("エンドシーンをロードします");
            SceneManager.LoadScene("GameOverS2");
        }
        else if (PlayerController.gameState == "")
        {
            Debug.Log("タイトルをロードします");
            SceneManager.LoadScene("Title");
        }
        else
        {
            Debug.Log("シーンをロードし直します");
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    // ステージクリアで次のステージへ
    public IEnumerator StageClearLoadScene()
    {
        yield return StartCoroutine(FadeOut());

        string sceneName = SceneManager.GetActiveScene().name;
        // Any other scene name, Stage3 included, leads to UntilEnd.
        string nextScene = sceneName == "Stage1" ? "Stage2" : sceneName == "Stage2" ? "Stage3" : "UntilEnd";
        Debug.Log("次のシーンをロードします: " + nextScene);
        RespawnManager.Instance.ClearRespawnPoint(); // 前のステージの復帰ポイントを持ち越さない
        SceneManager.LoadScene(nextScene);
    }
}
