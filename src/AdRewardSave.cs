/*
 * Holds one advertised app's reward-board entry: its id, install or reward state, text, store
 * link, icon URL and reward amount.
 */
using UnityEngine;

public class AdRewardSave {

    public const int APP_STATE_NOT_INTALL = 1;
    public const int APP_STATE_INSTALLED = 2;
    public const int APP_STATE_REWARED = 3;
    public string appId;
    public int state; //not install 1, 2installed, 3 rewarded
    public string version;
    public string title;
    public string desc;
    public string url;
    public string icon;
    public int reward;

    public AdRewardSave() {
    }

    public AdRewardSave(SelfAdUnitData ad, SelfAdIconData adIconData) {
        appId = ad.id;
        reward = ad.reward;
        // Starts as installed or not installed; only SetRewardGot on the board moves it to
        // rewarded.
        state = SolviVex.Utils.IsPackageInstalled(ad.id) ? APP_STATE_INSTALLED : APP_STATE_NOT_INTALL;
        version = "1.0";
        title = ad.title;
        desc = ad.desc;
        // The tracking parameters are joined with '&', which assumes ad.url already has a query
        // string.
        url = ad.url + "&utm_source=" + Application.identifier + "&utm_campaign=more";
        icon = adIconData != null ? adIconData.iconUrl : string.Empty;
    }
}
