/*
 * Runs a paged guide popup in which mPageIndex follows the ScrollPage page and selects the
 * animation to play. Show resets both to page 0, and Continue closes the popup on the last page.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGuide : UIFloatDialog
{
    public ScrollPage mScrollPage;

    public List<Animation> mAnimations;

    private int mPageIndex = 0;

    private void Start ()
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

    protected override void BeforeShow ()
    {
        mPageIndex = 0;
        mScrollPage.GoBackToZero ();
    }

    protected override void AfterShow()
    {
        PlayAnimation(mAnimations[mPageIndex]);
    }

    public void ClickContinue()
    {
        // NextPage returns false when there is no next page, and the popup then closes.
        if (!mScrollPage.NextPage())
            DoClose();
        else
        {
            mPageIndex++;
            PlayAnimation(mAnimations[mPageIndex]);
        }
    }

    public void ClickCancel()
    {
        DoClose();
    }
}
