/*
 * After showing, plays the first clip on success or the second otherwise, waits its length plus
 * half a second, then closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITipSaved : UIFloatDialog {

	public Animation mSaveAnimation;
	public AnimationClip[] mSaveAnimationClip;
	public bool isShowSuccess = true;

	protected override void AfterShow ()
    {
		StartCoroutine (ShowSaveResult ());
    }

	IEnumerator ShowSaveResult()
	{
        AnimationClip anim;
        if(isShowSuccess){
            anim = mSaveAnimationClip[0];
        }else{
            anim = mSaveAnimationClip[1];
        }
		// Play looks the clip up by name, so the clip must be registered on mSaveAnimation.
		mSaveAnimation.Play (anim.name);
		yield return new WaitForSeconds (anim.length + 0.5f);
		Close (true);
	}
}
