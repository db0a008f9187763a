/*
 * Holds one ad icon and loads its picture. iconUrl starts as the base URL joined with the icon
 * file name, and FetchPicture replaces it with a local file path. If AssetDownloader already has a
 * cached file, that path is used and the icon is marked loaded right away. Otherwise the icon is
 * downloaded, and the callback swaps in the saved path, marks the icon loaded and broadcasts
 * AD_ICON_DOWNLOAD_COMPLETED with this object.
 */
using UnityEngine;
using System;

[Serializable]
public class SelfAdIconData
{
    public const string AD_ICON_DOWNLOAD_COMPLETED = "AD_ICON_DOWNLOAD_COMPLETED";

    public SelfAdIconData(string url, string icon, int priority, string id)
    {
        this.icon = icon;
        this.priority = priority;
        // Plain concatenation with no separator added, so url "base/" and icon "a.png" give
        // "base/a.png".
        iconUrl = url + this.icon;
        this.id = id;
        isLoaded = false;
    }

    public string icon;
    public string iconUrl;
    public bool isLoaded { get; private set; }
    public int priority;
    public string id;

    public string ToString()
    {
        return "SelfAdIconData id: " + id + ", iconUrl: " + iconUrl + ", isLoaded: " + isLoaded + ", priority: " + priority;
    }

    public void FetchPicture()
    {
        var _textureFilePath = AssetDownloader.Instance.GetCachedAssetFilePath(iconUrl);
        if (string.IsNullOrEmpty(_textureFilePath))
        {
            AssetDownloader.Instance.DownloadFile(iconUrl, 0.2f, 1, (string localSavePath) =>
            {
                Debug.Log("FetchPicture _picture = " + iconUrl + ", localSavePath = " + localSavePath);
                iconUrl = localSavePath;
                isLoaded = true;
                Messenger.Broadcast<SelfAdIconData>(AD_ICON_DOWNLOAD_COMPLETED, this);
            });
        }
        else
        {
            // The cached path sends no broadcast, so callers must check IsLoaded after calling
            // FetchPicture.
            iconUrl = _textureFilePath;
            isLoaded = true;
        }
    }

    public bool IsLoaded()
    {
        return isLoaded;
    }
}
