/*
 * Holds one ad provider's unit ids, its request and load flags and its failure counts. It passes
 * the provider's ad events to the single callback that Init stores. Init fills the ids from the
 * config, logs the GDPR flag, then issues the request for each ad kind the config turns on.
 * LoadBannerAgain repeats the banner request. The flags and counters are only declared and
 * initialised here, and SafeCallback is the one route for events, so nothing reaches the callback
 * before Init has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the ad providers, a plain class: AdSdk creates one a provider. Every kind shows nothing
/// and reads as not loaded unless the provider overrides it.
/// </summary>
public class AdBase
{
    public enum AdEvent
    {
        banner_request_end,
        banner_loaded,
        banner_failed,
        interstitial_loaded,
        interstitial_failed,
        rewardvideo_loaded,
        rewardvideo_failed,
        rewardvideo_finished
    }

    protected string idBanner = string.Empty;
    protected string idInterstitail = string.Empty;
    protected string idVideo = string.Empty;
    protected GameObject goParent;

    protected bool bannerRequesting = false;
    protected bool bannerLoaded = false;
    protected int bannerFailedTimes = 0;
    protected bool interstitialLoaded = false;
    protected int interstitialFailedTimes = 0;
    protected int rewardVideoFailedTimes = 0;

    private Callback<AdBase, AdEvent> mCallback;

    /// <summary>
    /// Ids come from the config entry named after the provider ("banner=..;full=..;video=.."); only
    /// the kinds that ad_opts turns on are requested.
    /// </summary>
    public virtual void Init(GameObject go, AdConfig conf, bool gdprState, Callback<AdBase, AdEvent> callback)
    {
        goParent = go;
        mCallback = callback;
        // The entry is looked up by ToString(), which gives the full type name unless a provider
        // overrides it. Keys other than banner, full and video are skipped.
        foreach (KeyValuePair<string, string> kv in conf.GetAdConfiguration(ToString()))
        {
            if (kv.Key == "banner")
                idBanner = kv.Value;
            else if (kv.Key == "full")
                idInterstitail = kv.Value;
            else if (kv.Key == "video")
                idVideo = kv.Value;
        }
        DebugLog(ToString() + " Init gdpr agree: " + gdprState);
        // The requests come after the ids and the callback are stored. A request made here
        // therefore already sees its id and can report an event at once.
        if (conf.showBanner)
            RequestBanner();
        if (conf.showInterstitial)
            RequestInterstitial();
        if (conf.showRewardedVideo)
            RequestVideo();
    }

    public virtual void ChangeParent(GameObject go)
    {
        goParent = go;
    }

    public virtual void LoadBannerAgain()
    {
        RequestBanner();
    }

    protected virtual void RequestBanner() { }
    protected virtual void RequestInterstitial() { }
    protected virtual void RequestVideo() { }

    public virtual void AddTestDevice(string deviceId) { }

    public virtual void ShowBanner() { }
    public virtual void HideBanner() { }
    public virtual bool IsBannerLoaded()
    {
        return false;
    }

    public virtual void ShowInterstitial() { }
    public virtual bool IsInterstitalLoaded()
    {
        return false;
    }

    public virtual void ShowRewardedVideo() { }
    public virtual bool IsVideoLoaded()
    {
        return false;
    }

    /// <summary>
    /// An event raised before Init, or after Init was given a null callback, is dropped.
    /// </summary>
    protected void SafeCallback(AdEvent e)
    {
        if (mCallback != null)
            mCallback(this, e);
    }

    protected void DebugLog(string msg)
    {
        Debug.Log("AdSdk " + msg);
    }
}
