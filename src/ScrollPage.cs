using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Swipe paging on the horizontal ScrollRect of this object; each child of its content is a page.
/// A swipe left goes one page on, a swipe right one page back.
/// </summary>
public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public Callback mLastPageCallback;
    public Callback mNextPageCallback;

    private int mPageIndex = 0;
    private float mBeginDragX;
    private ScrollRect mScrollRect;

    private void Awake()
    {
        mScrollRect = GetComponent<ScrollRect>();
    }

    private int PageCount
    {
        get { return mScrollRect.content.childCount; }
    }

    private void SetPage(int index)
    {
        mPageIndex = index;
        mScrollRect.StopMovement();
        float x = PageCount > 1 ? (float)index / (PageCount - 1) : 0f;
        mScrollRect.normalizedPosition = new Vector2(x, mScrollRect.normalizedPosition.y);
    }

    public void GoBackToZero()
    {
        SetPage(0);
    }

    /// <summary>
    /// Goes one page on; false when already on the last page.
    /// </summary>
    public bool NextPage()
    {
        if (mPageIndex >= PageCount - 1)
            return false;
        SetPage(mPageIndex + 1);
        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        mBeginDragX = eventData.position.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float dx = eventData.position.x - mBeginDragX;
        if (dx < 0 && NextPage())
        {
            if (mNextPageCallback != null)
                mNextPageCallback();
        }
        else if (dx > 0 && mPageIndex > 0)
        {
            SetPage(mPageIndex - 1);
            if (mLastPageCallback != null)
                mLastPageCallback();
        }
        else
        {
            // Snaps back to the page it started on.
            SetPage(mPageIndex);
        }
    }
}
