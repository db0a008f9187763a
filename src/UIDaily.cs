/*
 * Runs a daily-challenge calendar dialog that shows one month of picture items at a time in a
 * scroll view, built from the daily picture list, whose index is the number of days since the
 * daily start date. Awake builds the current month's items, and the month buttons hide every built
 * item and then either show the items of the target month again or start CreatePartItems to build
 * them. All built items, from every month visited, stay in mPaintImageItems and imageMap, so later
 * passes filter them by year and month. The canClick flag blocks paging while a month is being
 * shown and is set back by a short delayed callback. The progress bar counts the days of the shown
 * month that have a record and awards three crowns at 10 days, 20 days and a full month.
 */
using UnityEngine;
using System.Collections;
using static Define;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class UIDaily : UIDialog
{
    /// <summary>
    /// Crown unlock animations, indexed 0 to 2 like the crown states passed to GetProCrownState in
    /// SetProgressBar.
    /// </summary>
    public Animation[] getCrownAni;
    public Animation clickPreMonthAni;
    public AnimationClip uigetCrownClip;
    public AnimationClip levelFinishClip;
    /// <summary>
    /// Static crown images, same index order as getCrownAni; shown directly when a crown was
    /// already won.
    /// </summary>
    public List<GameObject> barCrown;

    public ScrollRect mScroll;
    public Transform mParent;
    public Text currentMonthText;
    public GameObject preMonthClick;
    public GameObject preMonthUnClick;
    public GameObject nextMonthClick;
    public GameObject nextMonthUnClick;
    public Image mProgressBar;
    public Text currentMonthTotalDays;
    public GameObject preHit;
    /// <summary>
    /// True while a build coroutine is running.
    /// </summary>
    private bool mIsCreating = false;
    private int beginIndex = 0;
    private int totalday;
    /// <summary>
    /// Picture list; the entry at index n belongs to the day n days after the daily start date.
    /// </summary>
    private List<DataDailyPics> mAllDailyPics = new List<DataDailyPics>();
    /// <summary>
    /// Every item built so far, from any month, in build order; hidden and re-shown when paging
    /// rather than rebuilt.
    /// </summary>
    private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem>();
    /// <summary>
    /// Month being shown; only its year and month are compared or used to date new items.
    /// </summary>
    private DateTime currentDate { get; set; }
    /// <summary>
    /// File names received from GAME_POLY_UPDATE whose items still need a refresh; they wait here
    /// until their month is shown.
    /// </summary>
    private List<string> imageWillUpdate = new List<string>();

    /// <summary>
    /// Maps each picture's pic_id to its item; Dictionary.Add throws on a repeated key, so each
    /// picture may be built only once.
    /// </summary>
    private Dictionary<string, UIPaintImageItem> imageMap = new Dictionary<string, UIPaintImageItem>();
    public GameObject dailyTip;
    /// <summary>
    /// Gate for the month buttons; false while a month change is in progress and set back by
    /// DoWaitFor callbacks.
    /// </summary>
    private bool canClick = false;
    /// <summary>
    /// Sets the shown month to the current month, builds its items, subscribes to picture updates,
    /// sends any stored rest-picture statistic once, and enables paging after half a second.
    /// </summary>
    private void Awake()
    {
        currentDate = System.DateTime.Now;
        DateTime dt = System.DateTime.Now;
        DateTime GameFstday = Singleton<DataDailyChallenge>.Instance.GetStartDailyDate();
        // Days from the start date counted inclusively, e.g. a start on Jan 1 and today Mar 15
        // gives 73 + 1 = 74.
        totalday = (dt - GameFstday).Days + 1;
        mAllDailyPics = Singleton<DataManager>.Instance.GetDailyPics();
        // With the numbers above this builds indexes 59 to 73, i.e. Mar 1 to Mar 15, since 74 - 15
        // = 59.
        StartCoroutine(PreCreatePartItems(totalday - dt.Day, totalday));

        Messenger.AddListener<string>(UIControl.GAME_POLY_UPDATE, OnPolyImageUpdate);

        // The stored name is cleared after sending, so the statistic goes out only once.
        string name = Singleton<DataStatistics>.Instance.GetRestPolyName();
        if (!string.IsNullOrEmpty(name))
        {
            float imageClickTime = Singleton<DataStatistics>.Instance.GetRestPolyValue();
            UIControl.gUIControl.uiGame.SendRestPolyToUmeng(name, imageClickTime);
            Singleton<DataStatistics>.Instance.ClearRestPoly();
        }
        StartCoroutine(DoWaitFor(0.5f, () =>
        {
            canClick = true;
        }));
    }

    /// <summary>
    /// Refreshes everything that may have changed while another dialog was open: game type, pending
    /// picture updates, progress, month label, hint animation, today's item, highlight and the
    /// daily tip.
    /// </summary>
    protected override void BeforeShow()
    {
        UIControl.gUIControl.mGameType = GameType.daily;
        UpdateImageMap();
        SetProgressBar();
        currentMonthText.text = GetMonthName(currentDate.Month);
        // The hint to go to the previous month plays only when every item of this month is
        // finished and this is not the start month.
        if (IsPlayPreMonthAni())
        {
            clickPreMonthAni.Play();
            preHit.SetActive(true);
        }
        else
        {
            clickPreMonthAni.Stop();
            preHit.SetActive(false);
        }
        IsNowLevelFinish();
        ShowPaintImageGreenDate();
        if (UpdateDailyState())
        {
            dailyTip.SetActive(true);
        }
        else
        {
            dailyTip.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes queued pictures whose items belong to the shown month and drops them from the
    /// queue; names for other months or without an item stay queued for a later call.
    /// </summary>
    public void UpdateImageMap()
    {
        Debug.Log(imageWillUpdate.Count);
        if (imageWillUpdate.Count > 0)
        {
            for (int i = 0; i < imageWillUpdate.Count; ++i)
            {
                string name = imageWillUpdate[i];
                if (imageMap.ContainsKey(name))
                {
                    if (imageMap[name].dailyDate.Year == currentDate.Year)
                    {
                        if (imageMap[name].dailyDate.Month == currentDate.Month)
                        {
                            imageMap[name].StartUpdate(0);

                            imageWillUpdate.Remove(name);
                            // Steps back one place because Remove shifted the following names down
                            // into index i.
                            --i;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Builds one range of items in a single frame for the first display; startday is inclusive and
    /// endday exclusive, both clamped to the picture count.
    /// </summary>
    private IEnumerator PreCreatePartItems(int startday, int endday)
    {
        Debug.Log(startday + "::" + endday);
        mIsCreating = true;
        if (endday > mAllDailyPics.Count)
        {
            endday = mAllDailyPics.Count;
        }
        if (startday > mAllDailyPics.Count)
        {
            startday = mAllDailyPics.Count;
        }
        // Items are created from the highest index down, so the first item gets day endday -
        // startday and the last gets day 1; e.g. indexes 73 down to 59 get days 15 down to 1.
        int date = endday - startday + 1;
        for (int i = endday - 1; i >= startday; i--)
        {
            date--;
            DataDailyPics pics = mAllDailyPics[i];
            UIPaintImageItem item = UIPaintImageItem.Create(mScroll.content, pics, date, ItemClick);
            DateTime dt = new DateTime(currentDate.Year, currentDate.Month, date);
            item.SetDailyDate(dt);
            item.StartUpdate(0);
            beginIndex++;
            // Adds the item to the map and the list only after it has been created, dated and
            // refreshed.
            imageMap.Add(mAllDailyPics[i].pic_id, item);
            mPaintImageItems.Add(item);
            // On the last item, the lowest index, paging is re-enabled after 0.3 seconds.
            if (i == startday)
            {
                StartCoroutine(DoWaitFor(0.3f, () =>
                {
                    canClick = true;
                }));
            }
        }
        // mIsCreating stays true until the end of the frame in which the items were built.
        yield return new WaitForEndOfFrame();
        mIsCreating = false;

    }

    /// <summary>
    /// Builds the items of a month reached by paging; same range rules and day numbering as
    /// PreCreatePartItems, but spread over several frames.
    /// </summary>
    private IEnumerator CreatePartItems(int startday, int endday)
    {
        if (endday > mAllDailyPics.Count)
        {
            endday = mAllDailyPics.Count;
        }
        if (startday > mAllDailyPics.Count)
        {
            startday = mAllDailyPics.Count;
        }
        Debug.Log("currentDate:" + currentDate + ":GetStartDailyDate:" + Singleton<DataDailyChallenge>.Instance.GetStartDailyDate());
        mIsCreating = true;
        int date = endday - startday + 1;
        for (int i = endday - 1; i >= startday; i--)
        {
            date--;
            DataDailyPics pics = mAllDailyPics[i];
            UIPaintImageItem item = UIPaintImageItem.Create(mScroll.content, pics, date, ItemClick);
            DateTime dt = new DateTime(currentDate.Year, currentDate.Month, date);
            item.SetDailyDate(dt);
            item.StartUpdate(0);
            // Waits a frame whenever the picture index is one below a multiple of 5, e.g. 4, 9 or
            // 14, so a full month is built over several frames; the item is registered only after
            // that wait.
            if ((i + 1) % 5 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            beginIndex++;
            imageMap.Add(mAllDailyPics[i].pic_id, item);
            mPaintImageItems.Add(item);
            // When the month is complete, paging is re-enabled and the highlight is recomputed
            // over the new items.
            if (i == startday)
            {
                StartCoroutine(DoWaitFor(0.3f, () =>
                {
                    canClick = true;
                }));
                ShowPaintImageGreenDate();
            }
        }
        // A month with no pictures in the list yet builds nothing; paging is re-enabled all the
        // same.
        if (startday >= endday)
        {
            canClick = true;
        }
        yield return null;
        mIsCreating = false;
    }

    /// <summary>
    /// Counts the shown month's days whose record is 1 or more and updates the day total, the
    /// crowns and the fill amount.
    /// </summary>
    public void SetProgressBar()
    {
        currentMonthTotalDays.text = DateTime.DaysInMonth(currentDate.Year, currentDate.Month).ToString();
        DataDailyChallengeSave day = Singleton<DataDailyChallenge>.Instance.GetOneDailyChallengeData(currentDate.Year, currentDate.Month);
        int numdate = 0;
        for (int i = 0; i < day.dayRecords.Count; i++)
        {
            if (day.dayRecords[i] >= 1)
            {
                numdate++;
            }
        }
        // Crowns are nested: the 20-day check runs only with 10 or more days, the full-month check
        // only with 20 or more.
        if (numdate >= 10)
        {
            // A crown not yet recorded is logged, saved, and its animation played after both
            // clips' lengths; one already recorded is shown at once.
            if (!Singleton<DataDailyChallenge>.Instance.GetProCrownState(currentDate.Year, currentDate.Month, 0))
            {
                UmengDailyAchievement(currentDate, 10);
                Singleton<DataDailyChallenge>.Instance.SetProCrownState(currentDate.Year, currentDate.Month, 0);
                StartCoroutine(DoWaitFor(uigetCrownClip.length + levelFinishClip.length, () =>
                {
                    getCrownAni[0].Play();
                }));
            }
            else
            {
                barCrown[0].SetActive(true);
            }

            if (numdate >= 20)
            {
                if (!Singleton<DataDailyChallenge>.Instance.GetProCrownState(currentDate.Year, currentDate.Month, 1))
                {
                    UmengDailyAchievement(currentDate, 20);
                    Singleton<DataDailyChallenge>.Instance.SetProCrownState(currentDate.Year, currentDate.Month, 1);
                    StartCoroutine(DoWaitFor(uigetCrownClip.length + levelFinishClip.length, () =>
                    {
                        getCrownAni[1].Play();
                    }));
                }
                else
                {
                    barCrown[1].SetActive(true);
                }
                // The third crown needs every day of the month, e.g. 30 days in a 30-day month.
                if (numdate == DateTime.DaysInMonth(currentDate.Year, currentDate.Month))
                {
                    if (!Singleton<DataDailyChallenge>.Instance.GetProCrownState(currentDate.Year, currentDate.Month, 2))
                    {
                        UmengDailyAchievement(currentDate, 30);
                        Singleton<DataDailyChallenge>.Instance.SetProCrownState(currentDate.Year, currentDate.Month, 2);
                        StartCoroutine(DoWaitFor(uigetCrownClip.length + levelFinishClip.length, () =>
                        {
                            getCrownAni[2].Play();
                        }));
                    }
                    else
                    {
                        barCrown[2].SetActive(true);
                    }
                }
                else
                {
                    barCrown[2].SetActive(false);
                }
            }
            else
            {
                // Between 10 and 19 days only the first crown may stay visible.
                for (int i = 1; i < barCrown.Count; i++)
                {
                    barCrown[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < barCrown.Count; i++)
            {
                barCrown[i].SetActive(false);
            }
        }
        // Fraction of the month done, e.g. 15 days in a 30-day month gives 0.5.
        mProgressBar.fillAmount = (float)numdate / (float)DateTime.DaysInMonth(currentDate.Year, currentDate.Month);

    }

    /// <summary>
    /// Only queues the name; the item is refreshed by UpdateImageMap once its month is shown.
    /// </summary>
    private void OnPolyImageUpdate(string fileName)
    {
        imageWillUpdate.Add(fileName);
    }

    /// <summary>
    /// Callback given to every item: shows the loading screen, prepares the game, then sets the
    /// game dialog as the child of this one, closes this dialog and finally the loading screen.
    /// </summary>
    private void ItemClick()
    {
        UIControl.gUIControl.Loading(() =>
        {
            UIControl.gUIControl.PreStartGame(() =>
            {
                SetSonDialog(UIControl.gUIControl.uiGame);
                Close(true);
                UIControl.gUIControl.uiLoading.Close(true);
            });
        });
    }

    /// <summary>
    /// Shows the previous month; ignored while canClick is false or when the shown month and year
    /// are not past those of the start date.
    /// </summary>
    public void PreMonthClick()
    {
        if (!canClick)
        {
            return;
        }
        if (currentDate.Month <= Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Month &&
            currentDate.Year <= Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Year)
        {
            return;
        }
        UmengDailyPreOrNextMonth("pre");
        canClick = false;
        // The previous month's index range runs from days-to-its-first-day up to
        // days-to-this-month's-first-day; e.g. start Jan 1 2020 and March shown gives 31 to 60,
        // building 29 February items.
        DateTime date1 = new DateTime(currentDate.Year, currentDate.Month, 1);
        DateTime date2 = date1.AddMonths(-1);
        int index1 = 0;
        int index2 = 0;
        index1 = (date2 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
        index2 = (date1 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
        Debug.Log(index1 + "::" + index2);
        // All items are hidden first, then only those dated in the new month are shown again.
        for (int i = 0; i < mPaintImageItems.Count; i++)
        {
            mPaintImageItems[i].gameObject.SetActive(false);
        }
        currentDate = currentDate.AddMonths(-1);
        bool canCreate = true;
        for (int i = 0; i < mPaintImageItems.Count; i++)
        {
            if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
            {
                if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                {
                    mPaintImageItems[i].gameObject.SetActive(true);
                    canCreate = false;
                }

            }
            // The highlight is recomputed after the last item has been checked, so only if any
            // items exist.
            if (i == mPaintImageItems.Count - 1)
            {
                ShowPaintImageGreenDate();
            }
        }
        // No item of that month exists yet, so it is built; canClick comes back when the build
        // ends.
        if (canCreate)
        {
            StartCoroutine(CreatePartItems(index1, index2));
        }
        else
        {
            StartCoroutine(DoWaitFor(0.3f, () =>
            {
                canClick = true;
            }));
        }
        // The new month's progress and its queued refreshes are applied right away, before any
        // build has finished.
        SetProgressBar();
        UpdateImageMap();
        // The previous button stays usable only while the new month is later than the start month;
        // next is always usable after going back.
        if (currentDate.Year > Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Year ||
            (currentDate.Year == Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Year
            && currentDate.Month > Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Month))
        {
            preMonthClick.SetActive(true);
            preMonthUnClick.SetActive(false);
            nextMonthClick.SetActive(true);
            nextMonthUnClick.SetActive(false);
        }
        else
        {
            preMonthClick.SetActive(false);
            preMonthUnClick.SetActive(true);
            nextMonthClick.SetActive(true);
            nextMonthUnClick.SetActive(false);
        }
        currentMonthText.text = GetMonthName(currentDate.Month);
        if (IsPlayPreMonthAni())
        {
            clickPreMonthAni.Play();
            preHit.SetActive(true);
        }
        else
        {
            clickPreMonthAni.Stop();
            preHit.SetActive(false);
        }


    }

    /// <summary>
    /// Shows the next month; ignored while canClick is false or when the shown month and year are
    /// not below the current ones.
    /// </summary>
    public void NextMonthClick()
    {
        if (!canClick)
        {
            return;
        }
        if (currentDate.Month >= System.DateTime.Now.Month &&
            currentDate.Year >= System.DateTime.Now.Year)
        {
            return;
        }
        UmengDailyPreOrNextMonth("next");
        canClick = false;
        currentDate = currentDate.AddMonths(1);
        // The current real month is built only up to today; any other month is built whole.
        if (currentDate.Year == System.DateTime.Now.Year)
        {
            if (currentDate.Month == System.DateTime.Now.Month)
            {
                DateTime date1 = System.DateTime.Now;
                DateTime date2 = new DateTime(currentDate.Year, currentDate.Month, 1);
                int index1 = 0;
                int index2 = 0;
                index1 = (date2 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
                // Days from the start date up to now; passing index2 + 1 includes today, e.g.
                // start Jan 1 and now Mar 15 gives 59 to 74, the same range Awake builds.
                index2 = (date1 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
                Debug.Log(index1 + "::" + index2);
                for (int i = 0; i < mPaintImageItems.Count; i++)
                {
                    mPaintImageItems[i].gameObject.SetActive(false);
                }
                bool canCreate = true;
                for (int i = 0; i < mPaintImageItems.Count; i++)
                {
                    if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                    {
                        if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                        {
                            mPaintImageItems[i].gameObject.SetActive(true);
                            canCreate = false;
                        }
                    }
                    if (i == mPaintImageItems.Count - 1)
                    {
                        ShowPaintImageGreenDate();
                    }
                }
                if (canCreate)
                {
                    StartCoroutine(CreatePartItems(index1, index2 + 1));
                }
                else
                {
                    StartCoroutine(DoWaitFor(0.3f, () =>
                    {
                        canClick = true;
                    }));
                }
                preMonthClick.SetActive(true);
                preMonthUnClick.SetActive(false);
                // The current real month is the last one, so the next button is disabled.
                nextMonthClick.SetActive(false);
                nextMonthUnClick.SetActive(true);
            }
            else
            {
                // A whole earlier month of this year: from its first day up to the first day of
                // the month after it.
                DateTime date1 = new DateTime(currentDate.Year, currentDate.Month, 1);
                DateTime date2 = date1.AddMonths(1);
                int index1 = 0;
                int index2 = 0;
                index1 = (date1 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
                index2 = (date2 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
                Debug.Log(index1 + "::" + index2);
                for (int i = 0; i < mPaintImageItems.Count; i++)
                {
                    mPaintImageItems[i].gameObject.SetActive(false);
                }
                bool canCreate = true;
                for (int i = 0; i < mPaintImageItems.Count; i++)
                {
                    if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                    {
                        if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                        {
                            mPaintImageItems[i].gameObject.SetActive(true);
                            canCreate = false;
                        }
                    }
                    if (i == mPaintImageItems.Count - 1)
                    {
                        ShowPaintImageGreenDate();
                    }
                }
                if (canCreate)
                {
                    StartCoroutine(CreatePartItems(index1, index2));
                }
                else
                {
                    StartCoroutine(DoWaitFor(0.3f, () =>
                    {
                        canClick = true;
                    }));
                }
                preMonthClick.SetActive(true);
                preMonthUnClick.SetActive(false);
                nextMonthClick.SetActive(true);
                nextMonthUnClick.SetActive(false);
            }
        }
        else
        {
            // A month of an earlier year, handled as a whole month like the branch above.
            DateTime date1 = new DateTime(currentDate.Year, currentDate.Month, 1);
            DateTime date2 = date1.AddMonths(1);
            int index1 = 0;
            int index2 = 0;
            index1 = (date1 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
            index2 = (date2 - Singleton<DataDailyChallenge>.Instance.GetStartDailyDate()).Days;
            Debug.Log(index1 + "::" + index2);
            for (int i = 0; i < mPaintImageItems.Count; i++)
            {
                mPaintImageItems[i].gameObject.SetActive(false);
            }
            bool canCreate = true;
            for (int i = 0; i < mPaintImageItems.Count; i++)
            {
                if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                {
                    if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                    {
                        mPaintImageItems[i].gameObject.SetActive(true);
                        canCreate = false;
                    }
                }
                if (i == mPaintImageItems.Count - 1)
                {
                    ShowPaintImageGreenDate();
                }
            }
            if (canCreate)
            {
                StartCoroutine(CreatePartItems(index1, index2));
            }
            else
            {
                StartCoroutine(DoWaitFor(0.3f, () =>
                {
                    canClick = true;
                }));
            }
            preMonthClick.SetActive(true);
            preMonthUnClick.SetActive(false);
            nextMonthClick.SetActive(true);
            nextMonthUnClick.SetActive(false);
        }
        // Refreshes pending pictures, progress, label, hint animation and today's item for the
        // month now shown.
        UpdateImageMap();
        SetProgressBar();
        currentMonthText.text = GetMonthName(currentDate.Month);
        if (IsPlayPreMonthAni())
        {
            clickPreMonthAni.Play();
            preHit.SetActive(true);
        }
        else
        {
            clickPreMonthAni.Stop();
            preHit.SetActive(false);
        }
        IsNowLevelFinish();

    }

    /// <summary>
    /// Returns the English month name for 1 to 12 and an empty string for any other value.
    /// </summary>
    protected string GetMonthName(int monthindex)
    {
        string monthName = string.Empty;
        switch (monthindex)
        {
            case 1:
                monthName = "January";
                break;
            case 2:
                monthName = "February";
                break;
            case 3:
                monthName = "March";
                break;
            case 4:
                monthName = "April";
                break;
            case 5:
                monthName = "May";
                break;
            case 6:
                monthName = "June";
                break;
            case 7:
                monthName = "July";
                break;
            case 8:
                monthName = "August";
                break;
            case 9:
                monthName = "September";
                break;
            case 10:
                monthName = "October";
                break;
            case 11:
                monthName = "November";
                break;
            case 12:
                monthName = "December";
                break;
        }
        return monthName;
    }



    /// <summary>
    /// True only when today's daily state is 0 and today's challenge is not yet marked as played;
    /// BeforeShow uses it to show the daily tip.
    /// </summary>
    public bool UpdateDailyState()
    {
        int state = Singleton<DataDailyChallenge>.Instance.GetStateByDateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
        Debug.Log("state:" + state);
        string name = string.Empty;
        for (int i = mPaintImageItems.Count - 1; i >= 0; i--) //根据当天可以查看当天20号， 所以不一定是最后一张，可以时逆序查找
        {
            if (mPaintImageItems[i].dailyDate == System.DateTime.Now.Date)
            {
                name = mPaintImageItems[i].mDataLevelName;
            }
        }

        if (state == 0)
        {
            if (!Singleton<DataDailyChallenge>.Instance.GetStateIsPlay(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day))
            {
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Returns false as soon as any built item of the shown month is unfinished, and also for the
    /// start month; a month with no built items therefore counts as finished.
    /// </summary>
    public bool IsPlayPreMonthAni()
    {
        for (int i = 0; i < mPaintImageItems.Count; i++)
        {
            if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
            {
                if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                {
                    if (!Singleton<DataLevel>.Instance.isFinishedLevel(mPaintImageItems[i].mDataLevelName))
                    {
                        return false;
                    }
                }
            }
        }
        if (currentDate.Month == Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Month)
        {
            if (currentDate.Year == Singleton<DataDailyChallenge>.Instance.GetStartDailyDate().Year)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Only while the current real month is shown: plays the not-complete animation on today's item
    /// if unfinished, otherwise shrinks its selection images to zero and stops that animation; only
    /// the first item dated today is handled.
    /// </summary>
    public void IsNowLevelFinish()
    {
        if (currentDate.Year == System.DateTime.Now.Year)
        {
            if (currentDate.Month == System.DateTime.Now.Month)
            {
                for (int i = 0; i < mPaintImageItems.Count; i++)
                {
                    if (mPaintImageItems[i].dailyDate == System.DateTime.Now.Date)
                    {
                        if (!Singleton<DataLevel>.Instance.isFinishedLevel(mPaintImageItems[i].mDataLevelName))
                        {

                            mPaintImageItems[i].imageNoCompleteAni.Play();
                        }
                        else
                        {
                            for (int j = 0; j < mPaintImageItems[i].dateSelectAniImg.Length; j++)
                            {
                                mPaintImageItems[i].dateSelectAniImg[j].transform.localScale = Vector3.zero;
                            }
                            mPaintImageItems[i].imageNoCompleteAni.Stop();
                        }
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Scans items in list order, turning off the highlight on each one until it reaches the first
    /// unfinished item of the shown month, which it highlights before returning; items later in the
    /// list keep their previous state.
    /// </summary>
    public void ShowPaintImageGreenDate()
    {
        if (currentDate.Year == System.DateTime.Now.Year)
        {
            if (currentDate.Month == System.DateTime.Now.Month)
            {
                //从今天往回走，顺序查看那些没通关
                for (int day = System.DateTime.Now.Day; day > 0; day--)
                {
                    // A month's items are listed from its latest day down, so the first unfinished
                    // match is the latest unfinished day of that month.
                    for (int i = 0; i < mPaintImageItems.Count; i++)
                    {
                        if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                        {
                            if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                            {
                                if (!Singleton<DataLevel>.Instance.isFinishedLevel(mPaintImageItems[i].mDataLevelName))
                                {
                                    mPaintImageItems[i].gDailyBGToday.SetActive(true);
                                    return;
                                }
                            }
                        }
                        mPaintImageItems[i].gDailyBGToday.SetActive(false);
                    }
                }
            }
            else
            {
                // An earlier month of this year; the same scan as above.
                for (int day = DateTime.DaysInMonth(currentDate.Year, currentDate.Month); day > 0; day--)
                {
                    for (int i = 0; i < mPaintImageItems.Count; i++)
                    {
                        if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                        {
                            if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                            {
                                if (!Singleton<DataLevel>.Instance.isFinishedLevel(mPaintImageItems[i].mDataLevelName))
                                {
                                    mPaintImageItems[i].gDailyBGToday.SetActive(true);
                                    return;
                                }
                            }
                        }
                        mPaintImageItems[i].gDailyBGToday.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // A month of another year; the same scan as above.
            for (int day = DateTime.DaysInMonth(currentDate.Year, currentDate.Month); day > 0; day--)
            {
                for (int i = 0; i < mPaintImageItems.Count; i++)
                {
                    if (mPaintImageItems[i].dailyDate.Year == currentDate.Year)
                    {
                        if (mPaintImageItems[i].dailyDate.Month == currentDate.Month)
                        {
                            if (!Singleton<DataLevel>.Instance.isFinishedLevel(mPaintImageItems[i].mDataLevelName))
                            {
                                mPaintImageItems[i].gDailyBGToday.SetActive(true);
                                return;
                            }
                        }
                    }
                    mPaintImageItems[i].gDailyBGToday.SetActive(false);
                }
            }
        }


    }

    /// <summary>
    /// Library, My Works and Options all leave daily mode by setting the game type back to normal,
    /// whereas BeforeShow sets it to daily.
    /// </summary>
    public void ShowLibrary()
    {
        JumpTo(UIControl.gUIControl.uiLibrary);
        UIControl.gUIControl.mGameType = GameType.normal;
    }

    public void ShowMyWorks()
    {
        JumpTo(UIControl.gUIControl.uiMyWorks);
        UIControl.gUIControl.mGameType = GameType.normal;
    }

    public void ShowOption()
    {
        JumpTo(UIControl.gUIControl.uiOption);
        UIControl.gUIControl.mGameType = GameType.normal;
    }

    public override void DoClose()
    {

    }

    /// <summary>
    /// Runs the callback after the given time in seconds, measured with WaitForSeconds; a null
    /// callback is skipped.
    /// </summary>
    public IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);
        if (cb != null)
        {
            cb();
        }
    }

    public void UmengClickDailyTimes()
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("daily_click");
    }
    public void UmengDailyImageID(string id)
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("daily_image_id", id);
    }

    /// <summary>
    /// Logs a crown with a value such as "2020-3:10" for year, month and day threshold.
    /// </summary>
    public void UmengDailyAchievement(DateTime date, int achId)
    {
        string value = date.Year.ToString() + "-" + date.Month.ToString() + ":" + achId.ToString();
        Singleton<AdSdk>.Instance.UmengOnEvent("daily_achievement", value);
    }

    /// <summary>
    /// Sends "true" when the date is in the current year and month and "false" otherwise; the day
    /// is not compared.
    /// </summary>
    public void UmengDailyIsImageToday(DateTime date)
    {
        string value = "false";
        if (date.Year == System.DateTime.Now.Year)
        {
            if (date.Month == System.DateTime.Now.Month)
            {
                value = "true";
            }
            else
            {
                value = "false";
            }
        }
        else
        {
            value = "false";
        }
        Singleton<AdSdk>.Instance.UmengOnEvent("daily_image_is_today", value);
    }

    /// <summary>
    /// Logs a month change with the given direction, "pre" or "next".
    /// </summary>
    public void UmengDailyPreOrNextMonth(string str)
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("daily_pre_next", str);
    }
}
