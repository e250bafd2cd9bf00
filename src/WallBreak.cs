/*
 * A breakable wall with 50 HP by default. Player attack triggers that stay in contact deal 10
 * damage and entering arrows deal 20. Both share one isDamege gate that reopens 0.5 seconds after
 * any hit, and the wall is destroyed at 0 HP or below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WallBreak : MonoBehaviour
{
    [SerializeField]
    private int wallHP = 50;
    /// <summary>
    /// Copies wallHP after each hit and is not read in this class.
    /// </summary>
    private int currentHP;
    private bool isDamege = true;
    private AudioSource audioSource;
    private AudioSource audioSource2;


    void Start()
    {
        GameObject AudioObject = GameObject.Find("Kick");
        audioSource = AudioObject.GetComponent<AudioSource>();

        GameObject AudioObject2 = GameObject.Find("Iwa");
        audioSource2 = AudioObject2.GetComponent<AudioSource>();
    }

    private void TakeDamage(int damage)
    {
        // Example: with 50 HP, three arrows leave -10, and five melee hits spaced 0.5 seconds
        // apart leave 0.
        wallHP -= damage;
        
        currentHP = wallHP;
    }

    IEnumerator OnIsDamage()
    {
        yield return new WaitForSeconds(0.5f);

        // The gate is shared, so an arrow hit also blocks melee damage for 0.5 seconds, and a
        // melee hit blocks arrows in the same way.
        isDamege = true;
    }

    //壁に攻撃が当たり続けたら攻撃し続ける処理
    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "PlayerAttack")
        {
            if (isDamege)
            {
                // Closing the gate first means only one hit counts, even though OnTriggerStay2D
                // fires on every physics step during contact.
                isDamege = false;
                audioSource.Play();
                TakeDamage(10);
                Debug.Log("プレイヤー攻撃オブジェクトとの衝突がありました！");
                
                StartCoroutine(OnIsDamage());

                // Continuous melee contact breaks the default wall on its fifth hit, about 2
                // seconds after the first.
                if (wallHP <= 0)
                {
                    Destroy(this.gameObject);
                    audioSource2.Play();
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Arrow")
        {
            if (isDamege == true)
            {
                isDamege = false;
                // The volume stays at 0.3 after the first arrow, so later melee hits also play the
                // kick sound at that volume.
                audioSource.volume = 0.3f;
                audioSource.Play();
                TakeDamage(20);
                StartCoroutine(OnIsDamage());

                if (wallHP <= 0)
                {
                    Destroy(this.gameObject);
                    audioSource2.Play();
                }
            }


        }
    }



}
