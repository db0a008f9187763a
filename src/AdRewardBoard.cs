/*
 * Keeps the persisted list of advertised apps the player can install for a reward, under the save
 * key "AdRewardSave". Awake loads the list, rechecks install state and subscribes to icon
 * downloads. InitAds then merges SelfAd's installable ads in a coroutine and sets inited.
 * GetAdRewardList serves entries that are not yet rewarded, while RefreshAllState and SetRewardGot
 * move entries forward through the AdRewardSave states and save after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolviVex;
using FixedUnity;

/// <summary>
/// Ad reward board.
/// 保存厂商的广告数据
/// </summary>
public class AdRewardBoard : Singleton<AdRewardBoard>
{
    public bool inited { get; private set; }

    List<AdRewardSave> adRewardSave;

    void Awake() {
        try {
            adRewardSave = GameSaveData.Instance.Load<List<AdRewardSave>>("AdRewardSave");
        }
        catch(Exception e) {
            Debug.Log("AdRewardBoard load data exp: " + e.Message);
            adRewardSave = null;
        }
        if(adRewardSave != null) {
            for(int i = 0; i < adRewardSave.Count; i++) {
                // Only not-installed entries are rechecked, so installed and rewarded states never
                // move back.
                if(adRewardSave[i].state == AdRewardSave.APP_STATE_NOT_INTALL) {
                    adRewardSave[i].state = SolviVex.Utils.IsPackageInstalled(adRewardSave[i].appId) ? AdRewardSave.APP_STATE_INSTALLED : AdRewardSave.APP_STATE_NOT_INTALL;
                }
            }
            Save();
        }
        Messenger.AddListener<SelfAdIconData>(SelfAdIconData.AD_ICON_DOWNLOAD_COMPLETED, OnAdIconDownload);
    }

    // save to persistent disk.
    void Save() {
        if (adRewardSave != null) {
            GameSaveData.Instance.Save<List<AdRewardSave>>("AdRewardSave", adRewardSave);
        }
    }

    // icon果真，修改对应广告的icon
    void OnAdIconDownload(SelfAdIconData adIcon) {
        if (adRewardSave == null) {
            return;
        }

        int index = adRewardSave.FindIndex(obj => obj.appId == adIcon.id);
        if (index != -1) {
            adRewardSave[index].icon = adIcon != null ? adIcon.iconUrl : string.Empty;
            Save();
        }
    }

    // 数据初始入淇
    public void InitAds() {
        if(SelfAd.Instance.inited) {
            // If SelfAd isn't initialized, nothing starts and inited stays false, so
            // GetAdRewardList returns an empty list.
            StartCoroutine(AsyncInitAds());    
        }
    }

    IEnumerator AsyncInitAds() {
        bool isEmpty = false;

        if (adRewardSave == null) {
            adRewardSave = new List<AdRewardSave>();
            isEmpty = true;
        }

        List<SelfAdUnitData> allAds = SelfAd.Instance.GetAvailableInstallAds();
        Debug.Log("InitAds allAds: " + (allAds != null ? allAds.Count : 0));

        if (allAds != null) {
            
            foreach (var ad in allAds) {
               
                SelfAdIconData adIconData = SelfAd.Instance.GetRandomIcon(ad.id, false);
                // Waits for a fixed-update step after each ad, spreading the merge over several
                // steps instead of one frame.
                yield return new WaitForFixedUpdate();

                if (isEmpty) // insert always
                {
                    AdRewardSave adSave = new AdRewardSave(ad, adIconData);
                    adRewardSave.Add(adSave);

                    yield return new WaitForFixedUpdate();
                    continue;
                }

                // Existing saved entries only get their icon refreshed and keep their state. New
                // ads go to the front, whereas a first-time list is appended in SelfAd's order.
                int foundIndex = adRewardSave.FindIndex(obj => obj.appId == ad.id);
                if (foundIndex == -1) {
                    AdRewardSave adSave = new AdRewardSave(ad, adIconData);
                    adRewardSave.Insert(0, adSave); // insert front of list
                } else // update save
                {
                    adRewardSave[foundIndex].icon = adIconData != null ? adIconData.iconUrl : string.Empty;
                }
                yield return new WaitForFixedUpdate();
            }
            // Saving happens only when SelfAd returned a list, but inited is set either way.
            Save();
        }
       
        inited = true;
    }

    public void RefreshAllState() {
        // Called first, ahead of the per-entry IsPackageInstalled checks; as in Awake, only
        // not-installed entries can change.
        SolviVex.Utils.GetAllPackages();
        if (adRewardSave != null) {
            for (int i = 0; i < adRewardSave.Count; i++) {
                if (adRewardSave[i].state == AdRewardSave.APP_STATE_NOT_INTALL) {
                    adRewardSave[i].state = SolviVex.Utils.IsPackageInstalled(adRewardSave[i].appId) ? AdRewardSave.APP_STATE_INSTALLED : AdRewardSave.APP_STATE_NOT_INTALL;
                }
            }
            Save();
        }
    }

    public List<AdRewardSave> GetAdRewardList() {
        List<AdRewardSave> sources = new List<AdRewardSave>();
        if (!inited) {
            return sources;
        }

        if (inited && SelfAd.Instance.inited) {
            // Rewarded entries are left out. The result is a new list, so callers can't reorder
            // the stored one.
            List<AdRewardSave> adSaves = adRewardSave.FindAll(obj => { return obj.state == AdRewardSave.APP_STATE_NOT_INTALL  || obj.state == AdRewardSave.APP_STATE_INSTALLED; });
            if (adSaves != null) {
                sources.AddRange(adSaves);
            }
        }
        return sources;
    }

    // 打开市场
    public void OpenMarket(string appId, string url) {
        // appId is not used; only the URL is opened.
        Application.OpenURL(url);
    }

    public void SetRewardGot(string appId) {
        // Marks only the first entry with that id, and saves even when none matches.
        for(int i = 0; i < adRewardSave.Count; i++) {
            if(adRewardSave[i].appId == appId) {
                adRewardSave[i].state = AdRewardSave.APP_STATE_REWARED;
                break;
            }
        }
        Save();
    }

    
}
