/*
 * Builds one self-ad app from its JSON entry and starts fetching every portrait picture at
 * construction. GetAdAsset makes a weighted random pick among the loaded pictures and returns a
 * SelfAdUnit whose store URL carries a referrer naming the picture and the caller. IsLoaded is
 * true only while the app is not installed and at least one picture has loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class SelfAdUnitData {

	public string url;
	public int priority;
	public string id;
	public string title;
	public string desc;

	public int reward;
	public bool packageInstalled;
	public List<SelfAdUnitAsset> assetsPortrait = new List<SelfAdUnitAsset>();
	public List<SelfAdUnitAsset> assetsLandscape = new List<SelfAdUnitAsset>();

	public SelfAdUnitData(string picUrl, SelfAd.JsonSelfAdJsonApp appConf){
		this.url = appConf.url;
		this.priority = appConf.priority;
		this.id = appConf.id;
		this.title = appConf.title;
		this.desc = appConf.desc;
		this.reward = appConf.reward;

        foreach (string assetInfo in appConf.portrait_pic) {
			// Each entry is "name" or "name,weight". For example, "a.png,3" gives name a.png,
			// priority 3 and URL picUrl + a.png; a bare name gets priority 1, and a non-numeric
			// weight makes int.Parse throw.
			string[] assetStr = assetInfo.Split (new char[] { ',' });
			string assetName = assetStr [0];
			int assetPriority = assetStr.Length > 1 ? int.Parse(assetStr [1]) : 1;
			SelfAdUnitAsset assetItem = new SelfAdUnitAsset ();
			assetItem.assetName = assetName;
			assetItem.assetUrl = picUrl + assetName;
			assetItem.priority = assetPriority;
			assetItem.FetchPicture ();
			this.assetsPortrait.Add (assetItem);
		}
	}

	public SelfAdUnit GetAdAsset(string fromAd){

		SelfAdUnit ad = null;

		SelfAdUnitAsset asset = null;

		List<KeyValuePair<int, SelfAdUnitAsset>> assetsPriority = new List<KeyValuePair<int, SelfAdUnitAsset>> ();

		int sum = 0;
		foreach (SelfAdUnitAsset a in this.assetsPortrait){
			if(a.isLoaded){
				sum += a.priority;
				assetsPriority.Add(new KeyValuePair<int, SelfAdUnitAsset>(sum, a));
			}
		}
		assetsPriority.Reverse ();

		if (assetsPriority.Count > 0) {
			// ra lies in [0, sum), and the walk over the reversed running totals keeps the last
			// key still above ra, so each picture wins with chance priority/sum. If all loaded
			// priorities are zero, no key exceeds ra and null is returned.
			int ra = Random.Range (0, sum);
			foreach (KeyValuePair<int, SelfAdUnitAsset> info in assetsPriority) {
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

			string param = "utm_source=" + Application.identifier + "&utm_campaign=" + asset.assetName + "," + fromAd;
			string str = System.Uri.EscapeDataString (param);

			ad.url = this.url + "&referrer=" + str;
			ad.texutre = asset.assetUrl;
		}

		return ad;
	}

	public bool IsLoaded(){
		// 只考虑应用再安装的情况
		bool result = false;
		if (!this.packageInstalled) {
			foreach (SelfAdUnitAsset asset in this.assetsPortrait) {
				if (asset.isLoaded) {
					result = true;
					break;
				}
			}
		}
		return result;
	}
}
