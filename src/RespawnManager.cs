using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton holding the last checkpoint; the position is also stored in PlayerPrefs so
/// it survives a restart.
/// </summary>
public class RespawnManager : MonoBehaviour
{
    // シングルトンパターンでRespawnManagerのインスタンスを共有
    public static RespawnManager Instance { get; private set; }

    // 最後にタッチしたリスポーン地点の座標
    private Vector3 respawnPoint;

    private void Awake()
    {
        // The first instance survives scene loads and later copies destroy themselves, so Instance
        // always points to the one that read the saved point.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            // PlayerPrefsから保存された座標を取得
            float savedRespawnX = PlayerPrefs.GetFloat("RespawnPointX", 0f); // デフォルト値を0f
            float savedRespawnY = PlayerPrefs.GetFloat("RespawnPointY", -3.6f); // デフォルト値を-3.6f
            float savedRespawnZ = PlayerPrefs.GetFloat("RespawnPointZ", 0f); // デフォルト値を0f

            // 保存された座標をリスポーン地点に設定
            respawnPoint = new Vector3(savedRespawnX, savedRespawnY, savedRespawnZ);
        }
        else
        {
            Destroy(gameObject);        
        }
    }

    public void SetRespawnPoint(Vector3 newRespawnPoint)
    {
        // The saved and the in-memory point both take y -3.6 and z 0.
        newRespawnPoint.y = -3.6f;  // y座標を更新
        newRespawnPoint.z = 0f;  // z座標を更新
        respawnPoint = newRespawnPoint;

        // リスポーンポイントの座標をPlayerPrefsに保存
        PlayerPrefs.SetFloat("RespawnPointX", newRespawnPoint.x);
        PlayerPrefs.SetFloat("RespawnPointY", newRespawnPoint.y);
        PlayerPrefs.SetFloat("RespawnPointZ", newRespawnPoint.z);
        PlayerPrefs.SetString("SavedScene", SceneManager.GetActiveScene().name); // Continueで戻るシーン
        PlayerPrefs.SetInt("ContinueButtonEnabled", 1); // Continueボタンを有効にする
        PlayerPrefs.Save();
        Debug.Log("リスポーントリガーに触れましたので更新します！" + newRespawnPoint); // デバッグ用にリスポーン地点を表示
    }

    /// <summary>
    /// Reads PlayerPrefs rather than the field.
    /// </summary>
    public Vector3 GetRespawnPoint()
    {
        // リスポーンポイントをPlayerPrefsから取得
        float savedRespawnX = PlayerPrefs.GetFloat("RespawnPointX", 0f); // デフォルト値を0f
        float savedRespawnY = PlayerPrefs.GetFloat("RespawnPointY", -3.6f); // デフォルト値を-3.6f
        float savedRespawnZ = PlayerPrefs.GetFloat("RespawnPointZ", 0f); // デフォルト値を0f
        return new Vector3(savedRespawnX, savedRespawnY, savedRespawnZ); // 保存されている場合はその座標を、なければデフォルト値を返す
    }

    public void RespawnPlayer(GameObject player)
    {
        player.transform.position = respawnPoint;
        Debug.Log("プレイヤーをリスポーンしました！" + respawnPoint); // デバッグ用にリスポーン地点を表示
    }

    public void ClearRespawnPoint()
    {
        // Only X is deleted; with Y fixed at -3.6 and Z at 0 on save, the defaults give the same
        // point (0, -3.6, 0). The point in memory goes back to it too.
        PlayerPrefs.DeleteKey("RespawnPointX");
        PlayerPrefs.Save();
        respawnPoint = GetRespawnPoint();
    }

}
