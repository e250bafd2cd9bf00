/*
 * Plays the down animation once when PlayerController.isDown turns on, and remembers from trigger
 * contacts the enemy closest to the player. PlayerController's game-over save reads that stored
 * collider, and the DamagePerTime animation event passes it to HPbar.FinishDecreaseHP. isNowNNBool
 * copies whether HP is below 35 into PlayerController.
 */
using UnityEngine;

// プレイヤーのダウンと、触れた一番近い敵を扱う
public class PlayerDown : MonoBehaviour
{
    public bool isXlater;
    public bool isPlayerFinish;
    public bool isPlayerFinishOver;
    public bool isSSmbool;
    public bool isKmComing;
    public bool isNowX;
    public bool isJustOne;
    public bool isCoroutineOff;
    public bool isDownNow;
    public bool isDoubleEnemy;
    public bool isSSmotion;

    private PlayerController playerController;
    private HPbar hpBar;
    private Animator animator;
    private Collider2D nearestEnemy; // 触れた一番近い敵

    void Start()
    {
        playerController = GetComponent<PlayerController>();
        hpBar = GetComponent<HPbar>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // ダウンしたらダウンアニメーションへ
        if (playerController.isDown && !isDownNow)
        {
            // isDownNow latches, so the Down trigger is set only on the first frame of a down.
            isDownNow = true;
            animator.SetTrigger("Down");
            Debug.Log("ダウンアニメーションを再生します");
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Enemy>() != null)
        {
            // 保存している敵より近ければ入れ替える
            if (nearestEnemy == null || Vector2.Distance(transform.position, collision.transform.position) < Vector2.Distance(transform.position, nearestEnemy.transform.position))
            {
                // Distances are compared only at contact time; a stored enemy at 1.2 is replaced
                // by a new contact at 0.8, but not by one at 1.5, and it stays stored after it
                // moves away.
                nearestEnemy = collision;
            }
        }
    }

    public Collider2D GetStoredNearestEnemy()
    {
        return nearestEnemy;
    }

    public void ResetAnimationTrigger()
    {
        animator.ResetTrigger("Down");
    }

    // HPが35未満なら弱った状態
    public void isNowNNBool()
    {
        // Example: currentHP 34 sets isNowNN true, and 35 sets it false.
        playerController.isNowNN = hpBar.currentHP < 35;
    }

    // アニメーションイベント
    void DamagePerTime()
    {
        // Unity calls animation events by method name, so this private method is still reached.
        hpBar.FinishDecreaseHP(GetStoredNearestEnemy());
    }
}
