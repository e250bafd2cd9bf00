/*
 * Plays the ending camera move chosen by JsonDataManager.Score. Start puts the camera at x -10, y
 * 0 with its own z. High slides to x 15 and then waits 6 seconds. Medium waits 1 second and slides
 * to x 7. Any other score does the Medium move, waits 3 seconds and slides back to x -10. Each
 * slide lasts 2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UntilCamera : MonoBehaviour
{
    public Camera mainCamera; // メインカメラ
    public Transform enemyPosition;    // ボスの位置
    public Transform playerPosition;
    private float slideDuration = 2.0f; // カメラのスライド時間（秒）

    void Start(){
        // All three coordinates are replaced, so the player's transform only has to exist; the
        // camera always starts at (-10, 0, camera z).
        Vector3 playerPos = playerPosition.position;
        playerPos.x = -10;
        playerPos.z = mainCamera.transform.position.z;
        playerPos.y = 0;
        mainCamera.transform.position = playerPos;
        // スコアに合わせてエンディングのイベントを始める
        JsonDataManager jsonDataManager = FindAnyObjectByType<JsonDataManager>();
        jsonDataManager.CheckTotalValue();
        // CheckTotalValue has to run first so that Score is up to date. Values other than High and
        // Medium fall through to LowEvent.
        if (jsonDataManager.Score == "High") StartCoroutine(TriggerEvent());
        else if (jsonDataManager.Score == "Medium") StartCoroutine(MediumEvent());
        else StartCoroutine(LowEvent());
    }

    public IEnumerator TriggerEvent()
    {
        // The yield makes the 6-second wait start only after the slide has finished.
        yield return StartCoroutine(SlideCamera(enemyPosition.position));
        yield return new WaitForSeconds(6);
    }

    IEnumerator SlideCamera(Vector3 targetPosition)
    {
        Vector3 startPosition = mainCamera.transform.position;
        float elapsedTime = 0;
        targetPosition.z = mainCamera.transform.position.z;
        targetPosition.y = 0;
        // Every coordinate of the argument is replaced, so this slide always ends at (15, 0,
        // camera z).
        targetPosition.x = 15;
        while (elapsedTime < slideDuration)
        {
            // t is elapsed/2. Example: from x -10 to x 15, the camera is at x 2.5 after 1 second.
            mainCamera.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / slideDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // The loop ends before t reaches 1, so this line snaps the camera exactly onto the target.
        mainCamera.transform.position = targetPosition; // 最終位置に設定
    }

    public IEnumerator MediumEvent()
    {
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(SlideCamera2(enemyPosition.position));
    }

    IEnumerator SlideCamera2(Vector3 targetPosition)
    {
        Vector3 startPosition = mainCamera.transform.position;
        float elapsedTime = 0;
        targetPosition.z = mainCamera.transform.position.z;
        targetPosition.y = 0;
        // Same slide as SlideCamera, but it ends at x 7.
        targetPosition.x = 7;
        while (elapsedTime < slideDuration)
        {
            mainCamera.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / slideDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        mainCamera.transform.position = targetPosition; // 最終位置に設定
    }

    public IEnumerator LowEvent()
    {
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(SlideCamera2(enemyPosition.position));
        yield return new WaitForSeconds(3);
        // Runs only after the 3-second pause that follows the first slide, so the camera returns
        // from x 7 to x -10.
        yield return StartCoroutine(SlideCameraPlayer(enemyPosition.position));
    }

    IEnumerator SlideCameraPlayer(Vector3 targetPosition)
    {
        Vector3 startPosition = mainCamera.transform.position;
        float elapsedTime = 0;
        targetPosition.z = mainCamera.transform.position.z;
        targetPosition.y = 0;
        // This slide ends back at the starting x of -10.
        targetPosition.x = -10;
        while (elapsedTime < slideDuration)
        {
            mainCamera.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / slideDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        mainCamera.transform.position = targetPosition; // 最終位置に設定
    }
}
