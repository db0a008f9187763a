using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Front of the ad providers and the remote ad settings. The analytics service is not rebuilt:
/// UmengOnEvent and the session calls only log.
/// </summary>
public class AdSdk : Singleton<AdSdk>
{
    private AdConfig mConf;
    private GameObject mCanvas;
    private List<AdBase> mAds = new List<AdBase>();
    private Callback mVideoCallback;
    // Set by ShowBanner, so a banner that loads later is shown at once; HideBanner clears it.
    private bool mBannerWanted = false;

    /// <summary>
    /// Read on first use, so the share, contact and redirect values work even when ads stay off;
    /// WatchDog reads its filter from it too.
    /// </summary>
    public AdConfig conf
    {
        get
        {
            if (mConf == null)
            {
                mConf = new AdConfig();
                mConf.Init();
            }
            return mConf;
        }
    }

    public void InitWidgets(GameObject canvas)
    {
        mCanvas = canvas;
    }

    /// <summary>
    /// One provider a name that ad_provider turns on, in its order; that order is also the order
    /// in which shows are offered.
    /// </summary>
    public void InitAds(GameObject canvas)
    {
        mCanvas = canvas;
        bool gdprState = DataGDPRConfirm.Instance.GetGDPRAgreeState();
        foreach (string provider in conf.providers)
        {
            AdBase ad = null;
            if (provider == "fb")
                ad = new AdFacebook();
            else if (provider == "ironsrc")
                ad = new AdIronSrc();
            else if (provider == "own")
                ad = new SelfAdWrapper();
            if (ad == null)
                continue;
            mAds.Add(ad);
            ad.Init(mCanvas, conf, gdprState, OnAdEvent);
        }
        Singleton<SelfAdPlacement>.Instance.Init(conf);
    }

    void OnAdEvent(AdBase ad, AdBase.AdEvent e)
    {
        if (e == AdBase.AdEvent.banner_loaded && mBannerWanted)
            ad.ShowBanner();
        if (e == AdBase.AdEvent.rewardvideo_finished && mVideoCallback != null)
        {
            Callback callback = mVideoCallback;
            mVideoCallback = null;
            callback();
        }
        Messenger.Broadcast<AdBase, AdBase.AdEvent>("MESSAGE_ADSDK_EVENT", ad, e);
    }

    public void OnResume()
    {
        Debug.Log("AdSdk OnResume");
    }

    public void OnPause()
    {
        Debug.Log("AdSdk OnPause");
    }

    /// <summary>
    /// Shows the first loaded banner; with none loaded each provider requests one again.
    /// </summary>
    public void ShowBanner()
    {
        mBannerWanted = true;
        foreach (AdBase ad in mAds)
        {
            if (ad.IsBannerLoaded())
            {
                ad.ShowBanner();
                return;
            }
        }
        if (!conf.showBanner)
            return;
        foreach (AdBase ad in mAds)
            ad.LoadBannerAgain();
    }

    /// <summary>
    /// Only loaded banners are hidden: AdFacebook disposes the view, and a view disposed while its
    /// request is in flight would keep LoadBannerAgain skipped for good.
    /// </summary>
    public void HideBanner()
    {
        mBannerWanted = false;
        foreach (AdBase ad in mAds)
        {
            if (ad.IsBannerLoaded())
                ad.HideBanner();
        }
    }

    /// <summary>
    /// No interstitial in the first delay plays, then one every showInterval plays (e.g. delay 1,
    /// interval 3: plays 4, 7, 10). types limits the providers offered; null offers all.
    /// </summary>
    public void ShowSmartInterstitial(int playTimes, List<string> types = null)
    {
        if (!conf.showInterstitial || playTimes <= conf.delay)
            return;
        if ((playTimes - conf.delay) % Mathf.Max(conf.showInterval, 1) != 0)
            return;
        foreach (AdBase ad in mAds)
        {
            if ((types == null || types.Contains(ad.ToString())) && ad.IsInterstitalLoaded())
            {
                ad.ShowInterstitial();
                return;
            }
        }
    }

    public bool IsVideoReady()
    {
        return mAds.Exists(ad => ad.IsVideoLoaded());
    }

    /// <summary>
    /// The callback runs once, when a provider reports rewardvideo_finished.
    /// </summary>
    public void ShowRewardedVideo(Callback finished)
    {
        AdBase ad = mAds.Find(a => a.IsVideoLoaded());
        if (ad == null)
            return;
        mVideoCallback = finished;
        ad.ShowRewardedVideo();
    }

    public void UmengOnEvent(string eventId, string value = "")
    {
        Debug.Log("UmengOnEvent " + eventId + ": " + value);
    }

    public string GetFbShareUrl()
    {
        return GetOpt(conf.GetFBShareOpts(), "url");
    }

    public string GetContactEmail()
    {
        return GetOpt(conf.GetAppOpts(), "email");
    }

    /// <summary>
    /// Kept escaped in the settings (its '=' would split the option); the caller unescapes it.
    /// </summary>
    public string GetRedirectUrl()
    {
        return GetOpt(conf.GetAppOpts(), "redirect");
    }

    // The last of duplicate keys wins, as in SelfAdWrapper.Init.
    private string GetOpt(List<KeyValuePair<string, string>> opts, string key)
    {
        string value = string.Empty;
        foreach (KeyValuePair<string, string> kv in opts)
        {
            if (kv.Key == key)
                value = kv.Value;
        }
        return value;
    }

    public void SentToBack()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }
        else
        {
            Debug.Log("AdSdk SentToBack");
        }
    }

    public bool IsShowRewardBoard()
    {
        return Singleton<AdRewardBoard>.Instance.GetAdRewardList().Count > 0;
    }

    /// <summary>
    /// Opens the store page of the icon's app, tagged as coming from the gift icon.
    /// </summary>
    public void ShowSelfAd(SelfAdIconData icon)
    {
        SelfAdUnitData ad = Singleton<SelfAd>.Instance.GetAvailableInstallAds().Find(a => a.id == icon.id);
        if (ad == null)
            return;
        Singleton<AdRewardBoard>.Instance.OpenMarket(ad.id, ad.url + "&utm_source=" + Application.identifier + "&utm_campaign=gift");
    }
}
