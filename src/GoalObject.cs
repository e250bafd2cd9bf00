/*
 * Starts the stage-clear transition the first time the player enters this trigger, holding the
 * player in place before the loader's coroutine runs.
 */
using UnityEngine;

public class GoalObject: MonoBehaviour
{
    public FadeSceneLoader fadeSceneLoader;
    public PlayerController playerController;
    private bool isFirst = true; // 最初の接触かどうかを確認するフラグ

    void Start()
    {
        playerController = FindAnyObjectByType<PlayerController>();
        fadeSceneLoader = FindAnyObjectByType<FadeSceneLoader>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && isFirst)
        {
            // The flag is cleared before the loader check, so even without a loader every later
            // entry is ignored.
            isFirst = false;
            if (fadeSceneLoader != null)
            {
                playerController.EventPlayerStay();
                fadeSceneLoader.StartCoroutine(fadeSceneLoader.StageClearLoadScene());
            }
        }
    }
}
