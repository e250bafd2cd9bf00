/*
 * Receives named calls from the player's animation clips on the extra screen, and most of them
 * return without doing anything; SmMoveNEnd and SSmend play a follow-up state and clear
 * AnimationEventManager.isButtonOn so another animation can be triggered.
 */
using UnityEngine;

public class OmakePlayer : MonoBehaviour
{

    //Animatorコンポーネントを格納するための変数
    private Animator animator;

    //AnimationEventManagerのスクリプトを参照
    public AnimationEventManager animationEventManager;

    void Start()
    {
        // Overwrites any Inspector value with the first AnimationEventManager in the scene; both
        // end methods use it, and SmMoveNEnd plays the down motion only when
        // DataManager.ignoreAnimationEvents is true but clears isButtonOn in either case.
        animationEventManager = FindAnyObjectByType<AnimationEventManager>();
        animator = GetComponent<Animator>();
    }

    void DamagePerTime()
    {
        //無視するフラグがtrueならアニメーションは再生されない
        if(DataManager.ignoreAnimationEvents) { return; }
    }

    void Dammy()
    {
        //なにもしない。
        return;
    }

    //主人公HNNSmdameムーブ
    void SmMoveN()
    {
        //無視するフラグがtrueならアニメーションは再生されない
        if(DataManager.ignoreAnimationEvents) { return; }

    }

    //主人公HNNSmdameムーブ終わり
    void SmMoveNEnd()
    {
        //無視するフラグを確認
        if(DataManager.ignoreAnimationEvents)
        {
            //trueならダウンアニメーション再生
            animator.Play("PlayerNN!DamegeDownMotion");
        }

        //アニメーションイベントを使えるように戻す
        animationEventManager.isButtonOn = false;
    }

    //主人公のしゃちょめぶ
    void SSmmoveF()
    {
        //なにもない。消すと主人公のアニメーション不具合起こすから
    }

    //主人公のしゃちょめぶ終わり
    void SSmend()
    {
        //アニメーションを再生
        animator.Play("SSmend");

        //アニメーションイベントを使えるように戻す
        animationEventManager.isButtonOn = false;
    }

    void slipDamage()
    {
        //無視するフラグがtrueならアニメーションは再生されない
        if(DataManager.ignoreAnimationEvents) { return; }
    }

    //ムゲンのアニメーションイベント用
    void MWmoveOn()
    {
        //なにもしない。
        return;
    }

}
