/*
 * Holds an enemy's stats and plays its hit reaction. When other code sets isEnemyBlink, Update
 * starts one coroutine that subtracts one hit of HP, flashes the sprite red, and clears the flag.
 * If HP reaches zero, the sprite turns gray and newSpawn is set; the coroutine then waits until
 * other code clears newSpawn before restoring full HP and color. Update does nothing while
 * GameManager.isPause is set, so a flagged hit waits out the pause.
 */
using System.Collections;
using UnityEngine;

// 敵の共通データ。isEnemyBlinkで1回分のダメージを受けて点滅する
public class Enemy : MonoBehaviour
{
    public int attackPower;
    public int gatyaHPDec;
    public float speed;
    public string enemyType;
    public int enemyHP = 30;
    public int currentHP;
    public bool newSpawn;
    public bool isEnemyBlink;

    private int damagePerHit = 10;
    private float blinkSpeed = 13f; // 1秒間に13回
    private int blinkCount = 3;     // 3回点滅
    private SpriteRenderer sr;
    private Color originalColor;
    private bool isBlinking;

    void Start()
    {
        currentHP = enemyHP;
        sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            originalColor = sr.color;
        }
    }

    void Update()
    {
        if (GameManager.isPause) return;

        // isBlinking keeps to one coroutine at a time; setting isEnemyBlink again during a blink
        // is absorbed, because the running coroutine clears the flag when it ends.
        if (isEnemyBlink && !isBlinking)
        {
            StartCoroutine(BlinkEffect());
        }
    }

    IEnumerator BlinkEffect()
    {
        isBlinking = true;
        // With enemyHP 30 and 10 per hit, HP goes 30, 20, 10, 0, so the third hit downs the enemy.
        currentHP -= damagePerHit;
        for (int i = 0; i < blinkCount; i++)
        {
            SetColor(Color.red);
            // Each half of a flash lasts 1/13 s, so three flashes take about 6/13 ≈ 0.46 s.
            yield return new WaitForSeconds(1f / blinkSpeed);
            SetColor(originalColor);
            yield return new WaitForSeconds(1f / blinkSpeed);
        }
        isEnemyBlink = false;
        isBlinking = false;

        // HPが0ならダウン(灰色)
        if (currentHP <= 0)
        {
            currentHP = 0;
            SetColor(Color.gray);
            newSpawn = true;
            Debug.Log(enemyType + "がダウンしました");

            // 起き上がったら(newSpawnが戻ったら)HPと色を元に戻す
            yield return new WaitUntil(() => !newSpawn);
            currentHP = enemyHP;
            SetColor(originalColor);
            Debug.Log(enemyType + "が起き上がりました");
        }
    }

    void SetColor(Color color)
    {
        if (sr != null)
        {
            sr.color = color;
        }
    }
}
