/*
 * Acts as an enemy projectile. At start it is aimed from the facing of the object tagged "Km" and
 * given a constant velocity. It is destroyed after 14 seconds, at once by a player attack, or half
 * a second after touching the player. Touching the player may set `playerController.isKmAtk`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KmAtkObj : MonoBehaviour
{
    public LayerMask groundLayer;
    public LayerMask playerLayer;
    
    // 飛ぶスピード
    private float attackSpeed = 7.0f;
    
    // 飛ぶ時間
    private float attackDuration = 14.0f;
    private float startTime;
    
    private Transform enemyTr;
    public PlayerController playerController;
    public PlayerDown playerDown;
    
    void Start()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        startTime = Time.time;
        enemyTr = GameObject.FindGameObjectWithTag("Km").transform;
        this.playerController = FindAnyObjectByType<PlayerController>();
        this.playerDown = FindAnyObjectByType<PlayerDown>();
        
        // getの位置からプレイヤーがどっち側にいるか方向を判断する
        if (enemyTr.localScale.x > 0)
        {
            // A positive x-scale on the "Km" object sends the shot left. Otherwise it flies right
            // and its sprite is flipped to match.
            rb.velocity = -transform.right * attackSpeed;
        }
        else
        {
            rb.velocity = transform.right * attackSpeed;
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if(GameManager.isPause){
            return;
        }
        
        // t秒経ったら破壊
        if (Time.time - startTime >= this.attackDuration)
        {
            // The lifetime is checked only on unpaused frames. Time spent paused still counts
            // toward the 14 s, because it is measured with Time.time.
            Destroy(gameObject);
        }
    }
    
    void OnTriggerEnter2D(Collider2D collision)
    {   
        // playerAtkManagerが処理しない場合に備えて、AttackObjにぶつかっても破壊
        if (collision.CompareTag("Arrow") || collision.CompareTag("PlayerAttack"))
        {
            Debug.Log("kmatkobjがプレイヤー攻撃オブジェクトにぶつかりました！");
            
            Destroy(this.gameObject);
            
        }else if(((1 << collision.gameObject.layer) & playerLayer) != 0){
            // Converts the collider's layer number to a bit and tests it against `playerLayer`.
            // For example, layer 8 becomes 256.
            Debug.Log("kmatkobjがプレイヤーにぶつかりました！");
            // The flag is set only while `isDamege` is true and the player is in neither the SS
            // motion nor the N animation.
            if(playerController.isDamege && !playerDown.isSSmotion && !playerController.isNAnimationNow){
                playerController.isKmAtk = true;
            }
            // The shot is not destroyed at once. It keeps moving for half a second before it
            // disappears.
            StartCoroutine(collDestroy());
        } 
    }
        
    // km攻撃用オブジェクトを半秒後に破壊
    private IEnumerator collDestroy(){
        yield return new WaitForSeconds(0.5f);
        Destroy(this.gameObject);
    }
}
