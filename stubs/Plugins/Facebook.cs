// Stand-in for the Facebook SDK (Facebook.Unity), not rebuilt: Init starts the SDK's object;
// ShareLink answers Cancelled on the next frame unless a test has set the next answer.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IShareResult : IResult { }

    public static class FB
    {
        private static PluginCallbacks sSdk;
        private static ShareResult sNextShare;

        public static bool IsInitialized => sSdk != null;

        public static void Init()
        {
            GameObject go = new GameObject("UnityFacebookSDKPlugin");
            UnityEngine.Object.DontDestroyOnLoad(go);
            sSdk = go.AddComponent<PluginCallbacks>();
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            ShareResult result = sNextShare ?? new ShareResult { Cancelled = true };
            sNextShare = null;
            if (callback != null) sSdk.Later(() => callback(result));
        }

        /// <summary>TEST-ONLY switch: the NEXT ShareLink answers with this result instead of
        /// Cancelled (cancelled false and no error is a success). Only tests call it; never src/ or the player.</summary>
        public static void TestAnswerNextShare(bool cancelled, string error = null)
        {
            sNextShare = new ShareResult { Cancelled = cancelled, Error = error };
        }

        private class ShareResult : IShareResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
        }
    }
}
