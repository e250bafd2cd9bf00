/*
 * Resets the bonus scene player's Animator to its initial state and clears isButtonOn; Start falls
 * back to the OmakePlayer's Animator when none is assigned.
 */
using UnityEngine;

// おまけシーンのアニメーションを止める
public class AnimationEventManager : MonoBehaviour
{
    public bool isButtonOn;
    public Animator playerAnimator;

    void Start()
    {
        if (playerAnimator == null)
        {
            playerAnimator = FindAnyObjectByType<OmakePlayer>().GetComponent<Animator>();
        }
    }

    // 最初の状態に戻す
    public void AnimationCancel()
    {
        playerAnimator.Rebind();
        isButtonOn = false;
        Debug.Log("アニメーションをキャンセルしました");
    }
}
