/*
 * An enemy with hit points that takes 10 damage from a touching player attack and 20 from an
 * arrow, flashes red, is pushed away from the hit, and is destroyed with an arrow item dropped
 * once its HP reaches 0. The isDamege flag gates hits so one overlap does not land several in a
 * row. A down sound plays once when currentHP reaches 0.
 */
using UnityEngine;
public class HmSleep : MonoBehaviour
{
    [SerializeField]
    public int enemyHP = 10;
    public int currentHP;
    SpriteRenderer sr;
    private bool isDamege = true; // 無敵状態かどうか
    private Color damageColor = Color.red; // 被弾時の点滅色
    AudioSource audioSource;
    public GameObject item_Arrow; // アイテムのPrefab
    public bool isEnemyBlink;

    // 点滅設定
    private float blinkSpeed = 13f;    // 1秒間に13回
    private int blinkCount = 3;      // 3回点滅
    private Color originalColor;         // 元の色を保持
    private Vector3 initialPosition;
    private bool isSoundOn = true;
    AudioSource DownSE;

    private void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        originalColor = sr.color;         // 初期の色を保存
        initialPosition = transform.position;
        currentHP = enemyHP;
        GameObject soundObject = GameObject.Find("Kick");
        audioSource = soundObject.GetComponent<AudioSource>();
        //Downの音を取得
        GameObject DownAudioObject = GameObject.Find("Hm_Down");
        DownSE = DownAudioObject.GetComponent<AudioSource>();

    }

    private void Update()
    {
        if (GameManager.isPause) return;

        if (currentHP <= 0 && isSoundOn)
        {
            isSoundOn = false;
            DownSE.Play();
        }
    }

    void TakeDamage(int damage)
    {
        isEnemyBlink = true;
        // The serialized enemyHP itself is reduced and copied to currentHP, so both hold the
        // remaining HP: 10 minus one 10-point hit is 0.
        enemyHP -= damage;              // 敵のHPを減らす
        currentHP = enemyHP;
        StartCoroutine(BlinkEffect());      // 点滅の処理
    }

    System.Collections.IEnumerator BlinkEffect()
    {
        isDamege = false;
        // Three red-then-normal cycles of 1/13 s per half last about 0.46 s, after which the death
        // check runs.
        for (int i = 0; i < blinkCount; i++)
        {
            // 赤く表示
            sr.color = damageColor;
            yield return new WaitForSeconds(1f / (blinkSpeed));

            // 元の色に戻す
            sr.color = originalColor;
            yield return new WaitForSeconds(1f / (blinkSpeed));
        }
        isEnemyBlink = false;

        // HPが0以下でオブジェクトを削除
        if (enemyHP <= 0)
        {
            // Destroy takes effect at the end of the frame, so DropItem still spawns the item at
            // this position.
            Destroy(gameObject);
            DropItem();
        }
    }

    // アイテムをドロップする処理
    void DropItem()
    {
        Instantiate(item_Arrow,transform.position,Quaternion.identity);
    }
    

    // 無敵解除
    private void ResetInvincibility()
    {
        isDamege = true;
    }

    //当たり判定を取得するやからも同じ
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "PlayerAttack" && isDamege == true)
        {
            isDamege = false;
            audioSource.Play();
            // 点滅処理を開始
            
            TakeDamage(10);

            // Knockback points from the attacker toward this enemy, with an impulse of 1.2 along
            // that unit vector.
            var dir = (transform.position - collision.transform.position).normalized;

            GetComponent<Rigidbody2D>().AddForce(dir * 1.2f, ForceMode2D.Impulse);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Arrow" && isDamege == true)
        {
            // The lowered volume stays on the shared Kick source for later plays too.
            audioSource.volume = 0.3f;
            audioSource.Play();
            isDamege = false;
            // 点滅処理を開始 ★
            TakeDamage(20);

            var dir = (transform.position - collision.transform.position).normalized;

            GetComponent<Rigidbody2D>().AddForce(dir * 1.2f, ForceMode2D.Impulse);
        }
    }
}
