/*
 * Runs the in-game coloring screen: the top and bottom toolbars, the hint, number, music and zoom
 * toggles, the bottom strip of shape buttons, and the finish and exit sequences. Game events
 * arrive through Messenger listeners registered in Awake, and most board work is handed to
 * UIControl.gUIControl and its uiBoard. AfterShow resets the toolbars for the current level, plays
 * the enter animation and then starts a hint on the first unpainted shape. ExitGame plays the exit
 * animation, has the board take a screenshot, and then closes the screen. An idle timer coroutine
 * shows a use-hint tip after a delay that doubles each time it fires by itself and goes back to 8
 * seconds on any other reset.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGame : UIDialog
{
    [SerializeField]
    private RectTransform mBar;

    [SerializeField]
    private GameObject mTools;

    [SerializeField]
    private GameObject mPolyBarBg;

    [SerializeField]
    private RectTransform mTop;

    [SerializeField]
    private GameObject mTopNormal;

    [SerializeField]
    private GameObject mTopComplete;

    [SerializeField]
    private GameObject mBottomNormal;

    [SerializeField]
    private GameObject mBottomComplete;

    [SerializeField]
    private GameObject mSaveButton;

    [SerializeField] private GameObject mHintItem;

    [SerializeField] private GameObject mHintOn;

    [SerializeField] private GameObject mHintOff;

    [SerializeField] private Text mHintNumber;

    [SerializeField] private GameObject mHintAdd;

    [SerializeField] private GameObject mHintCounter;

    [SerializeField] private GameObject mNumberItem;

    [SerializeField] private GameObject mNumberOn;

    [SerializeField] private GameObject mNumberOff;

    [SerializeField] private GameObject mMusicOn;

    [SerializeField] private GameObject mMusicOff;

    [SerializeField] private GameObject mZoomItem;

    [SerializeField] private GameObject mZoomIn;

    [SerializeField] private GameObject mZoomOut;

    [SerializeField] private GameObject mFinishEffect;

    [SerializeField] private GameObject mWaterMask;

    [SerializeField] private GameObject mHintTips;

    [SerializeField] private GameObject mNumberTips;

    [SerializeField] private GameObject mMusicTips;

    [SerializeField] private GameObject mUseHintTips;
    
    /// <summary>
    /// These Animation fields are filled in Awake by SetAnimation from the matching GameObjects and
    /// stay null until then.
    /// </summary>
    private Animation animTopNormal;

    private Animation animTopComplete;

    private Animation animBottomNormal;

    private Animation animBottomComplete;

    private Animation animWaterMask;

    private Animation animHintTips;

    private Animation animNumberTips;

    private Animation animMusicTips;

    private Animation animUseHintTips;

    /// <summary>
    /// This is the horizontal strip of shape buttons; ResetUI scrolls it to its left end and
    /// IsPolyScrolling reads its velocity.
    /// </summary>
    public ScrollRect mScrollRect;

    private const string ALBUM_NAME = "album";

    /// <summary>
    /// Side length of the square that SetIntoScrollRect draws each strip shape into.
    /// </summary>
    public float polySize = 100f;

    public bool isHintOn { get; private set; }

    public bool isNumberOn { get; set; }

    public bool isMusicOn { get; private set; }

    public bool isZoomOut { get; private set; }

    /// <summary>
    /// Seconds the idle timer waits before showing the use-hint tip. It doubles after each
    /// automatic showing (8, 16, 32...) and is set back to 8 on a manual reset.
    /// </summary>
    private float leftTimeForHint = 8f;

    public UIPolyButton curPolyButton { get; set; }

    /// <summary>
    /// Holds one entry per shape built by ShowBottomPoly, hidden painted ones included; Recycle
    /// empties it and GetRestPoly uses its count as the total.
    /// </summary>
    public List<UIPolyButton> polyButtons = new List<UIPolyButton>();

    /// <summary>
    /// Kept so ReadyForTakePhoto can stop the enter-animation coroutine started on finish.
    /// </summary>
    private Coroutine finishedCoroutine;

    /// <summary>
    /// The running idle-timer coroutine; StopWaitForHintTips stops it and clears this field before
    /// a new one is stored.
    /// </summary>
    private Coroutine waitForHintCoroutine;

    /// <summary>
    /// Set when the finish sequence schedules an interstitial, so AfterClose does not show a second
    /// one; AfterShow clears it for each new game.
    /// </summary>
    private bool finishAdShowed = false;

    #region Initialization

    /// <summary>
    /// The saved music setting, read in AfterShow before ResetUI uses it to set the music toggle.
    /// </summary>
    private bool systemMusicOn;

    /// <summary>
    /// Listeners are added here and never removed, so this screen is expected to stay alive
    /// across games.
    /// </summary>
    private void Awake()
    {
        Messenger.AddListener<int>(ItemsManager.HINT_CHANGED, OnHintChanged);
        Messenger.AddListener(UIControl.GAME_HINT_SCALE_END, OnHintScaleEnd);
        Messenger.AddListener (UIControl.GAME_FINISHED, OnGameFinished);
        Messenger.AddListener(UIControl.GAME_FINISH_ANIM_END, ShowWaterMask);

        SetAnimation();
    }

    protected override void AfterShow()
    {
        finishAdShowed = false;
        DataStatistics.Instance.StartGame();
        UIControl.gUIControl.beginRenderLine = true;
        UIControl.gUIControl.uiBoard.glLineRenderer.isDraw = true;
        UIControl.gUIControl.ResetCamera();

        // This read must come before ResetUI below, which sets the music icons from it.
        systemMusicOn = DataSetting.Instance.GetMusic();

        // Only non-VIP players on an unfinished level get a banner, and the top bar is moved down
        // 80 units to make room for it.
        if (!IAPManager.Instance.IsVIP() && !UIControl.gUIControl.IsLevelFinished())
        {
            AdSdk.Instance.ShowBanner();
            StartCoroutine(SetTopPos(-80f));
        }

        ResetUI();
        ResetHintTipsWaitTime();

        // PlayGameEnterAnim runs this callback only on its unfinished branch, so a finished level
        // never gets the first hint, the entry event or the guide.
        StartCoroutine(PlayGameEnterAnim(delegate
        {
            StartCoroutine(FindFirstUnPainted(0.2f));
            if (!UIControl.gUIControl.IsLevelFinished())
            {
                AdSdk.Instance.UmengOnEvent("picture_enter", UIControl.gUIControl.mCurrentDataLevel.fileName);
                if (DataStatistics.Instance.IsFirstPlay())
                    UIControl.gUIControl.ShowGuide();
            }
        }));
    }

    protected override void AfterClose()
    {
        // Skipped when the finish sequence already scheduled an interstitial; the banner is hidden
        // in every case.
        if (!IAPManager.Instance.IsVIP() && !finishAdShowed)
        {
            var showTypes = new List<string> {"fb"};
            AdSdk.Instance.ShowSmartInterstitial(DataStatistics.Instance.playTimes, showTypes);
        }
        AdSdk.Instance.HideBanner();
    }

    /// <summary>
    /// Each of these GameObjects needs an Animation component, or GetComponent leaves the matching
    /// field null.
    /// </summary>
    private void SetAnimation()
    {
        animTopNormal = mTopNormal.GetComponent<Animation>();
        animTopComplete = mTopComplete.GetComponent<Animation>();
        animBottomNormal = mBottomNormal.GetComponent<Animation>();
        animBottomComplete = mBottomComplete.GetComponent<Animation>();
        animWaterMask = mWaterMask.GetComponent<Animation>();
        animHintTips = mHintTips.GetComponent<Animation>();
        animNumberTips = mNumberTips.GetComponent<Animation>();
        animMusicTips = mMusicTips.GetComponent<Animation>();
        animUseHintTips = mUseHintTips.GetComponent<Animation>();
    }

    #endregion

    #region toolbar display

    /// <summary>
    /// Hides every tip and finish-only item first. A finished level then hides the tools and the
    /// normal bars. An unfinished level restores every toggle: hint off, numbers on, music from the
    /// saved setting, and the zoom icon back to its start.
    /// </summary>
    public void ResetUI()
    {
        mWaterMask.SetActive(false);
        mSaveButton.SetActive(false);
        mTopComplete.SetActive(false);
        mBottomComplete.SetActive(false);
        mFinishEffect.SetActive(false);
        mNumberTips.SetActive(false);
        mMusicTips.SetActive(false);
        mHintTips.SetActive(false);
        mUseHintTips.SetActive(false);

        if (UIControl.gUIControl.IsLevelFinished())
        {
            mTools.SetActive(false);
            mPolyBarBg.SetActive(false);

            mTopNormal.SetActive(false);
            mBottomNormal.SetActive(false);
        }
        else
        {
            mTopNormal.SetActive(true);
            mTopComplete.SetActive(false);
            mBottomNormal.SetActive(true);
            mBottomComplete.SetActive(false);
            mTools.SetActive(true);
            mPolyBarBg.SetActive(true);

            if (ItemsManager.Instance.hintEnabled)
            {
                mHintItem.SetActive(true);
                ItemsGameSaver itemsGameSaver = ItemsManager.Instance.GetData();
                mHintOn.SetActive(false);
                mHintOff.SetActive(true);
                // With hints left, the counter badge shows the number; at zero the add badge
                // replaces it.
                if (itemsGameSaver.hintCount > 0)
                {
                    mHintCounter.SetActive(true);
                    mHintAdd.SetActive(false);
                    mHintNumber.text = itemsGameSaver.hintCount.ToString();
                }
                else
                {
                    mHintCounter.SetActive(false);
                    mHintAdd.SetActive(true);
                }
            }
            else
            {
                mHintItem.SetActive(false);
            }
            isHintOn = false;

            mNumberOn.SetActive(true);
            mNumberOff.SetActive(false);
            isNumberOn = true;

            mMusicOn.SetActive(systemMusicOn);
            mMusicOff.SetActive(!systemMusicOn);
            isMusicOn = systemMusicOn;

            mZoomOut.SetActive(false);
            mZoomIn.SetActive(true);
            isZoomOut = false;
            
            // An x of 0 puts the strip at its left end, and a y of 0.5 is the vertical middle.
            mScrollRect.normalizedPosition = new Vector2(0, 0.5f);
        }
    }

    /// <summary>
    /// Walks the board's shapes in list order and starts a hint on the first one the level has not
    /// painted. If every shape is painted, nothing happens.
    /// </summary>
    private IEnumerator FindFirstUnPainted(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        var polyList = UIControl.gUIControl.uiBoard.GetPolyList();
        foreach (var poly in polyList)
        {
            if (!UIControl.gUIControl.mCurrentDataLevel.isPainted(poly.index))
            {
                StartCoroutine(UIControl.gUIControl.uiBoard.StartGameHint(poly, true));
                break;
            }
        }

    }

    /// <summary>
    /// Called both on show and on finish. A finished level resets the top offset to 0, hides the
    /// banner and swaps the normal bars for the complete bottom bar. Otherwise the normal bars are
    /// shown and the bottom bar's show animation receives the callback.
    /// </summary>
    private IEnumerator PlayGameEnterAnim(Callback gameStartCallback = null)
    {
        if (UIControl.gUIControl.IsLevelFinished())
        {
            StartCoroutine(SetTopPos(0));
            AdSdk.Instance.HideBanner();
            PlayHideAnimation(animTopNormal);
            PlayHideAnimation(animBottomNormal);

            mBottomComplete.SetActive(true);
            PlayShowAnimation(animBottomComplete);
        }
        else
        {
            PlayShowAnimation(animTopNormal);
            PlayShowAnimation(animBottomNormal, gameStartCallback);
        }

        yield return null;
    }

    /// <summary>
    /// The callback goes to the bottom bar's hide animation; which bar that is depends on whether
    /// the level is finished.
    /// </summary>
    private void PlayGameExitAnim(Callback callback = null)
    {
        if (UIControl.gUIControl.IsLevelFinished())
        {
            PlayHideAnimation(animTopComplete);
            PlayHideAnimation(animBottomComplete, callback);
        }
        else
        {
            PlayHideAnimation(animTopNormal);
            PlayHideAnimation(animBottomNormal, callback);
        }
    }

    /// <summary>
    /// The tip hides after 5 seconds, while WaitForUseHintTips waits only 4 seconds before
    /// restarting the timer.
    /// </summary>
    public void ShowUseHintTips()
    {
        mUseHintTips.SetActive(true);
        PlayShowAnimation(animUseHintTips);
        StartCoroutine(DoWaitFor(5f, delegate
        {
            PlayHideAnimation(animUseHintTips);
            mUseHintTips.SetActive(false);
        }));
    }

    #endregion

    #region button callback

    /// <summary>
    /// force is empty for a button press, or "on"/"off" when called from code. Any non-empty force
    /// skips the zero-count check, which would otherwise open the hint fetch dialog. Turning hint
    /// mode off restarts the idle tip timer; turning it on shows the hint tip for 2 seconds and
    /// stops the idle timer.
    /// </summary>
    public void ToggleHint(string force="")
    {
        ItemsGameSaver itemsGameSaver = ItemsManager.Instance.GetData();
        if (itemsGameSaver.hintCount <= 0 && string.IsNullOrEmpty(force))
        {
            ItemsManager.Instance.hint.showFetch();
        }
        else
        {
            // "off" always takes this branch, whatever the current state.
            if (mHintOn.activeSelf || force == "off")
            {
                mHintOn.SetActive(false);
                mHintOff.SetActive(true);
                isHintOn = false;
                mHintTips.SetActive(false);
                ResetHintTipsWaitTime();
            }
            else if (!mHintOn.activeSelf || force == "on")
            {
                mHintOn.SetActive(true);
                mHintOff.SetActive(false);
                isHintOn = true;
                mUseHintTips.SetActive(false);

                mHintTips.SetActive(true);
                PlayShowAnimation(animHintTips);
                StartCoroutine(DoWaitFor(2f, delegate
                {
                    PlayHideAnimation(animHintTips);
                    mHintTips.SetActive(false);
                }));

                StopWaitForHintTips();
            }
        }
    }

    /// <summary>
    /// The current state is read from mNumberOn's active flag, and the new isNumberOn is then
    /// pushed to every shape on the board.
    /// </summary>
    public void ToggleNumber()
    {
        if (mNumberOn.activeSelf)
        {
            mNumberOn.SetActive(false);
            mNumberOff.SetActive(true);
            isNumberOn = false;
            mNumberTips.SetActive(false);

            AdSdk.Instance.UmengOnEvent("item_number_off", UIControl.gUIControl.mCurrentDataLevel.fileName);
        }
        else
        {
            mNumberOn.SetActive(true);
            mNumberOff.SetActive(false);
            isNumberOn = true;
            mNumberTips.SetActive(true);
            PlayShowAnimation(animNumberTips);
            StartCoroutine(DoWaitFor(2f, delegate
            {
                PlayHideAnimation(animNumberTips);
                mNumberTips.SetActive(false);
            }));
            AdSdk.Instance.UmengOnEvent("item_number_on", UIControl.gUIControl.mCurrentDataLevel.fileName);
        }

        UIControl.gUIControl.uiBoard.ActiveAllNumber(isNumberOn);
    }

    /// <summary>
    /// An active mZoomOut means isZoomOut is true, so this branch calls ZoomOut, which clears the
    /// flag again.
    /// </summary>
    public void ToggleZoom()
    {
        if (mZoomOut.activeSelf)
        {
            ZoomOut();
        }
        else
        {
            ZoomIn();
        }
        AdSdk.Instance.UmengOnEvent("item_zoom", UIControl.gUIControl.mCurrentDataLevel.fileName);
    }

    public void ToggleSound()
    {
        if (mMusicOn.activeSelf)
        {
            mMusicOn.SetActive(false);
            mMusicOff.SetActive(true);
            isMusicOn = false;
            mMusicTips.SetActive(false);
            AdSdk.Instance.UmengOnEvent("item_music_off", UIControl.gUIControl.mCurrentDataLevel.fileName);
        }
        else
        {
            mMusicOn.SetActive(true);
            mMusicOff.SetActive(false);
            isMusicOn = true;
            mMusicTips.SetActive(true);
            PlayShowAnimation(animMusicTips);
            StartCoroutine(DoWaitFor(2f, delegate
            {
                PlayHideAnimation(animMusicTips);
                mMusicTips.SetActive(false);
            }));
            AdSdk.Instance.UmengOnEvent("item_music_on", UIControl.gUIControl.mCurrentDataLevel.fileName);
        }
        DataSetting.Instance.SetMusic(isMusicOn);
    }

    /// <summary>
    /// Clears isZoomOut and recentres the board's shape parent.
    /// </summary>
    public void ZoomOut()
    {
        mZoomOut.SetActive(false);
        mZoomIn.SetActive(true);
        isZoomOut = false;
        StartCoroutine(UIControl.gUIControl.uiBoard.CenterPolyParent(1));
    }

    /// <summary>
    /// Sets isZoomOut and zooms the board to its minMatchScale.
    /// </summary>
    public void ZoomIn()
    {
        mZoomOut.SetActive(true);
        mZoomIn.SetActive(false);
        isZoomOut = true;
        StartCoroutine(UIControl.gUIControl.uiBoard.ZoomPoly(UIControl.gUIControl.uiBoard.minMatchScale, 0.2f, false, null));
    }

    /// <summary>
    /// Updates only the icons and isZoomOut; the board itself is not moved.
    /// </summary>
    public void SetZoom(bool zoomOut = true)
    {
        if (zoomOut)
        {
            mZoomOut.SetActive(true);
            mZoomIn.SetActive(false);
            isZoomOut = true;
        }
        else
        {
            mZoomOut.SetActive(false);
            mZoomIn.SetActive(true);
            isZoomOut = false;
        }
    }

    public void HideTools()
    {
        mTools.SetActive(false);
        mPolyBarBg.SetActive(false);

        mWaterMask.SetActive(false);
        mSaveButton.SetActive(false);
    }

    /// <summary>
    /// ScreenShot runs as a coroutine so it can wait for the end of the frame before reading
    /// pixels.
    /// </summary>
    public void SavePhoto()
    {
        StartCoroutine(ScreenShot());
        AdSdk.Instance.UmengOnEvent("picture_save", UIControl.gUIControl.mCurrentDataLevel.fileName);
    }

    /// <summary>
    /// Stops the board's finish animation and the stored finish coroutine before the capture.
    /// </summary>
    public void ReadyForTakePhoto()
    {
        UIControl.gUIControl.uiBoard.StopFinishedAnim();
        if (finishedCoroutine != null)
        {
            StopCoroutine(finishedCoroutine);
            finishedCoroutine = null;
        }
    }
    #endregion

    #region after finish

    /// <summary>
    /// The effect object must carry a ParticleSystem; the fire sound plays alongside it.
    /// </summary>
    public void ShowFinishEffect()
    {
        mFinishEffect.SetActive(true);
        ParticleSystem particle = mFinishEffect.GetComponent<ParticleSystem>();
        particle.Play();
        AudioSourcePool.Instance.PlaySound(UIControl.SOUND_FIRE);
    }

    #endregion

    #region action

    /// <summary>
    /// Responds to GAME_HINT_SCALE_END; with no selected button it does nothing.
    /// </summary>
    public void OnHintScaleEnd()
    {
        if (curPolyButton != null)
        {
            curPolyButton.SetMatchArea();
        }
    }

    /// <summary>
    /// At zero hints, hint mode is also turned off and the idle tip timer restarts, so a used-up
    /// hint cannot stay active.
    /// </summary>
    public void OnHintChanged(int count)
    {
        if (count > 0)
        {
            mHintCounter.SetActive(true);
            mHintAdd.SetActive(false);
        }
        else
        {
            mHintOn.SetActive(false);
            mHintOff.SetActive(true);
            isHintOn = false;
            ResetHintTipsWaitTime();

            mHintCounter.SetActive(false);
            mHintAdd.SetActive(true);
        }
        // The text is updated in both cases, so it reads 0 when the add badge is showing.
        mHintNumber.text = count.ToString();
    }

    /// <summary>
    /// Responds to GAME_FINISHED. It replays the enter animation, which now takes its finished
    /// branch, and stores the coroutine for ReadyForTakePhoto. A daily game records the win for the
    /// selected date and then resets selectedDate to a fixed value.
    /// </summary>
    public void OnGameFinished()
    {
        finishedCoroutine = StartCoroutine(PlayGameEnterAnim());
        if (UIControl.gUIControl.mGameType == Define.GameType.daily)
        {
            DataDailyChallenge.Instance.SetDailyWin(DataDailyChallenge.Instance.selectedDate);
            DataDailyChallenge.Instance.selectedDate = new System.DateTime(1970, 1, 1);
        }
    }

    /// <summary>
    /// Responds to GAME_FINISH_ANIM_END. The watermark animates in; 1.2 seconds later the save
    /// button and the complete top bar appear, and for non-VIP players an interstitial follows 0.2
    /// seconds after that. finishAdShowed is set when the ad is scheduled, not when it plays.
    /// </summary>
    public void ShowWaterMask()
    {
        mWaterMask.SetActive(true);
        PlayShowAnimation(animWaterMask);
        StartCoroutine(DoWaitFor(1.2f, delegate
        {
            mSaveButton.SetActive(true);
            mTopComplete.SetActive(true);
            PlayShowAnimation(animTopComplete);

            if (!IAPManager.Instance.IsVIP())
            {
                StartCoroutine(DoWaitFor(0.2f, delegate
                {
                    AdSdk.Instance.ShowSmartInterstitial(DataStatistics.Instance.playTimes);
                }));
                finishAdShowed = true;
            }
        }));
    }

    public bool IsPolyScrolling()
    {
        // Counts as scrolling when the horizontal speed is at least 50 units per second in either
        // direction.
        return Mathf.Abs(mScrollRect.velocity.x) >= 50;
    }

    #endregion

    #region self

    /// <summary>
    /// Waits until the end of the frame before moving the top bar; -80 leaves room for the banner,
    /// and 0 is used on finish.
    /// </summary>
    private IEnumerator SetTopPos(float y=-80)
    {
        yield return new WaitForEndOfFrame();
        Vector2 pos = mTop.anchoredPosition;
        pos.y = y;
        mTop.anchoredPosition = pos;
    }

    /// <summary>
    /// Captures a centred square as wide as the screen. For a 1080x1920 screen, beginY is
    /// (1920-1080)/2 = 420, so the rect is 1080x1080 starting at y 420.
    /// </summary>
    private IEnumerator ScreenShot()
    {
        ReadyForTakePhoto();
        yield return new WaitForEndOfFrame();

        float beginY = Mathf.Abs(UnityEngine.Screen.height - UnityEngine.Screen.width) / 2f;

        Rect rect = new Rect(0, beginY, Screen.width*1.0f, Screen.width*1.0f);

        Texture2D screenShot = new Texture2D((int) rect.width, (int) rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        var now = System.DateTime.Now;
        // The name is built from the local time parts, with no zero padding.
        string fileName = string.Format("camera_image{0}{1}{2}{3}{4}{5}.png", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

        // On Android, when permission must be requested, hasPermission stays false and the request
        // callbacks show the save tip themselves, so the tip is shown only once.
        bool hasPermission = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidPermission p = AndroidPermission.WRITE_EXTERNAL_STORAGE;
            if (UniAndroidPermission.IsPermitted (p))
            {
                NativeGallery.SaveImageToGallery(screenShot.EncodeToPNG(), ALBUM_NAME, fileName);
                hasPermission = true;
            }
            else
            {
                UniAndroidPermission.RequestPermission(p, () =>
                {
                    AdSdk.Instance.UmengOnEvent("permission_accept", "WRITE_EXTERNAL_STORAGE");
                    NativeGallery.SaveImageToGallery(screenShot.EncodeToPNG(), ALBUM_NAME, fileName);
                    UIControl.gUIControl.ShowTipSave(true);
                },() =>
                {
                    AdSdk.Instance.UmengOnEvent("permission_reject", "WRITE_EXTERNAL_STORAGE");                    
                    UIControl.gUIControl.ShowTipSave(false);
                });
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS, the permission returned by the save call decides whether the success tip is
            // shown.
            NativeGallery.Permission per = NativeGallery.SaveImageToGallery(screenShot.EncodeToPNG(), ALBUM_NAME, fileName);
            if (per == NativeGallery.Permission.Granted)
            {
                hasPermission = true;
            }
            else
            {
                hasPermission = false;
            }
        }
        else
        {
            NativeGallery.SaveImageToGallery(screenShot.EncodeToPNG(), ALBUM_NAME, fileName);
            hasPermission = true;
        }
        Debug.Log("polyart: save photo" + fileName);

        if (hasPermission)
        {
            UIControl.gUIControl.ShowTipSave(true);
        }
    }

    /// <summary>
    /// Destroys each button, and its dummy shape when it has one, then empties the list so
    /// ShowBottomPoly can rebuild it.
    /// </summary>
    public void Recycle()
    {
        foreach (var polyButton in polyButtons)
        {
            if (polyButton.dummyPoly)
            { 
                Destroy(polyButton.dummyPoly.gameObject);
            }

            Destroy(polyButton.gameObject);
        }
        polyButtons.Clear();
    }

    //display tasks at bottom in a scrollview
    public IEnumerator ShowBottomPoly(List<UIPoly> polyList)
    {
        // The bar is 200 units wide per shape, so 30 shapes give a width of 6000.
        mBar.sizeDelta = new Vector2(200 * polyList.Count, 200);

        for (int i = 0; i < polyList.Count; i++)
        {
            // Yields before items 0, 100, 200 and so on, spreading a long list over several
            // frames.
            if (i % 100 == 0)
            {
                yield return new WaitForEndOfFrame();

            }

            UIPolyButton button = UIPolyButton.Create(mBar);
            var origin = polyList[i];
            // Each button gets its own shape built from the board shape's path, colour and index,
            // with a number and without GL drawing.
            UIPoly poly = UIPoly.Create(button.mPolyParent, origin.stringPath, origin.svgColor, origin.index, hasNumber:true, useGL:false);
            button.SetPoly(poly);
            SetIntoScrollRect(poly);

            button.SetButtonScale();
            polyButtons.Add(button);

            // Painted shapes still get a button, but it is hidden, so polyButtons keeps one entry
            // per shape.
            if (UIControl.gUIControl.mCurrentDataLevel.isPainted(polyList[i].index))
                button.gameObject.SetActive (false);
        }
        yield return null;
    }

    /// <summary>
    /// Moves the shape to the poly2 layer, fits it into a polySize square, hides its number and
    /// outlines it in a colour 0.2 darker per channel, clamped at 0. For example, (0.1, 0.5, 0.9)
    /// becomes (0, 0.3, 0.7).
    /// </summary>
    public void SetIntoScrollRect(UIPoly poly)
    {
        Vector2 size = new Vector2(polySize, polySize);
        Color lineColor = new Color(Mathf.Max(0f, poly.svgColor.r - 0.2f), Mathf.Max(0f, poly.svgColor.g - 0.2f), Mathf.Max(0f, poly.svgColor.b - 0.2f));

        poly.ChangeLayer(Define.PolyLayer.poly2);
        poly.DrawInSize(size);
        poly.ActiveNumber(false);
        poly.ChangeLine(lineColor, 2f, -1);
    }

    /// <summary>
    /// Returns the unpainted fraction of polyButtons; 30 unpainted out of 40 gives 0.75.
    /// </summary>
    public float GetRestPoly()
    {
        float left = 0;
        for (int i = 0; i < polyButtons.Count; i++)
        {
            if (!UIControl.gUIControl.mCurrentDataLevel.isPainted(polyButtons[i].mPoly.index))
            {
                left++;
            }
        }

        return left / polyButtons.Count;
    }

    /// <summary>
    /// rest is the unpainted fraction, so the event names bucket the painted share. An unpainted
    /// 0.75 means 25% painted and falls into poly_painted_20_50, and anything below 0.05 reports
    /// poly_painted_95_99.
    /// </summary>
    public void SendRestPolyToUmeng(string name,float rest)
    {
        if (rest >= 0.95f)
        {
            AdSdk.Instance.UmengOnEvent("poly_painted_0_5", name);
        } else if (rest >= 0.8f)
        {
            AdSdk.Instance.UmengOnEvent("poly_painted_5_20", name);
        } else if (rest >= 0.5f)
        {
            AdSdk.Instance.UmengOnEvent("poly_painted_20_50", name);

        } else if (rest >= 0.05)
        {
            AdSdk.Instance.UmengOnEvent("poly_painted_50_95", name);
        }
        else
        {
            AdSdk.Instance.UmengOnEvent("poly_painted_95_99", name);
        }
    }

    /// <summary>
    /// Progress is reported only for an unfinished level. Line rendering is turned off before the
    /// board screenshot, and UIControl's exit and Close run only inside the screenshot callback,
    /// after the exit animation ends.
    /// </summary>
    public void ExitGame()
    {
        if (!UIControl.gUIControl.IsLevelFinished())
        {
            float rest = GetRestPoly();
            SendRestPolyToUmeng(UIControl.gUIControl.mCurrentDataLevel.fileName, rest);
        }
        DataStatistics.Instance.ClearRestPoly();        

        StopWaitForHintTips();

        UIControl.gUIControl.uiBoard.StopHint();
        PlayGameExitAnim(delegate
        {
            UIControl.gUIControl.beginRenderLine = false;
            UIControl.gUIControl.uiBoard.glLineRenderer.isDraw = false;
            StartCoroutine(UIControl.gUIControl.uiBoard.TakeScreenshot(delegate
            {
                UIControl.gUIControl.ExitGame();
                Close(true);
            }));
        });
    }

    #endregion

    /// <summary>
    /// With the defaults, the tip first appears after 8 seconds; 4 seconds later the timer restarts
    /// with the delay doubled to 16.
    /// </summary>
    private IEnumerator WaitForUseHintTips()
    {
        yield return new WaitForSeconds(leftTimeForHint);

        ShowUseHintTips();

        yield return new WaitForSeconds(4);

        ResetHintTipsWaitTime(true);
    }

    private void StopWaitForHintTips()
    {
        if (waitForHintCoroutine != null)
        {
            StopCoroutine(waitForHintCoroutine);
            waitForHintCoroutine = null;
        }
    }

    /// <summary>
    /// Always stops the running timer, but starts a new one only while hint mode is off.
    /// </summary>
    public void ResetHintTipsWaitTime(bool isAuto = false)
    {
        if (isAuto)
        {
            leftTimeForHint *= 2;
        }
        else
        {
            leftTimeForHint = 8f;
        }

        StopWaitForHintTips();
        if (isHintOn) return;
        
        waitForHintCoroutine = StartCoroutine(WaitForUseHintTips());
    }

    #region some delayed functions may be destroyed at any time

    /// <summary>
    /// Coroutines stop with this object, so cb may never run if the screen is deactivated or
    /// destroyed first.
    /// </summary>
    public IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);

        if (cb != null) cb();
    }

    #endregion

    /// <summary>
    /// The body is empty, so DoClose does nothing for this screen; ExitGame closes it through
    /// Close(true).
    /// </summary>
    public override void DoClose()
    {
    }
}
