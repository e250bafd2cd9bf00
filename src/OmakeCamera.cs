/*
 * Toggles a zoom on the attached camera with the Z key. Each press runs one of two coroutines in
 * turn. ZoomInCoroutine divides the field of view by zoomLevel and shifts the camera vertically by
 * zoomOffset from the position recorded in Start. ZoomOutCoroutine multiplies the view back and
 * returns to that position. Both interpolate over zoomDuration seconds, one step per frame;
 * hasZoomed picks the direction, and isZooming makes Update ignore presses until the running
 * coroutine finishes.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OmakeCamera : MonoBehaviour
{
     /// <summary>
     /// Divisor on the way in and multiplier on the way out: with a starting view of 60 and 1.4,
     /// the view goes to about 42.86 and back to 60.
     /// </summary>
     [SerializeField]
    private float zoomLevel = 1.4f;

    [SerializeField]
    private float zoomDuration = 0.3f;

    [SerializeField]
    private float zoomOffset = -0.5f;

    private Transform playerTransform;
    private bool hasZoomed = false;
    private bool isZooming = false;
    private Camera omakecamera;
    /// <summary>
    /// Captured once in Start, and both coroutines measure from it, so moving the camera by other
    /// means afterwards does not change where zooms end.
    /// </summary>
    private Vector3 originalCameraPosition;

     void Start()
    {
        var obj = GameObject.Find("Player");
        if(obj != null)
            playerTransform = obj.transform;
        
        //このスクリプトがアタッチされているオブジェクトからCameraコンポーネントを取得
        omakecamera = GetComponent<Camera>();

        //現在のカメラの位置を保存
        originalCameraPosition = transform.position;
    }

    void Update()
    {
        //Zキーの入力をチェック
        if (Input.GetKeyDown(KeyCode.Z) && !isZooming)
        {
            // hasZoomed flips as soon as the coroutine starts, not when it ends; the isZooming
            // check above keeps a second press from reversing a zoom midway.
            if (!hasZoomed)
            {
                Debug.Log("zキーが押されました！");

                //コルーチンを開始してズームを行う
                StartCoroutine(ZoomInCoroutine());

                //ズームインしたことを記録
                hasZoomed = true;
            }
            else
            {
                //元の位置に戻す処理。カメラをもとの位置にもどす。
                StartCoroutine(ZoomOutCoroutine());

                //カメラが元の位置に戻ったことを記録
                hasZoomed = false;
            }
        }
    }

    //ズームインするためのコルーチン
    System.Collections.IEnumerator ZoomInCoroutine()
    {
        isZooming = true;

        //開始時のカメラの視野角
        float defaultFov = omakecamera.fieldOfView;

        //ズーム後の目標視野角
        float targetFov = defaultFov / zoomLevel;

        //ズーム後の座標
        Vector3 targetPosition = originalCameraPosition + new Vector3(0, zoomOffset, 0);


        //開始時のカメラの位置
        Vector3 startPosition = transform.position;

        //経過時間を初期化
        float timeElapsed = 0f;

        //ズーム時間経過するまでループ
        while (timeElapsed < zoomDuration)
        {
            //線形補完を使って視野角を目標値まで滑らかに変化させる
            omakecamera.fieldOfView = Mathf.Lerp(defaultFov, targetFov, timeElapsed / zoomDuration);

            //カメラの位置をズームオフセット分だけ変更
            transform.position = Vector3.Lerp(startPosition, targetPosition, timeElapsed / zoomDuration);
            

            //経過時間を加算
            timeElapsed += Time.deltaTime;

            //1フレーム待機
            yield return null;
        }

        // The loop exits with the interpolation factor still below 1, so the exact target values
        // are set here; with zoomDuration 0 or less the loop is skipped and the zoom happens at
        // once.
        omakecamera.fieldOfView = targetFov;

        //ズーム終了時の位置を目標値に設定
        transform.position = targetPosition;

        isZooming = false;
    }

      //ズームアウトするためのコルーチン
    System.Collections.IEnumerator ZoomOutCoroutine()
    {
        isZooming = true;

        //開始時のカメラの視野角
        float startFov = omakecamera.fieldOfView;

        //元の視野角に戻す
        float defaultFov = startFov * zoomLevel;

        //開始時のカメラの位置
        Vector3 startPosition = transform.position;

        //ズーム後の座標
        Vector3 targetPosition = originalCameraPosition;

        //経過時間を初期化
        float timeElapsed = 0f;

        //ズーム時間経過するまでループ
        while (timeElapsed < zoomDuration)
        {
            //線形補完を使って視野角を目標値まで滑らかに変化させる
            omakecamera.fieldOfView = Mathf.Lerp(startFov, defaultFov, timeElapsed / zoomDuration);

            //カメラの位置をズームオフセット分だけ変更
            transform.position = Vector3.Lerp(startPosition, targetPosition, timeElapsed / zoomDuration);

            timeElapsed += Time.deltaTime;

            yield return null;


        }

        // defaultFov here is the starting view times zoomLevel, so 42.86 × 1.4 restores 60;
        // presses are blocked until the zoom-in has finished, so this starts from the view the
        // zoom-in left.
        omakecamera.fieldOfView = defaultFov;

        //ズーム終了時の位置を目標値に設定
        transform.position = targetPosition;

        isZooming = false;

    }

}
