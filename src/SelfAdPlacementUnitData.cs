/*
 * Builds one placement ad from its JSON app entry and picks a picture for a requested size. The
 * constructor turns each pic name under each size key into an asset and starts fetching it at
 * once. GetAdAsset considers only assets that have finished loading and whose size matches the key
 * the SelfAdPlacement singleton gives for the size; it makes a weighted random pick and wraps it
 * in a SelfAdUnit with a tagged store URL.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class SelfAdPlacementUnitData {

	public string url;
	public int priority;
	public string id;
	public string title;
	public string desc;

	public int reward;
	public bool packageInstalled;
	public List<SelfAdPlacementUnitAsset> assets = new List<SelfAdPlacementUnitAsset>();
	public Dictionary<string, List<string>> pics;

	public SelfAdPlacementUnitData(SelfAdPlacement.JsonSelfAdJsonApp appConf){
		this.url = appConf.url;
		this.priority = appConf.priority;
		this.id = appConf.id;
		this.title = appConf.title;
		this.desc = appConf.desc;
		this.pics = appConf.pics;

		// The dictionary key becomes each asset's size tag, which GetAdAsset compares against, and
		// the URL joins a fixed base, the app id and the pic name.
		foreach (KeyValuePair<string, List<string>> kv in this.pics) {
			foreach(string assetName in kv.Value){
				SelfAdPlacementUnitAsset assetItem = new SelfAdPlacementUnitAsset ();
				assetItem.assetName = assetName;
				assetItem.assetUrl = "http://assets.example/placement/" + appConf.id + "/" + assetName;
				assetItem.size = kv.Key;
				assetItem.FetchPicture ();
				this.assets.Add (assetItem);
			}
		}
	}

	public SelfAdUnit GetAdAsset(string fromAd, SelfAdPlacementSize size){

		SelfAdUnit ad = null;

		SelfAdPlacementUnitAsset asset = null;

		List<KeyValuePair<int, SelfAdPlacementUnitAsset>> assetsPriority = new List<KeyValuePair<int, SelfAdPlacementUnitAsset>> ();

		int sum = 0;
		foreach (SelfAdPlacementUnitAsset a in this.assets){
			if(a.isLoaded && a.size == Singleton<SelfAdPlacement>.Instance.GetKeyBySize(size)){
				sum += a.priority;
				assetsPriority.Add(new KeyValuePair<int, SelfAdPlacementUnitAsset>(sum, a));
			}
		}
		// Running totals are reversed so the walk goes from the largest down. With priorities 1,
		// 2, 3 the list is (6,c),(3,b),(1,a); ra=2 passes c and b, stops at a and picks b, so each
		// asset wins with chance priority/sum.
		assetsPriority.Reverse ();

		if (assetsPriority.Count > 0) {
			int ra = Random.Range (0, sum);
			foreach (KeyValuePair<int, SelfAdPlacementUnitAsset> info in assetsPriority) {
				if (info.Key > ra) {
					asset = info.Value;
				} else {
					break;
				}
			}
		}

		if (asset != null) {
			ad = new SelfAdUnit ();
			ad.assetName = asset.assetName;

			string param = "utm_source=" + Application.identifier + "&utm_campaign=native," + fromAd;
			string str = System.Uri.EscapeDataString (param);

			ad.url = this.url + "&referrer=" + str;
			ad.texutre = asset.assetUrl;
		}

		return ad;
	}

	public bool IsLoaded(){
		// 只考虑应用再安装的情况
		bool result = false;
		// An installed app is never reported as loaded; otherwise one loaded picture is enough.
		if (!this.packageInstalled) {
			foreach (SelfAdPlacementUnitAsset asset in this.assets) {
				if (asset.isLoaded) {
					result = true;
					break;
				}
			}
		}
		return result;
	}
}
