/*
 * Handles buttons on the extra screen. ChangeBackground toggles the alpha of the sprite on the
 * object named omakehaikei2. ReturnButton starts a fade and loads the Title scene two seconds
 * later, and CancelButton forwards to AnimationEventManager.AnimationCancel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class OmakeManager : MonoBehaviour
{

    //Animatorコンポーネントを格納するための変数
    private Animator animator;
    public FadeSceneLoader fadeSceneLoader;

    //AnimationEventManagerのスクリプトを参照
    public AnimationEventManager animationEventManager;

    /// <summary>
    /// True while the background is shown; it starts true, so the first ChangeBackground call hides
    /// the image.
    /// </summary>
    bool isOn = true;

    void Start()
    {
        // Replaces any value set in the Inspector with the first AnimationEventManager found in
        // the scene.
        animationEventManager = FindAnyObjectByType<AnimationEventManager>();
    }

    //画像の表示・非表示を切り替えるメソッド
    public void ChangeBackground()
    {
            //trueの場合
            if(isOn) {
                HideImage();
            } else {
                VisibleImage();
            }

            //boolの値を反転
            isOn = !isOn;
    }

    void HideImage()
    {
        var renderer = GameObject.Find("omakehaikei2").GetComponent<SpriteRenderer>();

        if(renderer!=null)
        {
            //透明度を調整
            Color imageColor = renderer.color;

            // Only alpha changes; the sprite stays enabled and keeps its RGB colour.
            imageColor.a = 0f;

            renderer.color = imageColor;
        }
    }

    void VisibleImage()
    {
        var renderer = GameObject.Find("omakehaikei2").GetComponent<SpriteRenderer>();

        if(renderer!=null)
        {
            //透明度を調整
            Color imageColor = renderer.color;

            imageColor.a = 1f;

            renderer.color = imageColor;
        }
    }

    //ReturnButtonが押されたときのメソッド
    public void ReturnButton()
    {
        //メソッドが呼びされたことを確認するログ出力
        Debug.Log("returnbutton メソッドが呼び出されました。");
        
        //フェードアウトからタイトル画面の呼び出し
        StartCoroutine(FadeOutAndTitleScene());
    }

    //フェードアウトしてからタイトル画面を呼び出すメソッド
    IEnumerator FadeOutAndTitleScene()
    {
        // The two-second wait below runs whether or not fadeSceneLoader was assigned, so the scene
        // still changes without a fade.
        if(fadeSceneLoader != null)
        {
            fadeSceneLoader.callFadeOut();
            Debug.Log("フェードアウトを呼び出しました。");
        }else
        {
            Debug.Log("フェードアウトが呼び出せないよ！");
        }

        //フェードアウトが終わるまで待機
        yield return new WaitForSeconds(2f);

        //シーンの移動
        SceneManager.LoadScene("Title");
    }

    public void CancelButton()
    {
        //メソッドが呼びされたことを確認するログ出力
        Debug.Log("CancelButton メソッドが呼び出されました。");
        animationEventManager.AnimationCancel();
    }
}
