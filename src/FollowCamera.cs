/*
 * Keeps the camera's x at the player's x plus offsetX (2 ahead by default), leaving y and z fixed.
 * The update runs in LateUpdate, after the frame's movement, and LockCamera freezes the camera
 * until UnlockCamera is called.
 */
using UnityEngine;

// プレイヤーのxを少し先から追う
public class FollowCamera : MonoBehaviour
{
    public Transform player;
    public float offsetX = 2f;
    private bool isLocked;

    void Start()
    {
        player = GameObject.FindWithTag("Player").transform;
    }

    void LateUpdate()
    {
        if (isLocked) return;
        transform.position = new Vector3(player.position.x + offsetX, transform.position.y, transform.position.z);
    }

    public void LockCamera()
    {
        isLocked = true;
    }

    public void UnlockCamera()
    {
        isLocked = false;
    }
}
