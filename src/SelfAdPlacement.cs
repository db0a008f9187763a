using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// In-house ad tiles in the library. own_n_opts gives the app list URL (conf), the banner page
/// index of the card (card, -1 none) and an item every step pictures (step, 0 none).
/// </summary>
public class SelfAdPlacement : Singleton<SelfAdPlacement>
{
    public class JsonSelfAdJsonApp
    {
        public string url;
        public int priority;
        public string id;
        public string title;
        public string desc;
        // Size key ("card", "item") to picture names.
        public Dictionary<string, List<string>> pics = new Dictionary<string, List<string>>();
    }

    public bool inited { get; private set; }
    public int cardIndex { get; private set; } = -1;
    public int itemStep { get; private set; }

    private List<SelfAdPlacementUnitData> mAds = new List<SelfAdPlacementUnitData>();

    public void Init(AdConfig conf)
    {
        string confUrl = string.Empty;
        foreach (KeyValuePair<string, string> kv in conf.GetPlacementOpts())
        {
            if (kv.Key == "conf")
                confUrl = kv.Value;
            else if (kv.Key == "card")
                cardIndex = SolviVex.Utils.ParserInt(kv.Value, -1);
            else if (kv.Key == "step")
                itemStep = SolviVex.Utils.ParserInt(kv.Value, 0);
        }
        if (!string.IsNullOrEmpty(confUrl))
            StartCoroutine(DoInit(confUrl));
    }

    /// <summary>
    /// Ready, and AD_PLACEMENT_READY broadcast, once a first picture is on disk.
    /// </summary>
    IEnumerator DoInit(string confUrl)
    {
        WWW www = new WWW(confUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("SelfAdPlacement Init error: " + www.error);
            yield break;
        }
        foreach (JsonSelfAdJsonApp app in JsonConvert.DeserializeObject<List<JsonSelfAdJsonApp>>(www.text))
        {
            SelfAdPlacementUnitData ad = new SelfAdPlacementUnitData(app);
            ad.packageInstalled = SolviVex.Utils.IsPackageInstalled(app.id);
            mAds.Add(ad);
        }
        while (!mAds.Exists(ad => ad.IsLoaded()))
            yield return null;
        inited = true;
        Messenger.Broadcast("AD_PLACEMENT_READY");
    }

    public string GetKeyBySize(SelfAdPlacementSize size)
    {
        return size == SelfAdPlacementSize.SIZE_CARD ? "card" : "item";
    }

    /// <summary>
    /// A ready app picked by priority, or null.
    /// </summary>
    public SelfAdPlacementUnitData GetRandomAdUnit()
    {
        return SelfAd.PickByPriority(mAds.FindAll(ad => ad.IsLoaded()), ad => ad.priority);
    }

    public override string ToString()
    {
        return "own_n";
    }
}
