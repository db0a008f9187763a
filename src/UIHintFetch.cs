/*
 * Runs a paged popup offering hints for a rewarded video, with mPageIndex tracking the ScrollPage
 * page to choose each animation. The reward work is set as afterCloseCallback, so it runs only
 * after the popup closes. Cancelling forces hint mode off through UIControl's game screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIHintFetch : UIFloatDialog
{
    public ScrollPage mScrollPage;

    public List<Animation> mAnimations;

    private int mPageIndex = 0;

    private void Start()
    {
        mScrollPage.mLastPageCallback = delegate ()
        {
            mPageIndex--;
            PlayAnimation(mAnimations[mPageIndex]);
        };

        mScrollPage.mNextPageCallback = delegate ()
        {
            mPageIndex++;
            PlayAnimation(mAnimations[mPageIndex]);
        };
    }

    protected override void BeforeShow()
    {
        mPageIndex = 0;
        mScrollPage.GoBackToZero();
    }

    protected override void AfterShow()
    {
        PlayAnimation(mAnimations[mPageIndex]);
        // The show event is logged each time the popup appears, tagged with the current level's
        // file name.
        AdSdk.Instance.UmengOnEvent("hint_rewardvideo_show", UIControl.gUIControl.mCurrentDataLevel.fileName);
    }

    public void ClickContinue()
    {
        if (!mScrollPage.NextPage())
            DoClose();
        else
        {
            mPageIndex++;
            PlayAnimation(mAnimations[mPageIndex]);
        }
    }

    public void ClickWatch()
    {
        // Either outcome then turns hint mode on or off in the game screen. When a video is ready,
        // HINT_REWARD_NUM hints are granted and hint mode is forced on only in the video's
        // completion callback. Without a video, debug builds grant the reward anyway, while other
        // builds report the video as unavailable and force hint mode off.
        afterCloseCallback = delegate() {
            if (AdSdk.Instance.IsVideoReady())
            {
                AdSdk.Instance.UmengOnEvent("hint_rewardvideo_click", UIControl.gUIControl.mCurrentDataLevel.fileName);
                AdSdk.Instance.ShowRewardedVideo(delegate() {
                    AdSdk.Instance.UmengOnEvent("hint_rewardvideo_watch", UIControl.gUIControl.mCurrentDataLevel.fileName);
                    UIControl.gUIControl.ShowHintReward(UIControl.HINT_REWARD_NUM, null);
                    ItemsManager.Instance.hint.AddCount(UIControl.HINT_REWARD_NUM);
                    UIControl.gUIControl.uiGame.ToggleHint("on");
                });
            }
            else
            {
                if (UIControl.gUIControl.IS_DEBUG)
                {
                    UIControl.gUIControl.ShowHintReward(UIControl.HINT_REWARD_NUM, null);
                    ItemsManager.Instance.hint.AddCount(UIControl.HINT_REWARD_NUM);
                    UIControl.gUIControl.uiGame.ToggleHint("on");
                }
                else { 
                    UIControl.gUIControl.ShowVideoUnavailable();
                    UIControl.gUIControl.uiGame.ToggleHint("off");
                }
            }
        };
        DoClose();
    }

    public void ClickCancel()
    {
        UIControl.gUIControl.uiGame.ToggleHint("off");
        DoClose();
        
    }
}
