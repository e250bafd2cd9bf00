/*
 * Acts as a short-lived player hit object. When it collides with an enemy that is not blinking, it
 * puts that enemy into its blinking state. It removes itself about 0.2 s after its first unpaused
 * physics step, or at once if it has no Rigidbody2D.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KickAttack : MonoBehaviour
{
    private Rigidbody2D rb;
    private Transform playerTr;
    private Vector3 defaultPos;

    
    
    void Start()
    {
        this.rb = GetComponent<Rigidbody2D>();

        if(this.rb == null){
            Destroy(this.gameObject); 
        }
        
        defaultPos = transform.position;
    }

    // enemyから呼ばれる
    void FixedUpdate()
    {
        if (GameManager.isPause){
            return;
        }
        // A new delayed destroy starts on every unpaused step; the first to finish removes the
        // object.
        StartCoroutine(DelayedMethod());
    }
    
    
    private void OnCollisionEnter2D(Collision2D collision)
    {   
        Enemy enemyScript = collision.gameObject.GetComponent<Enemy>();
        if (enemyScript != null && enemyScript.isEnemyBlink == false)
        {
            enemyScript.isEnemyBlink = true;
            Debug.Log("isenemyblinkをplayerattackからtrueにします");
            
        }
    }
    
    
    private IEnumerator DelayedMethod()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(this.gameObject);
    }
}
