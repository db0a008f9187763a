/*
 * Facebook Audience Network implementation of AdBase that creates, loads and tracks a top banner,
 * an interstitial and a rewarded video. Each Request method builds a fresh ad object from its
 * placement id, registers it with goParent, wires SDK callbacks and starts a load. The callbacks
 * update the loaded flags and failure counters that the Show and IsLoaded methods read. They
 * report loads, failures and completed videos through SafeCallback. A missing placement id makes
 * the matching Request method return without creating anything.
 */
using AudienceNetwork;
using SolviVex;
using System;
using UnityEngine;

public class AdFacebook : AdBase
{
    private AdView bannerAd;
    private InterstitialAd interstitialAd;
    private RewardedVideoAd rewardedVideoAd;
    private bool videoLoaded = false;
    private bool getReward = false;

    public override string ToString()
    {
        return "fb";
    }

    public override void LoadBannerAgain() {
        // bannerRequesting stays true while a load or its retries are in flight, so repeated calls
        // don't stack new AdView instances.
        if (bannerRequesting) {
            return;
        }
        RequestBanner();
    }

    protected override void RequestBanner()
    {
        if (string.IsNullOrEmpty(idBanner)) {
            Debug.Log("AdSdk Facebook RequestBanner banner id = null");
            return;
        }
        bannerRequesting = true;
        bannerAd = new AdView(idBanner, AdSize.BANNER_HEIGHT_50);
        // Register the ad view to the application
        bannerAd.Register(goParent);

        // Set callback
        bannerAd.AdViewDidLoad = () => {
            bannerRequesting = false;
            Debug.Log("AdSdk Facebook Ad view loaded.");
            bannerFailedTimes = 0;
            bannerLoaded = true;

            SafeCallback(AdEvent.banner_loaded);
        };

        bannerAd.AdViewDidFailWithError = (string error) => {
            Debug.Log("AdSdk Facebook Ad view failed to load with error: " + error);
            // The count is checked before it increases. Failures at counts 0, 1 and 2 retry, and
            // the fourth failure gives up, making four attempts in all. banner_failed is raised on
            // every failure, whether it is retried or not.
            if (bannerFailedTimes < 3) {
                bannerAd.LoadAd();
            } else {
                // Only the final failure clears bannerRequesting, which lets LoadBannerAgain start
                // a new request.
                bannerRequesting = false;
            }
            bannerFailedTimes++;
            SafeCallback(AdEvent.banner_failed);
        };
        
        bannerAd.LoadAd();
    }

    protected override void RequestInterstitial()
    {
        if (string.IsNullOrEmpty(idInterstitail)) {
            DebugLog("Facebook RequestBanner interstitail id = null");
            return;
        }
        interstitialAd = new InterstitialAd(idInterstitail);

        // Captured once by the load callback, so a load after retries or after a close-triggered
        // reload reports the time since this request began.
        DateTime startTime = System.DateTime.Now;

        // Register the ad to the application
        interstitialAd.Register(goParent);

        interstitialAd.InterstitialAdDidLoad = () => {
            DebugLog("Facebook Interstitial ad loaded.");
            interstitialFailedTimes = 0;
            interstitialLoaded = true;

            TimeSpan costTime = System.DateTime.Now - startTime;
            DebugLog("request interstitial sec: " + costTime.TotalSeconds);

            SafeCallback(AdEvent.interstitial_loaded);
        };

        interstitialAd.InterstitialAdDidFailWithError = (string error) =>
        {
            DebugLog("Facebook Interstitial ad failed to load with error: " + error);
            interstitialLoaded = false;
            // Same four-attempt rule as the banner, but with no in-flight flag; interstitialLoaded
            // is cleared on every failure.
            if (interstitialFailedTimes < 3) {
                interstitialAd.LoadAd();
            }
            interstitialFailedTimes++;
            SafeCallback(AdEvent.interstitial_failed);
        };
        interstitialAd.InterstitialAdDidClick = () => {
            DebugLog("Facebook Interstitial ad clicked.");
        };
        interstitialAd.InterstitialAdDidClose = () => {
            DebugLog("Facebook Interstitial ad close.");
            // Reloads right after closing so the next interstitial is ready, reusing the same
            // object and callbacks.
            interstitialAd.LoadAd();
        };
        
        interstitialAd.LoadAd();
    }

    protected override void RequestVideo()
    {
        
        if (string.IsNullOrEmpty(idVideo)) {
            return;
        }

        rewardedVideoAd = new RewardedVideoAd(idVideo);

        // Register the ad to the application
        rewardedVideoAd.Register(goParent);

        // Set callback
        rewardedVideoAd.RewardedVideoAdDidLoad = () => {
            rewardVideoFailedTimes = 0;
            videoLoaded = true;
            DebugLog("Facebook RewardedVideo loaded. Click show to present!");
            SafeCallback(AdEvent.rewardvideo_loaded);
        };

        rewardedVideoAd.RewardedVideoAdDidFailWithError = (string error) => {
            DebugLog("Facebook RewardedVideo failed. error: " + error);
            if (rewardVideoFailedTimes < 3) {
                rewardedVideoAd.LoadAd();
            }

            rewardVideoFailedTimes++;
            SafeCallback(AdEvent.rewardvideo_failed);
        };
        
        rewardedVideoAd.RewardedVideoAdWillLogImpression = () => {
            DebugLog("Facebook RewardedVideo ad logged impression.");
            // The loaded flag is cleared and a reload starts as soon as the impression is logged,
            // so ShowRewardedVideo does nothing until the next load finishes.
            videoLoaded = false;
            rewardedVideoAd.LoadAd();
        };

        rewardedVideoAd.RewardedVideoAdDidClick = () => {
            DebugLog("Facebook RewardedVideo ad clicked.");
        };

        // reward 
        rewardedVideoAd.RewardedVideoAdComplete = () => {
            DebugLog("Facebook RewardedVideo ad completed.");
            // Completion is what raises rewardvideo_finished; closing the video raises no event.
            SafeCallback(AdEvent.rewardvideo_finished);
        };

        rewardedVideoAd.RewardedVideoAdDidClose = () => {
            DebugLog("Facebook RewardedVideo ad closed.");
        };

        rewardedVideoAd.LoadAd();
    }

    public override void AddTestDevice(string deviceId)
    {
        AdSettings.AddTestDevice(deviceId);
    }

    public override void ShowBanner()
    {
        if (IsBannerLoaded()) {
            bannerAd.Show(AdPosition.TOP);
        }
    }
    public override void HideBanner()
    {
        if (bannerAd != null) {
            // After disposal, ShowBanner does nothing until LoadBannerAgain builds a new AdView.
            bannerLoaded = false;
            bannerAd.Dispose();
        }
    }
    public override bool IsBannerLoaded()
    {
        return bannerLoaded;
    }
    public override void ShowInterstitial()
    {
        if (IsInterstitalLoaded()) {
            interstitialAd.Show();
            // Cleared at show time; the reload started by the close callback sets it again.
            interstitialLoaded = false;
        }
    }
    public override bool IsInterstitalLoaded()
    {
        return interstitialLoaded;
    }
    public override void ShowRewardedVideo()
    {
        if (IsVideoLoaded()) {
            rewardedVideoAd.Show();
        }
    }
    public override bool IsVideoLoaded()
    {
        return videoLoaded;
    }
}
