using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cut-scene for SSm: pans to the enemy, plays its feeding animation, then returns to the player.
/// </summary>
public class SSmEvent : MonoBehaviour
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


	[SerializeField] private GameObject feedEnemy;


	void Start()
	{
		//オブジェクトからコンポーネントを持ってくる
		this.followCamera = this.mainCamera.GetComponent<FollowCamera>();

		this.playerController = FindAnyObjectByType<PlayerController>();
	}


	//① Startを検知したら
	void OnTriggerEnter2D(Collider2D other)
	{
		// プレイヤーがトリガーに触れた場合のみカメラを移動
		if (other.CompareTag("Player"))
		{
			// There is no once-only guard, but the object destroys itself at the end of
			// SlideCamera2.
			StartCoroutine(TriggerEvent());
		}
	}


	//②

	IEnumerator TriggerEvent()
	{

		//プレイヤーの動きを止める
		this.playerController.EventPlayerStay();

		//カメラの追従を止める
		this.followCamera.LockCamera();
		// SlideCamera keeps the camera's y, so only x moves, to 1 unit left of the enemy.
		yield return StartCoroutine(SlideCamera(new Vector3(enemyPosition.position.x - 1, enemyPosition.position.y,enemyPosition.position.z))); // 目標位置に移動

			//カメラが定位置に到着したら
			SSmController enemy = enemyPosition.GetComponent<SSmController>();
			// Without an SSmController on enemyPosition, the camera returns at once with no
			// pauses.
			if (enemy != null)
			{
				yield return new WaitForSeconds(0.7f);

                //もごもごのストロー動作
                feedEnemy.SetActive(true);
				enemy.EventAnimation(); // 監視対象の敵クラスのメソッドを呼び出す

				yield return new WaitForSeconds(2f);
                
				feedEnemy.SetActive(false);
				// About 9.7 s pass from arrival to the return slide, which covers the 5.5 s
				// animation sequence.
				yield return new WaitForSeconds(7);

			}

		yield return StartCoroutine(SlideCamera2(playerPosition.position)); // 目標位置に移動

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
		
		while (elapsedTime < slideDuration)
		{
			this.mainCamera.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / slideDuration);
			elapsedTime += Time.deltaTime;
			yield return null; // 次のフレームまで待機
		}

		//カメラをターゲット位置に置く
		this.mainCamera.transform.position = targetPosition;


	}

	IEnumerator SlideCamera2(Vector3 targetPosition)
	{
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

		this.followCamera.UnlockCamera();
		//イベントオブジェクトを消滅
		Destroy(this.gameObject);
		// Destroy runs only at the end of the frame, so this call still happens; the camera is
		// unlocked above, as UnlockCamera in TriggerEvent is skipped once the object is gone.
		this.playerController.EventPlayerMove();
		
	}


}
