using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloads ad pictures through WWW into persistentDataPath/AssetCache, one file a URL, and finds
/// them there again on later runs.
/// </summary>
public class AssetDownloader : Singleton<AssetDownloader>
{
    private string GetLocalPath(string url)
    {
        string name = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
        return Path.Combine(Application.persistentDataPath, "AssetCache", name + Path.GetExtension(url));
    }

    /// <summary>
    /// Empty when the URL has not been downloaded yet.
    /// </summary>
    public string GetCachedAssetFilePath(string url)
    {
        string path = GetLocalPath(url);
        return File.Exists(path) ? path : string.Empty;
    }

    /// <summary>
    /// Tries once and then retries times, each try given timeout seconds. The callback gets the
    /// local path and runs only on success.
    /// </summary>
    public void DownloadFile(string url, float timeout, int retries, Callback<string> finished)
    {
        StartCoroutine(DoDownloadFile(url, timeout, retries, finished));
    }

    IEnumerator DoDownloadFile(string url, float timeout, int retries, Callback<string> finished)
    {
        for (int i = 0; i <= retries; i++)
        {
            WWW www = new WWW(url);
            float start = Time.realtimeSinceStartup;
            while (!www.isDone && Time.realtimeSinceStartup - start < timeout)
                yield return null;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                string path = GetLocalPath(url);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, www.bytes);
                if (finished != null)
                    finished(path);
                yield break;
            }
            Debug.Log("AssetDownloader failed " + url + ": " + (www.isDone ? www.error : "timeout"));
        }
    }
}
