/*
 * Waits 3.5 seconds, starts the fade-out, waits 0.5 seconds more and loads the Title scene, 4
 * seconds after Start in all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionTitle : MonoBehaviour
{

    public FadeSceneLoader fadeSceneLoader;

    void Start()
    {
        StartCoroutine(TransitionToTitle());  // タイトルへの遷移を開始する
    }

    System.Collections.IEnumerator TransitionToTitle()
    {
        // 3.5秒待機
        yield return new WaitForSeconds(3.5f);

        // The fade coroutine runs on the FadeSceneLoader, so it keeps going independently of this
        // component.
        fadeSceneLoader.StartCoroutine(fadeSceneLoader.FadeOut());

        // 0.5秒待機
        yield return new WaitForSeconds(0.5f);

        // タイトルシーンをロードする
        Debug.Log("タイトルシーンに移行します");
        SceneManager.LoadScene("Title");
    }

}
