/*
 * Picks the ending animation for the game-over end scene: when PlayerController.gameState is
 * "end", it reads the enemy tag saved under the nearEnemy PlayerPrefs key and sets the matching
 * Animator trigger.
 */
using UnityEngine;

public class PGameOverEnd : MonoBehaviour
{
    public PlayerController playerController;
    private Animator animator;
    

    void Start()
    {
        Debug.Log("gameStateは" + PlayerController.gameState);

        //Animatorを取得
        animator = GetComponent<Animator>();

        //条件分岐
        if(PlayerController.gameState == "end")
        {
            PlayerEndAnimation();
        }
    }

    //ゲームオーバー時にプレイエンドシーンで再生するアニメーションを切り替える。
    private void PlayerEndAnimation()
    {
        // A missing key, or any tag not listed below, matches no case, so no trigger is set and
        // the Animator stays in its current state.
        string nearEnemyTag = PlayerPrefs.GetString("nearEnemy", "");

        Debug.Log("nearEnemyは" + nearEnemyTag);
        // Trigger names do not follow one pattern, since some end in NN! and others start with it,
        // so each string must match its Animator parameter exactly; the MW case key has two
        // letters, unlike the comment above it.
        switch (nearEnemyTag)
        {
            //NN!Hm
            case "Hm":
                animator.SetTrigger("NN!Hmmove");
                break;
            
            //NN!Sm
            case "Sm":
                animator.SetTrigger("NN!Smmove");
                break;
            
            //Mm
            case "Mm":
                animator.SetTrigger("Mmmove");
                break;
            
            //NN!Km
            case "Km":
                animator.SetTrigger("KmmoveNN!");
                break;
            
            //NN!Bm
            case "Bm":
                animator.SetTrigger("NN!Bmmove");
                break;
            
            //NN!Im
            case "Im":
                animator.SetTrigger("NN!Immove");
                break;
            
            //NN!Um
            case "Um":
                animator.SetTrigger("UmmoveNN!");
                break;
            
            //NN!Wm
            case "Wm":
                animator.SetTrigger("WmmoveNN!");
                break;

            //NN!MWm
            case "MW":
                animator.SetTrigger("MWmoveNN!");
                break;
        }
            
        
    }
    
}
