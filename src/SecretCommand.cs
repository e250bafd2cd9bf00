/*
 * Hidden shortcut: pressing F while left Ctrl is held plays the shared click sound and saves
 * GameCleared = 1 to PlayerPrefs.
 */
using UnityEngine;

public class SecretCommand : MonoBehaviour
{
    //クリックSE
    AudioSource  audioSource;

    void Start()
    {
        GameObject obj = GameObject.Find("Click");
		// AudioSourceコンポーネントを取得する
		this.audioSource = obj.GetComponent<AudioSource>();
        this.audioSource.volume = 0.4f;
    }
    /// <summary>
    /// GetKey is true on every frame Ctrl is held, and GetKeyDown only on the frame F goes down, so
    /// holding both fires once.
    /// </summary>
    void Update()
    {
        // 左Ctrlキーが押されているかチェック
        if (Input.GetKey(KeyCode.LeftControl))
        {
            // Fキーが押されているかチェック
            if (Input.GetKeyDown(KeyCode.F))
            {
                ActivateSecretCommand();
            }
        }
    }

    void ActivateSecretCommand()
    {
        // 状態を保存
        Debug.Log("隠しコマンドが実行されました！ゲームクリア状態になりました。");
        this.audioSource.Play();
        SaveGameClearState(); // ゲームのクリア状態を保存するメソッドを呼ぶ
    }

    void SaveGameClearState()
    {
        // PlayerPrefsを使用してクリア状態を保存
        PlayerPrefs.SetInt("GameCleared", 1);
        PlayerPrefs.Save();

        Debug.Log("クリア状態が保存されました。");
    }
}
