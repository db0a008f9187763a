/*
 * Shows a hint tutorial popup that plays the first clip in mAnimationClip when shown and closes on
 * cancel.
 */
using UnityEngine;

public class UIHintGuide : UIFloatDialog {

    public Animation mAnimation;

    public AnimationClip[] mAnimationClip;

    protected override void AfterShow()
    {
        var animationClip = mAnimationClip[0];
        mAnimation.Play(animationClip.name);
    }

    public void ClickCancel()
    {
        DoClose();
    }
}
