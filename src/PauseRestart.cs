/*
 * Drives a pause-menu button. Hovering scales it by zoomScale and plays a select sound unless
 * SetZoomEnabled(false) was called, and leaving restores the scale. LoadCurrentScene plays a
 * click, resumes the game, waits 0.3 seconds, resets hits and ammo, then asks GameManager to
 * restart at the current checkpoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;

public class PauseRestart : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public GameManager gameManager;
    public PlayerController playerController;
    public PlayerAttack playerAttack;
    private Vector3 retryButtonOriginalScale;
    //サウンドが入るオーディオソース
    private AudioSource audioSource;
    private AudioSource audioSource2;
    //倍率
    public float zoomScale = 1.3f; 
    /// <summary>
    /// Scale at Start; hovering sets originalScale × zoomScale, so (1,1,1) becomes (1.3,1.3,1.3),
    /// and repeated enters never compound.
    /// </summary>
    private Vector3 originalScale;
    private bool isZoomEnabled = true;
        
    /// <summary>
    /// The references found here overwrite whatever was set in the Inspector.
    /// </summary>
    void Start()
    {
        //シーン内の GameManager を取得
        gameManager = FindAnyObjectByType<GameManager>();
        playerAttack = FindAnyObjectByType<PlayerAttack>();
        playerController = FindAnyObjectByType<PlayerController>();

        //元のスケール値を保存
        originalScale = transform.localScale;

        var obj = GameObject.Find("Click");

        //クリック音の大きさ調節
        audioSource = obj.GetComponent<AudioSource>();
        // The click volume is set once, here, on the AudioSource of the Click object.
        audioSource.volume = 0.4f;

        var obj2 = GameObject.Find("Select");

        if (obj2 != null)
        {
            audioSource2 = obj2.GetComponent<AudioSource>();
        }
    }

    //マウスが上にきたらサイズを大きくする処理
    public void OnPointerEnter(PointerEventData eventData)
    {
        // ズームが無効の場合処理を終了
        if(!isZoomEnabled) { return; }
        
        //値を変更して拡大
        transform.localScale = originalScale*zoomScale;

        // SEを再生
        audioSource2.Play();
    }

    //サイズを元に戻す
    public void OnPointerExit(PointerEventData eventData)
    {
        // Restores the scale even when zoom is disabled, so disabling it during a hover still
        // returns the button to its saved size.
        transform.localScale = originalScale;
    }

    //ズームの有効化・無効化を設定
    public void SetZoomEnabled(bool isEnabled)
    {
        isZoomEnabled = isEnabled;
    }

    //リスタート実行メソッド
    public void LoadCurrentScene()
    {
        Debug.Log("リスタートボタンが押されました!");

        audioSource.Play();

        //コルーチン開始。
        StartCoroutine(Call());
    }

    private IEnumerator Call()
    {
        //ゲーム再開のメソッド
        gameManager.ResumeforRestart();

        yield return new WaitForSeconds(.3f);

        //プレイヤーの攻撃受けた回数を0にする
        PlayerController.ResetHitsTaken();

        //プレイヤーの弓矢の数を初期値に戻す
        playerAttack.ResetAmmo();

        //ゲーム再開メソッド呼びだして現在のチェックポイントからリスポーンさせる。
        gameManager.CallGameRestart();
    }
}
