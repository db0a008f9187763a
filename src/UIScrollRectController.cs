/*
 * Turns one ScrollRect into a paged carousel: horizontal drags move horizontalScrollArea, a strip
 * holding every page, and vertical drags scroll only the current page. The drag handlers pick an
 * axis on the first moved drag event, point the ScrollRect at the matching content and forward
 * events to it. Ending a horizontal drag snaps to a neighboring page through
 * LocateTargetHorizontalItem, which sets currentPageIndex and the titles and toggles. Pages,
 * titles and toggles live in parallel lists that SetMaxPageNum fills, reusing each sample as the
 * first entry. Timed auto-scroll moves back and forth and stops when a drag begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScrollRectController : MonoBehaviour, UnityEngine.EventSystems.IEndDragHandler, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDragHandler
{
    public bool containVerticalMove;
    /// <summary>
    /// Gap between neighboring pages; with eageSpace as the margin before the first page and after
    /// the last, page i sits at x = (page width + pageSpace) * i + eageSpace.
    /// </summary>
    public float pageSpace;
    public float eageSpace;
    public ScrollRect mScrollRect;
    public RectTransform viewPort;
    private int canShowVerticalItemNum;
    private int canShowHorizontalPageNum;
    public Text titleSample;
    public RectTransform horizontalScrollArea;
    public RectTransform pageSample;
    /// <summary>
    /// Number of pages in use; list entries at or past this index, such as removed pages, stay
    /// inactive.
    /// </summary>
    private int pageNum;
    public HorizontalLayoutGroup togglesLayout;
    public GameObject toggleSample;
    public float verticalItemHeight;
    private float VerticalitemSpacing;
    private Coroutine verticalItemVisibleCoroutine;
    /// <summary>
    /// Index into pages, titles and toggles of the page shown; it selects the vertical content, the
    /// visible title and the marked toggle.
    /// </summary>
    private int currentPageIndex;
    public bool horizontalMovePage = true;
    public float decelerationRate = 0.168F;
    private bool isReady;
    private bool autoScroll;
    private float autoScrollTime;
    private bool autoScrollOrder;
    private Coroutine autoScrollCoroutine;
    private Coroutine horizontalMoveCoroutine;
    private bool hasTitle;
    private bool hasToggle;
    private List<Text> titles = new List<Text>();
    private List<RectTransform> pages = new List<RectTransform>();
    private List<GameObject> toggles = new List<GameObject>();
    private Vector2 beginDragPosition = Vector2.zero;
    private Vector2 currentDragPosition = Vector2.zero;

    private void Awake()
    {
        if (containVerticalMove)
        {
            mScrollRect.onValueChanged.AddListener(SetPageItemsVisible);
        }

        // pageSample must carry a VerticalLayoutGroup; its spacing plus verticalItemHeight is the
        // row pitch used by every vertical calculation.
        VerticalitemSpacing = pageSample.gameObject.GetComponent<VerticalLayoutGroup>().spacing;
        // Two extra rows keep a partly visible row at each end active. Example: viewport height
        // 1000, item height 200, spacing 10 gives 1000 / 210 = 4.76, truncated to 4, plus 2 = 6
        // rows.
        canShowVerticalItemNum = (int)(viewPort.sizeDelta.y / (verticalItemHeight + VerticalitemSpacing)) + 2;
        canShowHorizontalPageNum = (int)(viewPort.sizeDelta.x / pageSample.sizeDelta.x) + 2;
        hasTitle = (titleSample != null);
        hasToggle = (toggleSample != null);
    }

    public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        isReady = false;
        beginDragPosition = eventData.position;
        StopAutoScroll();
    }

    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        currentDragPosition = eventData.position;
        if (!isReady)
        {
            if (currentDragPosition != beginDragPosition)
            {
                float hor = Mathf.Abs(currentDragPosition.x - beginDragPosition.x);
                float ver = Mathf.Abs(currentDragPosition.y - beginDragPosition.y);
                // A strictly wider horizontal move picks the horizontal axis; equal movement
                // counts as vertical.
                if (hor > ver)
                {
                    if (!mScrollRect.horizontal)
                    {
                        mScrollRect.vertical = false;
                        mScrollRect.horizontal = true;
                        mScrollRect.content = horizontalScrollArea;
                    }
                    isReady = true;
                }
                else
                {
                    if (!mScrollRect.vertical)
                    {
                        mScrollRect.vertical = true;
                        mScrollRect.horizontal = false;
                        mScrollRect.content = pages[currentPageIndex];
                    }
                    isReady = true;
                }
                if (isReady)
                {
                    // Restoring decelerationRate undoes the zero set by a page snap; the
                    // ScrollRect's begin-drag is sent with the event that chose the axis, so its
                    // drag starts here, not at the press.
                    mScrollRect.decelerationRate = decelerationRate;
                    mScrollRect.OnBeginDrag(eventData);
                }
            }
        }
        if (isReady)
        {
            mScrollRect.OnDrag(eventData);
        }
    }

    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (isReady)
        {
            mScrollRect.OnEndDrag(eventData);
            // Snapping applies only to horizontal drags; a vertical drag ends with normal inertia
            // and does not restart auto-scroll.
            if (mScrollRect.horizontal && horizontalMovePage)
            {
                int tarPageIndex = currentPageIndex;
                // Dragging left (negative x) advances to the next page, right goes back, and no
                // net movement re-snaps the same page; LocateTargetHorizontalItem clamps the
                // index.
                if (currentDragPosition.x - beginDragPosition.x < 0)
                {
                    tarPageIndex++;
                }
                else if (currentDragPosition.x - beginDragPosition.x > 0)
                {
                    tarPageIndex--;
                }
                // Zero deceleration drops the velocity the ScrollRect kept from the drag, so
                // inertia does not move the strip during the snap animation.
                mScrollRect.decelerationRate = 0;
                LocateTargetHorizontalItem(tarPageIndex, 0, true, false);

                // StopAutoScroll leaves autoScroll set, so auto-scroll resumes after each
                // horizontal drag.
                if (autoScroll)
                {
                    autoScrollCoroutine = StartCoroutine(DoAutoScroll());
                }
            }
        }
        beginDragPosition = Vector2.zero;
        currentDragPosition = Vector2.zero;
    }

    /// <summary>
    /// Builds by appending to the lists, so it expects them empty: pageSample becomes page 0, num -
    /// 1 clones follow along the strip, and titles and toggles are cloned to the same count.
    /// </summary>
    public void SetMaxPageNum(int num)
    {
        pageNum = num;
        pages.Add(pageSample);
        pageSample.anchoredPosition = new Vector2(pageSample.sizeDelta.x * 0 + eageSpace, 0);
        for (int i = 1; i < num; i++)
        {
            GameObject page = Instantiate(pageSample.gameObject, pageSample.parent);
            pages.Add(page.GetComponent<RectTransform>());
            pages[i].anchoredPosition = new Vector2((pageSample.sizeDelta.x + pageSpace) * i + eageSpace, 0);
        }
        // Strip width covers num pages, num - 1 gaps and both margins. Example: page 600,
        // pageSpace 20, eageSpace 40, num 3 puts pages at 40, 660, 1280 and gives 620 * 3 + 80 -
        // 20 = 1920.
        horizontalScrollArea.sizeDelta = new Vector2((pageSample.sizeDelta.x + pageSpace) * num + eageSpace * 2 - pageSpace, horizontalScrollArea.sizeDelta.y);

        if (hasTitle)
        {
            titles.Add(titleSample);
            for (int i = 1; i < num; i++)
            {
                GameObject title = Instantiate(titleSample.gameObject, titleSample.transform.parent);
                titles.Add(title.GetComponent<Text>());
            }
        }
        if (hasToggle)
        {
            toggles.Add(toggleSample);
            for (int i = 1; i < num; i++)
            {
                GameObject toggle = Instantiate(toggleSample, toggleSample.transform.parent);
                toggles.Add(toggle);
            }
            UpdateTogglesLayout(num); //更新Toggle组件间距
        }
        UpdateTitlesAndToggles();
    }

    public List<RectTransform> GetPages()
    {
        return pages;
    }

    /// <summary>
    /// The removed page is hidden and moved to the end of the list, so it is still counted but lies
    /// past pageNum. Its title moves with it, and the current page stays the one shown.
    /// </summary>
    public void RemovePage(RectTransform page)
    {
        page.gameObject.SetActive(false);
        int index = pages.IndexOf(page);
        pages.Remove(page);
        pages.Add(page);
        if (hasTitle)
        {
            Text title = titles[index];
            titles.RemoveAt(index);
            titles.Add(title);
        }
        // The current index shifts down when an earlier page goes, or when the removed page is
        // current and the last in use but not page 0. Example: pageNum 3, current 2, removing
        // index 2 makes current 1.
        if (index < currentPageIndex || (index == currentPageIndex && index == pageNum - 1 && index > 0))
        {
            currentPageIndex--;
        }
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].anchoredPosition = new Vector2((pageSample.sizeDelta.x + pageSpace) * i + eageSpace, 0);
        }
        SetPageNum(pageNum - 1);
        UpdateTitlesAndToggles();
    }

    public RectTransform AddPage()
    {
        // New pages go after the shown ones, before any removed page.
        return AddPage(pageNum);
    }

    public RectTransform  AddPage(int index)
    {
        GameObject page = Instantiate(pageSample.gameObject, pageSample.parent);
        RectTransform rectT = page.GetComponent<RectTransform>();
        pages.Insert(index,rectT);

        if (hasTitle)
        {
            GameObject title = Instantiate(titleSample.gameObject, titleSample.transform.parent);
            titles.Insert(index, title.GetComponent<Text>());
        }
        if (hasToggle)
        {
            GameObject toggle = Instantiate(toggleSample, toggleSample.transform.parent);
            toggles.Insert(index, toggle);
        }

        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].anchoredPosition = new Vector2((pageSample.sizeDelta.x + pageSpace) * i + eageSpace, 0);
        }
        // The first pageNum + 1 pages become active, so a page inserted at pageNum is shown while
        // removed pages past it stay hidden.
        SetPageNum(pageNum + 1);
        UpdateTitlesAndToggles();

        return rectT;
    }

    /// <summary>
    /// Activates the first num pages, hides the rest and resizes the strip with the SetMaxPageNum
    /// width formula; titles and currentPageIndex are not touched here.
    /// </summary>
    public void SetPageNum(int num)
    {
        pageNum = num;
        for (int i = 0; i < pages.Count; i++)
        {
            if (i < num)
            {
                pages[i].gameObject.SetActive(true);
            }
            else
            {
                pages[i].gameObject.SetActive(false);
            }
        }
        horizontalScrollArea.sizeDelta = new Vector2((pageSample.sizeDelta.x + pageSpace) * num + eageSpace * 2 - pageSpace, horizontalScrollArea.sizeDelta.y);

        if (hasToggle)
        {
            UpdateTogglesLayout(num);
        }
        if (containVerticalMove)
        {
            SetPageItemsVisible(Vector2.zero);
        }
    }

    protected void UpdateTitlesAndToggles()
    {
        if (hasTitle && titles.Count > 0)
        {
            for (int i = 0; i < titles.Count; i++)
            {
                titles[i].gameObject.SetActive(false);
            }
            titles[currentPageIndex].gameObject.SetActive(true);
        }

        if (hasToggle && toggles.Count > 0)
        {
            for (int i = 0; i < toggles.Count; i++)
            {
                toggles[i].transform.GetChild(0).gameObject.SetActive(false);
                toggles[i].SetActive(false);
            }

            // Toggles show for pages in use, and only the current one has its first child active.
            for (int i = 0; i < pageNum; i++)
            {
                toggles[i].SetActive(true);
            }

            toggles[currentPageIndex].transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void UpdateTogglesLayout(int num)
    {
        for (int i = 0; i < toggles.Count; i++)
        {
            if (i < num)
            {
                toggles[i].SetActive(true);
            }
            else
            {
                toggles[i].transform.GetChild(0).gameObject.SetActive(false);
                toggles[i].SetActive(false);
            }
        }

        float singleTogSizeX = toggleSample.GetComponent<RectTransform>().sizeDelta.x;
        // Each toggle is budgeted 1.5 widths plus 0.2-width gaps; padding splits the leftover
        // width to center the row. Example: width 20, num 3 gives 98; a 300-wide parent gets 101
        // per side.
        float togTotalX = singleTogSizeX * 1.5f * num + singleTogSizeX * 0.2f * (num - 1);
        float parentTotalX = togglesLayout.transform.GetComponent<RectTransform>().sizeDelta.x;
        togglesLayout.padding.left = (int)(parentTotalX - togTotalX) / 2;
        togglesLayout.padding.right = (int)(parentTotalX - togTotalX) / 2;
    }

    public void LocateTargetVerticalItem(int index, int space, bool playAnim, bool longer = false)
    {
        if (index < 0) index = 0;
        // maxHeight is the page height beyond the viewport; the clamp below applies only when that
        // is positive.
        float maxHeight = pages[currentPageIndex].sizeDelta.y - viewPort.sizeDelta.y;
        float locatTo = (verticalItemHeight + VerticalitemSpacing) * index;
        // space keeps that many rows before the target. Example: pitch 210, index 5, space 2 gives
        // 210 * 3 = 630, cut to maxHeight if that is 400.
        if (index > 0 && space != 0)
        {
            locatTo = (verticalItemHeight + VerticalitemSpacing) * (index - space);
        }
        if (locatTo > maxHeight && maxHeight > 0)
        {
            locatTo = maxHeight;
        }

        if (playAnim)
        {
            StartCoroutine(MoveVerticalItemAnim(pages[currentPageIndex], pages[currentPageIndex].anchoredPosition.y, locatTo, longer));
        }
        else
        {
            pages[currentPageIndex].anchoredPosition = new Vector2(pages[currentPageIndex].anchoredPosition.x, locatTo);
            SetPageItemsVisible(Vector2.zero);
        }
    }

    private IEnumerator MoveVerticalItemAnim(RectTransform transform, float locateFrom, float locatTo, bool longer)
    {
        float diff = locatTo - locateFrom;
        int times = 10;
        if (longer) times = 25;
        // Moves in 10 equal steps, or 25 when longer, two steps per frame; from 0 to 400 in 10
        // steps gives 40 per step, 80 per frame.
        for (int i = 1; i <= times; i++)
        {
            transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, locateFrom + (diff / times) * i);
            SetPageItemsVisible(Vector2.zero);
            if (i % 2 == 0)
            {
                yield return null;
            }
        }
    }

    public void LocateTargetHorizontalItem(int index, int space, bool playAnim, bool longer = false)
    {
        if (index < 0) index = 0;
        // Snapping past either end stays on the first or last page in use.
        if (index >= pageNum) index = pageNum - 1;
        float maxWidth = horizontalScrollArea.sizeDelta.x - viewPort.sizeDelta.x;
        float locatTo = (pageSample.sizeDelta.x + pageSpace) * index;
        if (index > 0 && space != 0)
        {
            locatTo = (pageSample.sizeDelta.x + pageSpace) * (index - space);
        }
        if (locatTo > maxWidth)
        {
            locatTo = maxWidth;
        }

        // Middle pages are centered by subtracting half the viewport width left after the page and
        // both margins. Example: viewport 800, page 600, pageSpace 20, eageSpace 40, index 1: 620
        // - 60 = 560.
        if (index > 0 && index < pageNum - 1)
        {
            locatTo -= (viewPort.sizeDelta.x - pageSample.sizeDelta.x - 2 * eageSpace) * 0.5f;
        }

        // A snap still running is stopped, so only the newest one places the strip.
        if (horizontalMoveCoroutine != null) StopCoroutine(horizontalMoveCoroutine);
        if (playAnim)
        {
            horizontalMoveCoroutine = StartCoroutine(MoveHorizontalItemAnim(horizontalScrollArea, horizontalScrollArea.anchoredPosition.x, -locatTo, longer));
        }
        else
        {
            horizontalScrollArea.anchoredPosition = new Vector2(-locatTo, horizontalScrollArea.anchoredPosition.y);
        }
        // currentPageIndex changes at once, before any snap animation finishes.
        currentPageIndex = index;
        // A ScrollRect left in vertical mode follows the new page.
        if (containVerticalMove && mScrollRect.vertical) mScrollRect.content = pages[currentPageIndex];
        UpdateTitlesAndToggles();
    }

    private IEnumerator MoveHorizontalItemAnim(RectTransform transform, float locateFrom, float locatTo, bool longer)
    {
        float diff = locatTo - locateFrom;
        int times = 10;
        if (longer) times = 25;
        for (int i = 1; i <= times; i++)
        {
            transform.anchoredPosition = new Vector2((locateFrom + (diff / times) * i), transform.anchoredPosition.y);
            if (i % 2 == 0)
            {
                yield return null;
            }
        }
    }

    protected void SetPageItemsVisible(Vector2 pos)
    {
        // StartCoroutine runs a coroutine up to its first yield at once, and DoSetPageItemsVisible
        // does all its work before its only yield, so visibility is updated within this call.
        if (verticalItemVisibleCoroutine != null) StopCoroutine(verticalItemVisibleCoroutine);
        verticalItemVisibleCoroutine = StartCoroutine(DoSetPageItemsVisible());
    }

    IEnumerator DoSetPageItemsVisible()
    {
        float itemUnit = VerticalitemSpacing + verticalItemHeight;
        // A non-positive pitch falls back to 210 so the division below is never by zero.
        if (itemUnit <= 0) itemUnit = 210f;
        // First row at the page's scroll offset. Example: y 630, pitch 210, 6 rows shown: rows 3
        // to 8 get their first child enabled, rows 0 to 2 and 9 onward disabled.
        int currentShowIndex = (int)(pages[currentPageIndex].anchoredPosition.y / itemUnit);
        if (currentShowIndex < 0) currentShowIndex = 0;

        for (int i = 0; i < currentShowIndex; i++)
        {
            GameObject item = pages[currentPageIndex].GetChild(i).gameObject;
            item.transform.GetChild(0).gameObject.SetActive(false);
        }

        for (int i = currentShowIndex; i < pages[currentPageIndex].childCount; i++)
        {
            if (i < currentShowIndex + canShowVerticalItemNum)
            {
                GameObject item = pages[currentPageIndex].GetChild(i).gameObject;
                item.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                GameObject item = pages[currentPageIndex].GetChild(i).gameObject;
                item.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        yield return null;
    }

    public void StartAutoScroll(float time)
    {
        autoScroll = true;
        autoScrollTime = time;
        autoScrollOrder = true;
        autoScrollCoroutine = StartCoroutine(DoAutoScroll());
    }

    IEnumerator DoAutoScroll()
    {
        while (true)
        {
            yield return new WaitForSeconds(autoScrollTime);

            // Direction flips at either end, giving 0, 1, 2, 1, 0, 1 for three pages; with one
            // page the target is clamped back to 0 each time.
            if (autoScrollOrder && currentPageIndex + 1 >= pageNum)
            {
                autoScrollOrder = false;
            }
            else if (!autoScrollOrder && currentPageIndex - 1 < 0)
            {
                autoScrollOrder = true;
            }

            int tarPageIndex = currentPageIndex;
            if (autoScrollOrder)
            {
                tarPageIndex++;
            }
            else
            {
                tarPageIndex--;
            }

            mScrollRect.decelerationRate = 0;
            LocateTargetHorizontalItem(tarPageIndex, 0, true, true);
        }
    }

    public void StopAutoScroll()
    {
        if (autoScrollCoroutine != null) StopCoroutine(autoScrollCoroutine);
    }
}
