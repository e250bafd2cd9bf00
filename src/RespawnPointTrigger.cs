/*
 * When the Player-tagged collider enters, sends this trigger's position to the RespawnManager
 * singleton, then destroys itself so it fires once.
 */
using UnityEngine;

public class RespawnPointTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            RespawnManager.Instance.SetRespawnPoint(transform.position);
            Destroy(gameObject); // リスポーン地点更新後、トリガーを削除
        }
    }
}
