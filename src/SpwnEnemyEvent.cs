/*
 * Runs a one-time trigger event. When the Player enters, it stops the player, starts endless enemy
 * creation through CreateManager, plays the barking sound and locks the follow camera. It then
 * pans the camera to x = 320, holds for 3 seconds, and pans back to two units right of the player.
 * Finally it lets the player move and unlocks the camera. Both pans keep the camera's current y
 * and z, so only x changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpwnEnemyEvent : MonoBehaviour
{
	// 追尾対象のカメラ
	public Camera mainCamera;
	public Transform enemyPosition;
	public Transform playerPosition;

	//スライドの滑らかさを調整する
	public float slideDuration = 1f;

	//Component
	private FollowCamera followCamera;
	public PlayerController playerController;
	public CreateManager createManager;
	/// <summary>
	/// Set on the first entry and never cleared, so later entries by the Player start nothing.
	/// </summary>
	private bool isEventStart; // 二回以上呼ばれないように

	//スポンSE
	AudioSource Dog_barking;


    // プレイヤーを追いかけるフラグ
    public bool isChasePlayer = false;
	public ImController imController;


	void Start()
	{
		//オブジェクトからコンポーネントを持ってくる
		this.followCamera = this.mainCamera.GetComponent<FollowCamera>();

		this.playerController = FindAnyObjectByType<PlayerController>();
		this.createManager = FindAnyObjectByType<CreateManager>();
		this.imController  = FindAnyObjectByType<ImController>();

		//スポンSE
		GameObject obj = GameObject.Find("dog_barking");
        //オーディオソース取得
        this.Dog_barking = obj.GetComponent<AudioSource>();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// プレイヤーがトリガーに触れた場合のみカメラを移動
		if (other.CompareTag("Player") && !this.isEventStart)
		{
			this.isEventStart = true;
			this.playerController.EventPlayerStay();
			StartCoroutine(TriggerEvent());
		}
	}


	//②

	IEnumerator TriggerEvent()
	{

		//プレイヤーの動きを止める
		this.playerController.EventPlayerStay();

		//プレファブ生成(無限発生)
		this.createManager.InfiniteCreateEnemy();

		//吠えるSEを流す
		this.Dog_barking.Play();

		//カメラの追従を止める
		this.followCamera.LockCamera();

		//最初の場所
		Vector3 targetPosition = new Vector3(320f,-2,0) ;

		yield return StartCoroutine(SlideCamera(targetPosition));
		yield return new WaitForSeconds(3f);
		yield return StartCoroutine(SlideCamera2(playerPosition.position));

	    //カメラの固定を解除

		this.followCamera.UnlockCamera();
	}

	//① スライドメソッド
	IEnumerator SlideCamera(Vector3 targetPosition)
	{
		//最初のカメラの位置
		Vector3 startPosition = this.mainCamera.transform.position;
		float elapsedTime = 0f;

		//カメラの位置は２D　Zの値を保つ
		targetPosition.z = this.mainCamera.transform.position.z;
        targetPosition.y = this.mainCamera.transform.position.y;

		// The Lerp factor is elapsed/slideDuration. With the default 1 s it runs about 60 frames
		// at 60 fps, then the camera snaps to the exact target because the last factor stays below
		// 1. A slideDuration of 0 or less skips the loop and jumps straight there.
		while (elapsedTime < slideDuration)
		{
			this.mainCamera.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / slideDuration);
			elapsedTime += Time.deltaTime;
			yield return null; // 次のフレームまで待機
		}

		//カメラをターゲット位置に置く
		this.mainCamera.transform.position = targetPosition;
	}



	//③

	IEnumerator SlideCamera2(Vector3 targetPosition)
	{
        // isChasePlayer is raised as the return pan begins. ChangeisChasePlayer sets the same flag
        // from outside.
        this.isChasePlayer = true;

		//最初のカメラの位置
		Vector3 startPosition = this.mainCamera.transform.position;
		float elapsedTime = 0f;

		//カメラの位置は２D　Zの値を保つ
		targetPosition.z = this.mainCamera.transform.position.z;
        targetPosition.y = this.mainCamera.transform.position.y;
		targetPosition.x += 2f;

		while (elapsedTime < slideDuration)
		{
			this.mainCamera.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / slideDuration);
			elapsedTime += Time.deltaTime;
			yield return null; // 次のフレームまで待機
		}

		//カメラをターゲット位置に置く
		this.mainCamera.transform.position = targetPosition;
		// Player control returns at the end of the pan, before TriggerEvent unlocks the camera.
		this.playerController.EventPlayerMove();


	}
	public void ChangeisChasePlayer()
	{
		isChasePlayer = true;
	}


}
