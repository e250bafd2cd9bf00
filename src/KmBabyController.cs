/*
 * Moves a small spawned creature horizontally at a constant speed. It takes its facing from the
 * player's x-scale at spawn. While in the "playing" state it walks, and two seconds after spawning
 * it fades out over one second and is destroyed. Outside play it stops updating its velocity and
 * only turns toward the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KmBabyController : MonoBehaviour
{
    
    // 赤ちゃんぽめらにつける移動++消滅コード
    // kmのバブルと同じ
    
    
    public float speed = 2f;
    public float lifeTime = 2f;
    
    private Transform playerTr;
    private Rigidbody2D rb;
    private Animator animator;
    public PlayerController playerController;
    
    void Start()
    {
        this.playerController = FindAnyObjectByType<PlayerController>();
        this.playerTr = GameObject.FindGameObjectWithTag("Player").transform;
        this.rb = GetComponent<Rigidbody2D>();
        this.animator = GetComponent<Animator>();

        // プレイヤーのほうを向くようにする
        if (this.playerTr.localScale.x < 0)
        {
            // A negative player x-scale gives -1 here, and a scale of -1 then moves the creature
            // left. It copies the player's facing.
            this.transform.localScale = new Vector3(-1, 1, 1);
        }else{
            this.transform.localScale = new Vector3(1, 1, 1);
        }
        
        Vector2 bubbleDirection = transform.localScale.x > 0 ? Vector2.right : Vector2.left;
        rb.velocity = bubbleDirection * speed;

        // The walk animation and the destroy timer start only if play is running at spawn. A
        // creature spawned in another state has neither.
        if(PlayerController.gameState == "playing"){
        this.animator.SetBool("Walk", true);
        
        // 自分消すタイマー
            StartCoroutine(DestroyAfterTime(lifeTime));
        
        }
    }
    
    void FixedUpdate(){
        if(GameManager.isPause){
            return;
        }
        
        // Playing以外の時はプレイヤーの方向を向くだけ
        if(PlayerController.gameState != "playing"){ 
            // プレイヤーの位置を取得
            if (this.playerTr != null)
            {
                // プレイヤーが右にいる場合
                float dx = playerTr.position.x - this.transform.position.x;
                if (dx > 0)
                {
                    // localScaleを-1, 1, 1に設定（右方向）
                    this.transform.localScale = new Vector3(-1, 1, 1);
                }
                else if (dx < 0)
                {
                    // プレイヤーが左にいる場合
                    // localScaleを1, 1, 1に設定（左方向）
                    this.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            return;
        } 
        
        // プレイヤーの方向へ突撃 
        Vector2 bubbleDirection = transform.localScale.x > 0 ? Vector2.right : Vector2.left;
        // The velocity is reapplied every playing step, so collisions or friction cannot slow it
        // for long.
        rb.velocity = bubbleDirection * speed;
    }


    IEnumerator DestroyAfterTime(float time)
    {
        // Scaled time is used, so both the two-second wait and the fade follow Time.timeScale.
        yield return new WaitForSeconds(time);

        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        float fadeDuration = 1.0f;
        float fadeStart = Time.time;

        while (Time.time < fadeStart + fadeDuration)
        {
            // Alpha falls linearly. For example, 0.5 s into the fade gives an alpha of 0.5, and
            // the loop ends before Destroy.
            float elapsed = Time.time - fadeStart;
            Color color = sr.color;
            color.a = Mathf.Lerp(1f, 0f, elapsed / fadeDuration);
            sr.color = color;
            yield return null;
        }

        Destroy(gameObject);
    }

}
