using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// In-house ads: the app list (a JSON array of JsonSelfAdJsonApp) is downloaded from the own_opts
/// conf URL; pictures come from pic_url + name and icons from icon_url + name.
/// </summary>
public class SelfAd : Singleton<SelfAd>
{
    public class JsonSelfAdJsonApp
    {
        public string url;
        public int priority;
        public string id;
        public string title;
        public string desc;
        public int reward;
        // Each entry is "name" or "name,weight", as in portrait_pic.
        public List<string> portrait_pic = new List<string>();
        public List<string> icon = new List<string>();
    }

    public bool inited { get; private set; }

    private List<SelfAdUnitData> mAds = new List<SelfAdUnitData>();
    private List<SelfAdIconData> mIcons = new List<SelfAdIconData>();

    public void Init(string confUrl, string iconUrl, string picUrl)
    {
        if (!string.IsNullOrEmpty(confUrl))
            StartCoroutine(DoInit(confUrl, iconUrl, picUrl));
    }

    IEnumerator DoInit(string confUrl, string iconUrl, string picUrl)
    {
        WWW www = new WWW(confUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("SelfAd Init error: " + www.error);
            yield break;
        }
        List<JsonSelfAdJsonApp> apps = JsonConvert.DeserializeObject<List<JsonSelfAdJsonApp>>(www.text);
        foreach (JsonSelfAdJsonApp app in apps)
        {
            SelfAdUnitData ad = new SelfAdUnitData(picUrl, app);
            ad.packageInstalled = SolviVex.Utils.IsPackageInstalled(app.id);
            mAds.Add(ad);
            foreach (string iconInfo in app.icon)
            {
                string[] iconStr = iconInfo.Split(',');
                SelfAdIconData icon = new SelfAdIconData(iconUrl, iconStr[0], iconStr.Length > 1 ? SolviVex.Utils.ParserInt(iconStr[1], 1) : 1, app.id);
                icon.FetchPicture();
                mIcons.Add(icon);
            }
        }
        inited = true;
        Singleton<AdRewardBoard>.Instance.InitAds();
    }

    /// <summary>
    /// The apps not installed on this device.
    /// </summary>
    public List<SelfAdUnitData> GetAvailableInstallAds()
    {
        return mAds.FindAll(ad => !ad.packageInstalled);
    }

    /// <summary>
    /// A random icon, by weight, of the app with that id, or of any app not installed when id is
    /// empty; loaded keeps to icons already on disk. Null when none fits.
    /// </summary>
    public SelfAdIconData GetRandomIcon(string id, bool loaded)
    {
        List<SelfAdIconData> icons = mIcons.FindAll(icon =>
            (string.IsNullOrEmpty(id) ? GetAvailableInstallAds().Exists(ad => ad.id == icon.id) : icon.id == id)
            && (!loaded || icon.IsLoaded()));
        return PickByPriority(icons, icon => icon.priority);
    }

    /// <summary>
    /// A picture of a ready app (not installed, a picture on disk): by weight when random, else
    /// of the app with the highest priority. Null when none is ready.
    /// </summary>
    public SelfAdUnit GetAvaiableAd(string from, bool random)
    {
        List<SelfAdUnitData> ads = mAds.FindAll(ad => ad.IsLoaded());
        ads.Sort((a, b) => b.priority - a.priority);
        SelfAdUnitData picked = random ? PickByPriority(ads, ad => ad.priority) : (ads.Count > 0 ? ads[0] : null);
        return picked != null ? picked.GetAdAsset(from) : null;
    }

    public bool IsShowAd()
    {
        return inited && mAds.Exists(ad => ad.IsLoaded());
    }

    /// <summary>
    /// Weighted pick: priorities 1,3 give the second item three times in four. Null when the
    /// weights add up to 0.
    /// </summary>
    internal static T PickByPriority<T>(List<T> items, Func<T, int> priority) where T : class
    {
        int sum = 0;
        foreach (T item in items)
            sum += priority(item);
        int ra = UnityEngine.Random.Range(0, sum);
        foreach (T item in items)
        {
            ra -= priority(item);
            if (ra < 0)
                return item;
        }
        return null;
    }
}
