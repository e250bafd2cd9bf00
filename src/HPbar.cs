/*
 * Tracks the player's hit points and shows them as the fill of `_image`. It also swaps the frame
 * sprite each frame from player state flags. Start fills HP and collects scene references that
 * Update, the damage methods and Die rely on. Hits come in through decreaseHP and FinishDecreaseHP
 * and are subtracted in TakeDamage; slipDamage also goes through TakeDamage. Healing comes from
 * slow regeneration in Update and from heal-item triggers. The "InvincibleMode" and "isEasyMode"
 * PlayerPrefs values change how damage lands.
 */
using UnityEngine;
using UnityEngine.UI;

public class HPbar : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    [SerializeField] 
    private int maxHP = 255;
    public int currentHP;
    public GameManager gameManager; // GameOver等の関数はこちらから用いる
    public PlayerController playerController;
    
    private int recoveryAmount = 35;
    private AudioSource audioSource;
    public EnemyAtkObj enemyAtkObj;
    
    private Image hpbar_Image;
    /// <summary>
    /// Update indexes entries 0, 1 and 2, so this array needs at least three sprites.
    /// </summary>
    public Sprite[] hpbar_Sprite;
    public PlayerDown playerDown;
    private bool isEasyMode;
    /// <summary>
    /// Counts rendered frames rather than seconds, so the regeneration rate follows the frame rate.
    /// </summary>
    private int healtimer;
    
    
    void Start()
    {
         // HP is filled and drawn before any scene lookup, because UpdateHPBar needs only the
         // serialized `_image`.
         currentHP = maxHP;
        UpdateHPBar();
        
        this.gameManager = FindAnyObjectByType<GameManager>();
        this.playerController = FindAnyObjectByType<PlayerController>();
        
        GameObject foundObject = GameObject.Find("Item_Heal");
        
        audioSource = foundObject.GetComponent<AudioSource>();
        this.playerDown = FindAnyObjectByType<PlayerDown>();

        // イージーモードのフラグを取得(1ならイージーモード)
        isEasyMode = PlayerPrefs.GetInt("isEasyMode", 0) == 1;

        GameObject hpbar_waku = GameObject.Find("HPbar_waku");
        hpbar_Image = hpbar_waku.GetComponent<Image>();
    }
    
    void Update(){
        // Once the counter passes 180, that is on the 181st frame, HP regains a little and the
        // counter restarts from zero.
        this.healtimer++;
        if(this.healtimer > 180){
            if(currentHP < maxHP){
                // The integer overload of Random.Range excludes its upper bound, so each tick adds
                // 1 or 2. For example, 254 + 2 = 256 is clamped back to 255.
                currentHP += UnityEngine.Random.Range(1, 3);
                if(currentHP > maxHP){
                    currentHP = maxHP;
                }
            }
            this.healtimer = 0;
        }
        
        UpdateHPBar();
        
        // The checks run in priority order: `isNowNN` wins over `isXlater`, and index 2 is the
        // default frame.
        if(playerController.isNowNN){
            hpbar_Image.sprite = hpbar_Sprite[1];
        }else if(playerDown.isXlater){
            hpbar_Image.sprite = hpbar_Sprite[0];
        }else {
            hpbar_Image.sprite = hpbar_Sprite[2];
        }
        
    }

    public void decreaseHP(Collider2D collision)
    {

        Enemy enemyscript = collision.gameObject.GetComponent<Enemy>();

        // Invincible mode only ignores hits once HP is at or below 30, so damage still lands until
        // then; TakeDamage keeps HP from reaching zero.
        if (PlayerPrefs.GetInt("InvincibleMode", 0) == 1 && this.currentHP <= 30)
        {
            Debug.Log("無敵モードが有効です。ダメージを無視します。");
            return;
        }
        
        // A blinking enemy falls through to the EnemyAtkObj check below on the same object, so it
        // deals no body damage.
        if(enemyscript != null && enemyscript.isEnemyBlink == false){
            int enemyDamage = enemyscript.attackPower; // 予め敵の攻撃力を取得
            if (isEasyMode) // easyModeのフラグが1だったら以下の処理を行う
            {
                Debug.Log("EasyModeにチェックが入っているので攻撃力を低くします！");
                // Easy mode halves the damage and rounds it, so an attack power of 10 becomes 5
                // and 7 becomes 4.
                enemyDamage = Mathf.RoundToInt(enemyDamage * 0.5f);
                
            }
            
            Debug.Log("enemyの攻撃力は" + enemyDamage);
            TakeDamage(enemyDamage);
            return;
        }
        
        EnemyAtkObj enemyAtkObj = collision.gameObject.GetComponent<EnemyAtkObj>();
        // This local hides the `enemyAtkObj` field. Projectile damage skips the easy-mode halving,
        // and the object is destroyed before the damage is applied.
        if (enemyAtkObj != null){ int enemyDamage = enemyAtkObj.attackPower;
            enemyAtkObj.destroyObj();
            
            TakeDamage(enemyDamage);
        }
        
    }
    
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Item_Heal"))
        {
            // At full HP the method returns before Destroy, so the heal item stays in the scene
            // for a later pickup.
            if(currentHP >= maxHP){
                Debug.Log("HPが満タンなのでスルーします");
                return;
            }
            // 音再生
            audioSource.Play();
            
            // For example, 240 + 35 = 275, which Mathf.Min caps at 255.
            currentHP += recoveryAmount;
            currentHP = Mathf.Min(currentHP, maxHP); // 最大HPを超えないようにする
            
            // hpの残量更新
            UpdateHPBar();
            
            Destroy(collision.gameObject);
        }
    }
    
    public void FinishDecreaseHP(Collider2D nearestEnemy){
        if (PlayerPrefs.GetInt("InvincibleMode", 0) == 1)
        {
            Debug.Log("無敵モードが有効です。ダメージを無視します。");
            return;
        }
        
        if(nearestEnemy != null){
            Enemy enemyscript = nearestEnemy.GetComponent<Enemy>();
            int enemyDamage = enemyscript.attackPower;   
            // Integer division halves the damage and drops the remainder, so an attack power of 7
            // deals 3. Easy mode and blinking are not checked on this path.
            TakeDamage(enemyDamage/2); 
        }
        
    }

    // ダメージを受けた時の処理
    void TakeDamage(int damage){
        currentHP -= damage;
        // 無敵モードではHPが0にならない
        if (currentHP <= 0 && PlayerPrefs.GetInt("InvincibleMode", 0) == 1) currentHP = 1;
        // In invincible mode the line above has already lifted HP to 1, so this branch is reached
        // only when that mode is off.
        if(currentHP <= 0){
            currentHP = 0;
            Die();
        }
        
        UpdateHPBar();

    }



    public void Die()
    {
        Debug.Log("ゲームオーバーです！色々関数を動かしますよ");
        // The GameManager is told first, then the PlayerController. Both references come from
        // Start.
        this.gameManager.GameOver();
        this.playerController.GameOver();
    }
    
    // 転落死の場合を司る関数、体力をリセットする
    // プレイヤーがダウンしたタイミングで呼ばれるので、ついでにhitstakenもreset
    public static void OnPlayerFall()
    {
        // Static, so the caller needs no reference. It uses the first HPbar found, and the bar's
        // fill catches up on that object's next Update.
        HPbar hpBar = FindFirstObjectByType<HPbar>();
        hpBar.ResetHealth();

        PlayerController.ResetHitsTaken();
    }

    // HPのリセットを一括で行う関数
    private void ResetHealth()
    {
        this.currentHP = maxHP;
    }

    private void UpdateHPBar(){
        // The float cast keeps a fraction, so 128 / 255 gives about 0.50. Integer division would
        // give 0 for any HP below the maximum.
        float ratio = (float)currentHP / maxHP;
        _image.fillAmount = ratio;
    }
    
    // 水地帯にいるプレイヤーにスリップダメージを与える
    void slipDamage()
    {
        if (PlayerPrefs.GetInt("InvincibleMode", 0) == 1)
        {
            Debug.Log("無敵モードが有効です。ダメージを無視します。");
            return;
        }
        // Through TakeDamage, so HP stops at 0 and Die is called.
        TakeDamage(2);
    }
   
   // テスト用にHPを0にする
   public void hpzero(){
        // Die is not called here. The bar still shows the new value because Update redraws it
        // every frame.
        this.currentHP -= 100;
        if(this.currentHP <= 0){
            this.currentHP = 0;
        }
        
    }
}
