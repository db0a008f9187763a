/*
 * Drives the whole game through the Play, Engine and Commands helpers and checks how the paid and
 * ad features behave, from locked pictures and the subscription store to banners, interstitials,
 * in-house ads, the reward board, share rewards and the consent dialog. Each test starts the game
 * itself. Global state such as reachability, platform, culture or installed packages is changed
 * only inside try/finally, and the finally block puts back the defaults the other tests rely on.
 * Log captures console output so a test can assert on what the game printed. Offline combines that
 * capture with an unreachable network for the length of one start or restart.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Locked pictures, the store, ads, in-house ads, the reward board, sharing and consent.
/// </summary>
public class MoneyTests
{
    // What the game logs while run runs.
    static string Log(Action run)
    {
        // Console.Out is swapped for a StringWriter, so every console write made while run
        // executes ends up in the returned string; the old writer is kept so it can be put back.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            // Restoring the writer in finally means a failing assertion or exception inside run
            // never leaves later tests writing into a discarded log.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    // Starts or restarts the game with the device offline.
    static string Offline(Action start)
    {
        // Reachability is global static state, so it is set before the start runs and reset in
        // finally to the LAN value, the online state the other tests expect.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            // The captured start log is returned so a caller can count the failures printed while
            // offline.
            return Log(start);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    /// <summary>
    /// Online, p05 and then p02 each open on the game screen after the unlock dialog's OK. After an
    /// offline restart, p17 shows the video-unavailable tip instead and no level is loaded.
    /// </summary>
    [Fact]
    public void VideoLockedPictureOpensAfterTheVideoOrTellsNoneIsReady()
    {
        Play.Start();
        Play.Tile("p05").OnClick();
        Engine.Run(0.5f);
        // The half-second run gives the unlock dialog time to appear before OK is called, and the
        // two seconds after it give the picture time to open.
        Play.Do("call UIUnlock(Clone) ClickOK");
        Engine.Run(2f);
        Assert.True(UIControl.gUIControl.mCurrentDataLevel.fileName == "p05" && UIControl.gUIControl.uiGame.IsShow());
        // A second unlock in the same session shows the tip again and opens that picture.
        Play.Do("call UIGame ExitGame");
        Engine.Run(2f);
        Play.Tile("p02").OnClick();
        Engine.Run(0.5f);
        Play.Do("call UIUnlock(Clone) ClickOK");
        Engine.Run(2f);
        Assert.True(UIControl.gUIControl.mCurrentDataLevel.fileName == "p02" && UIControl.gUIControl.uiGame.IsShow());

        // The offline restart leaves no video ready, which is what sends the unlock down the
        // unavailable branch.
        Offline(Play.Restart);
        Play.Tile("p17").OnClick();
        Engine.Run(0.5f);
        Assert.True(Play.Shown("UITipVideoUnavailable(Clone)"));
        Assert.Null(UIControl.gUIControl.mCurrentDataLevel);
    }

    /// <summary>
    /// Offline, a banner click only shows the time-out dialog. Online, a paid picture shows the pay
    /// dialog and opens nothing. After a paid yearly purchase and a restart, no tile carries a pay
    /// or video badge, the picture opens, the top bar gets no banner offset, and leaving the game
    /// shows no interstitial.
    /// </summary>
    [Fact]
    public void PayLockedPictureWaitsForTheStoreOffersThePayDialogAndIsFreeForVip()
    {
        Offline(Play.Start);
        // The store cannot become ready when the game starts offline, so the banner click answers
        // with the time-out dialog.
        Play.Do("call UIBannerItem(Clone)#2 OnClick");
        Assert.True(Play.Shown("UITimeOut(Clone)"));

        Play.Restart();
        Play.Tile("p03").OnClick();
        Engine.Run(0.5f);
        Assert.True(Play.Shown("UIPay(Clone)"));
        Assert.Null(UIControl.gUIControl.mCurrentDataLevel);

        // Makes the next purchase succeed; without this call a purchase is declined, as the store
        // test shows.
        UnityPurchasing.TestPayNextPurchase();
        IAPManager.Instance.BuyProductID(IAPManager.yearlyGooglePlaySubscription, null);
        // The restart checks that VIP status comes back on a fresh start and is not only held in
        // memory.
        Play.Restart();
        Assert.DoesNotContain(Commands.Find("mScroll").GetComponentsInChildren<UIPaintImageItem>(), t => t.mPay.activeSelf || t.mVideo.activeSelf);
        Play.Tile("p03").OnClick();
        Engine.Run(2f);
        Assert.Equal("p03", UIControl.gUIControl.mCurrentDataLevel.fileName);
        // A y of 0 means mTop is not pushed down for a banner; the ads test expects -80 while a
        // banner shows.
        Assert.Equal(0f, Commands.Find("mTop").GetComponent<RectTransform>().anchoredPosition.y);
        // Leaving a game is where a non-VIP player can get an interstitial, so its absence from
        // the log is the VIP check.
        Assert.DoesNotContain("Interstitial", Log(() => { Play.Do("call UIGame ExitGame"); Engine.Run(2f); }));
    }

    [Fact]
    public void StoreSellsThreeSubscriptionsTakesThePaidOneAsVipAndRestoresByPlatform()
    {
        Play.Start();
        IAPManager store = IAPManager.Instance;
        Assert.True(store.ready);
        // All three subscription IDs must be registered with the store as Subscription products.
        foreach (string id in new[] { IAPManager.weeklyGooglePlaySubscription, IAPManager.monthlyGooglePlaySubscription, IAPManager.yearlyGooglePlaySubscription })
            Assert.Equal(ProductType.Subscription, store.GetProductByID(id).definition.type);

        // answer joins the callback's success flag and failure reason into one string, so each
        // purchase outcome can be compared directly; the asserts right after BuyProductID show
        // that the callback has already run when the call returns.
        string answer = null;
        store.BuyProductID(IAPManager.weeklyGooglePlaySubscription, (paid, id, reason) => answer = paid + " " + reason);
        // With no paid purchase queued, the weekly purchase fails with PaymentDeclined and grants
        // no VIP.
        Assert.Equal("False PaymentDeclined", answer);
        Assert.False(store.IsVIP());
        UnityPurchasing.TestPayNextPurchase();
        store.BuyProductID(IAPManager.weeklyGooglePlaySubscription, (paid, id, reason) => answer = paid + " " + reason);
        Assert.Equal("True Complete", answer);
        Assert.True(store.IsVIP());

        // VIP status has to survive a restart.
        Play.Restart();
        Assert.True(IAPManager.Instance.IsVIP());
        // On the default Windows platform the restore only logs that it is not supported; switched
        // to iPhone, it runs the restore and logs its continuing flag.
        Assert.Contains("Not supported", Log(IAPManager.Instance.RestorePurchases));
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            Assert.Contains("RestorePurchases continuing: False", Log(IAPManager.Instance.RestorePurchases));
        }
        finally
        {
            // The platform goes back to the Windows player the other tests run as.
            Application.platform = RuntimePlatform.WindowsPlayer;
        }
    }

    [Fact]
    public void AdsFollowTheRemoteSettingsOnTheGameScreenAndTheOwnInterstitialOpensTheStore()
    {
        Play.Start();
        Assert.True(AdSdk.Instance.IsVideoReady());
        // mTop's y tells whether a banner takes space: -80 while one shows, 0 when none does.
        RectTransform top = Commands.Find("mTop").GetComponent<RectTransform>();
        // Six rounds of opening and leaving p01 check that the banner is reloaded and that
        // interstitials follow their schedule.
        for (int play = 1; play <= 6; play++)
        {
            string opened = Log(() => { Play.Tile("p01").OnClick(); Engine.Run(2f); });
            Assert.Equal(-80f, top.anchoredPosition.y);
            // The banner shown was disposed on leaving: the next one is loaded anew.
            Assert.Equal(play > 1, opened.Contains("Ad view loaded"));
            string left = Log(() => { Play.Do("call UIGame ExitGame"); Engine.Run(2f); });
            // delay 1, times 3: plays 4, 7, ...
            Assert.Equal(play == 4, left.Contains("Interstitial ad close"));
        }

        // Six rounds of zooming out, waiting and dropping the next piece at the screen centre
        // paint all six shapes, as in the finish test.
        Play.Tile("p01").OnClick();
        Engine.Run(2f);
        for (int i = 0; i < 6; i++)
        {
            Play.Do("call UIGame ToggleZoom");
            Play.Do("wait 1");
            Play.Do("drag UIPolyButton(Clone) 360 640");
        }
        Play.Do("wait 2");
        // Rating four stars ends the finish flow. After that the banner is gone (y 0) and the
        // game's own interstitial is shown with its picture loaded.
        Play.Do("click mStars4");
        Play.Do("wait 3");
        Assert.Equal(0f, top.anchoredPosition.y);
        SelfAdInterstitial window = Commands.Find("UIAdsWindow(Clone)").GetComponent<SelfAdInterstitial>();
        Assert.True(window.IsShow() && window.uiAdImage.texture != null);
        // The interstitial's button opens a store page.
        Play.Do("click uiAdBtn");
        Assert.StartsWith("https://store.example.test/details?id=", Application.lastOpenedURL);

        // Offline, every rewarded-video load fails; the test expects four such log lines and no
        // video ready afterwards.
        string offline = Offline(Play.Restart);
        Assert.Equal(4, Regex.Matches(offline, "RewardedVideo failed").Count);
        Assert.False(AdSdk.Instance.IsVideoReady());
    }

    [Fact]
    public void InHouseAdsShowTheirCachedPicturesOpenTheStoreAndQuitSendsToTheBack()
    {
        Play.Start();
        // The native ad's picture must already be in the asset cache after start; the next test
        // shows that an ad whose picture is missing gets no tile.
        Assert.NotEmpty(AssetDownloader.Instance.GetCachedAssetFilePath("https://ads.example.test/selfad/pic/garden_1.png"));
        // The campaign parameter is escaped inside the opened URL, so the test matches its
        // percent-encoded form.
        Play.Do("call UIAdPlacement(Clone) OnClick");
        Assert.Contains("utm_campaign%3Dnative", Application.lastOpenedURL);
        // Scrolling to the top and running a second lets the list lay out the ad tile, which must
        // sit directly after tile t02.
        Play.Do("scroll mScroll 0");
        Engine.Run(1f);
        Transform list = UIControl.gUIControl.uiLibrary.mScroll.content;
        int ad = list.GetComponentInChildren<UIAdPlacement>().transform.GetSiblingIndex();
        Assert.Equal("t02", list.GetChild(ad - 1).GetComponent<UIPaintImageItem>().mDataLevelName);

        Assert.NotNull(Commands.Find("uiGift").GetComponent<UnityEngine.UI.RawImage>().texture);
        Play.Do("click uiGiftBtn");
        // Unlike the native placement, the gift link ends with the campaign unencoded.
        Assert.EndsWith("utm_campaign=gift", Application.lastOpenedURL);

        // The quit dialog object starts inactive, so it is activated and given the quit ad before
        // ShowQuitDialog is called.
        SelfAdQuitDialog quit = Commands.Find("SelfAdQuitDialog").GetComponent<SelfAdQuitDialog>();
        quit.gameObject.SetActive(true);
        quit.SetAd(SelfAd.Instance.GetAvaiableAd("quit", false));
        quit.ShowQuitDialog();
        Engine.Run(0.5f);
        Assert.True(quit.IsShow() && quit.uiAdImage.texture != null);
        // The dialog's exit button sends the app to the back instead of quitting, and it closes
        // the dialog.
        Assert.Contains("SentToBack", Log(() => Play.Do("click uiExitBtn")));
        Assert.False(quit.IsShow());
        // The plain quit window's Exit must also send the app to the back.
        Play.Do("call UIQuitWindow Show");
        Assert.Contains("SentToBack", Log(() => Play.Do("call UIQuitWindow Exit")));
    }

    /// <summary>
    /// Deleting every file in the save folder's AssetCache after start leaves the in-house ad
    /// without its picture, so the rebuilt list must contain no UIAdPlacement.
    /// </summary>
    [Fact]
    public void AnInHouseAdWhosePictureIsGoneLeavesNoTile()
    {
        Play.Start();
        foreach (string file in Directory.GetFiles(Path.Combine(Play.Save, "AssetCache")))
            File.Delete(file);
        Play.Do("scroll mScroll 0");
        Engine.Run(1f);
        Assert.Null(UIControl.gUIControl.uiLibrary.mScroll.content.GetComponentInChildren<UIAdPlacement>());
    }

    [Fact]
    public void RewardBoardOffersDownloadThenCollectOnceInstalled()
    {
        // The board is checked on Android. The platform and the fake installed-package list are
        // both reset in finally so no other test sees them.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Play.Start();
            // Show, UpdateItemNum and UpdateItemState are called in that order to fill the board
            // and set each item's buttons; the half second lets the list lay out.
            Play.Do("call UIMore Show");
            Play.Do("call UIMore UpdateItemNum");
            Play.Do("call UIMore UpdateItemState");
            Engine.Run(0.5f);
            UIMoreListItem[] items = Commands.Find("UIMore").GetComponentsInChildren<UIMoreListItem>();
            Assert.Equal(new[] { "Puzzle Time", "Sudoku Daily", "Garden Match" }, items.Select(i => i.mTitle.text));
            // No listed app is installed yet, so every item offers Download and none offers
            // Collect.
            Assert.True(items.All(i => i.mBtnDownload.activeSelf && !i.mBtnCollect.activeSelf));
            // The first item's button opens the puzzle app's store page.
            Play.Do("click mBtn");
            Assert.StartsWith("https://store.example.test/details?id=com.example.test.puzzle", Application.lastOpenedURL);

            // After the puzzle app is marked installed, a pause and resume makes the board check
            // its items again, and only the first item switches to Collect.
            AndroidJavaObject.InstalledPackages.Add("com.example.test.puzzle");
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.True(items[0].mBtnCollect.activeSelf && !items[1].mBtnCollect.activeSelf);
            // Collecting removes the puzzle app from the reward list, and reopening the board
            // shows only the other two.
            Play.Do("click mBtn");
            Assert.Equal(new[] { "com.example.test.sudoku", "com.example.test.garden" }, AdRewardBoard.Instance.GetAdRewardList().Select(a => a.appId));
            Play.Do("call UIMore DoClose");
            Play.Do("call UIMore Show");
            Play.Do("call UIMore UpdateItemNum");
            Play.Do("call UIMore UpdateItemState");
            Engine.Run(0.5f);
            Assert.Equal(new[] { "Sudoku Daily", "Garden Match" }, Commands.Find("UIMore").GetComponentsInChildren<UIMoreListItem>().Select(i => i.mTitle.text));
        }
        finally
        {
            Application.platform = RuntimePlatform.WindowsPlayer;
            AndroidJavaObject.InstalledPackages.Clear();
        }
    }

    [Fact]
    public void FacebookShareRewardsOnlyASuccess()
    {
        Play.Start();
        int rewards = 0;
        // rewards counts reward messages; only the successful share may send one.
        Messenger.AddListener("MESSAGE_REWARDED_VIDEO_COMPLETE", () => rewards++);
        // With no answer queued, the share is reported as cancelled.
        Assert.Contains("FaceBookShare: Cancel", Log(() => Play.Do("call FBSdk Share")));
        // An answer carrying error text logs ShareOnError and does not mark today's share as done.
        FB.TestAnswerNextShare(false, "no network");
        Assert.Contains("ShareOnError", Log(() => Play.Do("call FBSdk Share")));
        Assert.False(FBSdk.Instance.TodayShareSuccess());
        // A false answer with no error text is a success: it marks today's share and sends the
        // single reward.
        FB.TestAnswerNextShare(false);
        Assert.Contains("FaceBookShare: Success", Log(() => Play.Do("call FBSdk Share")));
        Assert.True(FBSdk.Instance.TodayShareSuccess());
        Assert.Equal(1, rewards);
    }

    [Fact]
    public void ConsentIsAskedOnceInTheEuAndAdsStartWithTheAnswer()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // An Irish English culture places the player in the EU for the consent check. Cached
        // culture data is cleared so the new culture takes effect.
        CultureInfo.CurrentCulture = new CultureInfo("en-IE");
        CultureInfo.CurrentCulture.ClearCachedData();
        try
        {
            Play.Start();
            Assert.True(Play.Shown("UIGDPRConfirmDialog(Clone)"));
            // Disagreeing closes the dialog; Commands.Find then throws ArgumentException because
            // nothing matches.
            Play.Do("click mDisagreeBtn");
            Engine.Run(0.5f);
            Assert.Throws<ArgumentException>(() => Commands.Find("UIGDPRConfirmDialog(Clone)"));
            // On restart the stored answer is reused: initialisation logs gdpr agree False and the
            // dialog is not shown again.
            Assert.Contains("fb Init gdpr agree: False", Log(Play.Restart));
            Assert.Throws<ArgumentException>(() => Commands.Find("UIGDPRConfirmDialog(Clone)"));
        }
        finally
        {
            // The original culture is put back and its cache cleared for the tests that follow.
            CultureInfo.CurrentCulture = culture;
            culture.ClearCachedData();
        }
    }
}
