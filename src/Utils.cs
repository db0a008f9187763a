using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolviVex
{
    public static class Utils
    {
        /// <summary>
        /// Installed package ids, read by GetAllPackages; only Android has any.
        /// </summary>
        static List<string> mPackages;

        /// <summary>
        /// Seconds since the Unix epoch.
        /// </summary>
        public static int GetTimeStamp()
        {
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static int ParserInt(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Checks the list read by the last GetAllPackages, reading it first if there is none.
        /// </summary>
        public static bool IsPackageInstalled(string packageId)
        {
            if (mPackages == null)
                GetAllPackages();
            return mPackages.Contains(packageId);
        }

        /// <summary>
        /// Reads the installed packages again from the Android package manager.
        /// </summary>
        public static List<string> GetAllPackages()
        {
            mPackages = new List<string>();
            if (Application.platform != RuntimePlatform.Android)
                return mPackages;

            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packages = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
            int count = packages.Call<int>("size");
            for (int i = 0; i < count; i++)
            {
                AndroidJavaObject info = packages.Call<AndroidJavaObject>("get", i);
                mPackages.Add(info.Get<string>("packageName"));
            }
            return mPackages;
        }

        /// <summary>
        /// Loads a picture into the RawImage; a local path gets the file scheme. A failed load leaves
        /// the old texture.
        /// </summary>
        public static IEnumerator SetTexture(RawImage image, string path)
        {
            if (!path.Contains("://"))
                path = "file:///" + path;
            WWW www = new WWW(path);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture != null && image != null)
                image.texture = www.texture;
        }
    }
}
