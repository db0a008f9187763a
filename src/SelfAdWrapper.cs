/*
 * Adapts the SelfAd singleton to the AdBase interface. Init reads the conf, icon_url and pic_url
 * options, finds the interstitial dialog under the given canvas and initializes SelfAd with those
 * URLs. ChangeParent repeats the dialog lookup when the canvas changes. The banner calls only log
 * and IsBannerLoaded is false, while interstitial readiness comes from SelfAd.IsShowAd.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SolviVex;
using System.Collections.Generic;

public class SelfAdWrapper : AdBase {
	private SelfAd selfAd;

	private GameObject canvasGo;

	private SelfAdInterstitial uiInterstitial;

	public SelfAdWrapper(){
	}

	public override string ToString (){
		return "own";
	}

	public override void Init (GameObject go, AdConfig conf, bool gdprState, Callback<AdBase, AdEvent> callback)
	{
		string adConfigUrl = string.Empty;
		string adIconUrl = string.Empty;
		string adPicUrl = string.Empty;
		// With a null config, base.Init is skipped and SelfAd gets empty URLs. A key that is
		// repeated in the options keeps its last value.
		if (null != conf) {
			base.Init (go, conf, gdprState, callback);
			List<KeyValuePair<string, string>> ownKVs = conf.GetOwnOpts ();
			foreach (KeyValuePair<string, string> kv in ownKVs) {
				if (kv.Key == "conf") {
					adConfigUrl = kv.Value;
				}
				if(kv.Key == "icon_url"){
					adIconUrl = kv.Value;
				}
				if(kv.Key == "pic_url"){
					adPicUrl = kv.Value;
				}
			}
		}

		canvasGo = go;

		// Passing true also finds an inactive dialog. If none exists, ShowInterstitial creates one
		// from the UIAdsWindow prefab when first needed.
		uiInterstitial = canvasGo.GetComponentInChildren<SelfAdInterstitial> (true);
		
		Debug.Log("AdSdk selfad wrapper Init confUrl: "+adConfigUrl);
		Debug.Log("AdSdk selfad wrapper Init iconUrl: "+adIconUrl);
		Debug.Log("AdSdk selfad wrapper Init picUrl: "+adPicUrl);
		
		selfAd = Singleton<SelfAd>.Instance;
		selfAd.Init (adConfigUrl,adIconUrl,adPicUrl);
	}

	public override void ChangeParent (GameObject go){
		base.ChangeParent (go);
		canvasGo = go;
		uiInterstitial = canvasGo.GetComponentInChildren<SelfAdInterstitial> (true);
	}

	public override void ShowBanner ()
	{
		Debug.Log ("SelfAdWrapper ShowBanner");
	}

	public override void HideBanner ()
	{
		Debug.Log ("SelfAdWrapper ShowBanner");
	}

	public override void ShowInterstitial ()
	{
		Debug.Log ("SelfAdWrapper ShowInterstitial");
		SelfAdUnit ad = selfAd.GetAvaiableAd ("interstitial", true);
		ShowInterstitial (ad);
	}

	public void ShowInterstitial(SelfAdUnit adUnit){
		if (null == uiInterstitial) {
			Debug.Log ("uiInterstitial == null create one!");
			uiInterstitial = UIDialog.Create<SelfAdInterstitial> (canvasGo.transform, "UIAdsWindow");
		}
		if(null != adUnit){
			uiInterstitial.SetAd (adUnit);
			uiInterstitial.ShowAdInterstitial ();
		}else {
			Debug.Log("adUnit == null!!!!");
		}
	}

	public override bool IsBannerLoaded ()
	{
		return false;
	}

	public override bool IsInterstitalLoaded ()
	{
		return selfAd.IsShowAd ();
	}
}
