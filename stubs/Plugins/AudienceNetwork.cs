// Stand-in for Facebook Audience Network (ads), not rebuilt: LoadAd answers ...DidLoad, Show of an
// interstitial answers DidClose, Show of a rewarded video answers WillLogImpression, Complete and
// DidClose, each on the next frame through the object the ad was registered to. Nothing is shown.
// With no network (Application.internetReachability) a rewarded video load fails.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize { BANNER_HEIGHT_50 }
    public enum AdPosition { TOP }

    public static class AdSettings
    {
        public static void AddTestDevice(string deviceID) { }
    }

    /// <summary>What the three ad kinds share: the registered object that answers, and Dispose.</summary>
    public abstract class AdObject : IDisposable
    {
        private PluginCallbacks mAnswers;
        private bool mDisposed;

        public void Register(GameObject gameObject)
        {
            mAnswers = gameObject.GetComponent<PluginCallbacks>();
            if (mAnswers == null) mAnswers = gameObject.AddComponent<PluginCallbacks>();
        }

        /// <summary>Runs the answers next frame, in order, unless the ad is disposed by then.</summary>
        protected void Answer(params Func<Action>[] answers)
        {
            if (mDisposed) return;
            mAnswers.Later(() =>
            {
                foreach (Func<Action> a in answers)
                {
                    if (!mDisposed) a()?.Invoke();
                }
            });
        }

        public void Dispose() { mDisposed = true; }
    }

    public class AdView : AdObject
    {
        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;

        public AdView(string placementId, AdSize size) { }
        public void LoadAd() { Answer(() => AdViewDidLoad); }
        public void Show(AdPosition position) { }
    }

    public class InterstitialAd : AdObject
    {
        public Action InterstitialAdDidLoad, InterstitialAdDidClick, InterstitialAdDidClose;
        public Action<string> InterstitialAdDidFailWithError;

        public InterstitialAd(string placementId) { }
        public void LoadAd() { Answer(() => InterstitialAdDidLoad); }
        public void Show() { Answer(() => InterstitialAdDidClose); }
    }

    public class RewardedVideoAd : AdObject
    {
        public Action RewardedVideoAdDidLoad, RewardedVideoAdWillLogImpression, RewardedVideoAdDidClick, RewardedVideoAdComplete, RewardedVideoAdDidClose;
        public Action<string> RewardedVideoAdDidFailWithError;

        public RewardedVideoAd(string placementId) { }
        public void LoadAd()
        {
            Answer(() => Application.internetReachability != NetworkReachability.NotReachable ? RewardedVideoAdDidLoad
                : () => RewardedVideoAdDidFailWithError?.Invoke("Network Error"));
        }

        public void Show() { Answer(() => RewardedVideoAdWillLogImpression, () => RewardedVideoAdComplete, () => RewardedVideoAdDidClose); }
    }
}
