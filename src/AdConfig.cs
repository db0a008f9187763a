/*
 * Reads ad settings from a remote config provider and turns its semicolon-separated key=value
 * strings into flags, counters and option lists. Init must run first. It resets every property to
 * its default, creates and initializes the UnityRemoteConfig provider, then parses the enabled
 * providers and the ad options. Every getter goes through GetValue and ParserParams, so each call
 * returns a fresh list built from the current remote string, and that list is empty when the key
 * has no value.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SolviVex;

public class AdConfig {
	/// <summary>
	/// Null until Init runs, so GetValue and every option getter throw a NullReferenceException if
	/// called before Init.
	/// </summary>
	private RemoteConfigProvider remoteConfig = null;
	/// <summary>
	/// Holds the names whose flag in ad_provider is exactly "1", in source order; Init appends to
	/// it without clearing it.
	/// </summary>
	public List<string> providers = new List<string>();
	public AdConfig() {
	}

	public bool showBanner {
		get;
		private set;
	}
	public bool showInterstitial {
		get;
		private set;
	}
	public bool showRewardedVideo {
		get;
		private set;
	}
	public int showInterval {
		get;
		private set;
	}
	public int showVideoTimes {
		get;
		private set;
	}
	public int menuVideoInterval {
		get;
		private set;
	}
	public int delay {
		get;
		private set;
	}
	/// <summary>
	/// True only once ParseProvider finds a non-empty ad_provider value.
	/// </summary>
	public bool isInit {
		get;
		private set;
	}

	private void SetDefaultValue() {
		showBanner = false;
		showInterstitial = false;
		showRewardedVideo = false;
		showInterval = 0;
		showVideoTimes = 0;
		menuVideoInterval = 0;
		delay = 0;
		isInit = false;
	}

	public void Init() {
		// Defaults are set first, so keys missing from the remote strings leave false or 0. The
		// provider must exist before either parse step reads it.
		SetDefaultValue();
		remoteConfig = new UnityRemoteConfig();
		remoteConfig.Init ();
		ParseProvider();
		ParseAdOpts();
	}

	public string GetValue(string key) {
		return remoteConfig.GetValue(key);
	}

	public List<KeyValuePair<string, string>> GetOpts(string key) {
		string keyValue = GetValue(key);
		return ParserParams(keyValue);
	}

	protected void ParseProvider() {
		string provider = GetValue("ad_provider");
	    if(!string.IsNullOrEmpty(provider)) {
			List<KeyValuePair<string, string>> providerList = ParserParams(provider);
			foreach(KeyValuePair<string, string> kv in providerList) {
				// Example: "fb=1;ironsrc=0" adds only fb; any value other than the exact string
				// "1" leaves a provider out.
				if(kv.Value == "1") {
					providers.Add(kv.Key);
				}
			}
			isInit = true;
		}
	}

	protected void ParseAdOpts() {
		string adOpt = GetValue("ad_opts");
		if(!string.IsNullOrEmpty(adOpt)) {
			List<KeyValuePair<string, string>> adParams= ParserParams(adOpt);
			foreach(KeyValuePair<string, string> kv in adParams) {
				// Unknown keys are ignored and a repeated key overwrites the earlier one, so
				// "banner_on=1;banner_on=0" leaves showBanner false.
				if(kv.Key == "banner_on") {
					showBanner = (kv.Value == "1");
				}
				else if(kv.Key == "full_on") {
					showInterstitial = (kv.Value == "1");
				}
				else if(kv.Key == "rewardedvideo_on") {
					showRewardedVideo = (kv.Value == "1");
				}
			}
		}
		// Parsed independently of ad_opts. Each counter gets SolviVex.Utils.ParserInt with a
		// per-key second argument (3, 100, 10, 0), and absent keys keep the 0 from
		// SetDefaultValue.
		string optExtra = GetValue("full_opts_extra");
		if(!string.IsNullOrEmpty(optExtra)) {
			List<KeyValuePair<string, string>> optExtraParams = ParserParams(optExtra);
			foreach(KeyValuePair<string, string> kv in optExtraParams) {
				if(kv.Key == "times") {
					showInterval = SolviVex.Utils.ParserInt(kv.Value, 3);
				}
				else if(kv.Key == "video_cap") {
					showVideoTimes = SolviVex.Utils.ParserInt(kv.Value, 100);
				}
				else if(kv.Key == "video_menu") {
					menuVideoInterval = SolviVex.Utils.ParserInt(kv.Value, 10);
				}
				else if(kv.Key == "delay") {
					delay = SolviVex.Utils.ParserInt(kv.Value, 0);
				}
			}
		}
	}

	public List<KeyValuePair<string, string>> GetBannerOpts() {
		string bannerOpt = GetValue("banner_opts");
		return ParserParams(bannerOpt);
	}

	public List<KeyValuePair<string, string>> GetInterstitialOpts() {
		string fullOpt = GetValue("full_opts");
		return ParserParams(fullOpt);
	}

	public List<KeyValuePair<string, string>> GetVideoOpts() {
		string videoOpt = GetValue("video_opts");
		return ParserParams(videoOpt);
	}

	public List<KeyValuePair<string, string>> GetAdConfiguration(string provider) {
		string val = GetValue(provider);
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetAdBuildOpts() {
		string val = GetValue("ad_build");
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetOwnOpts() {
		string val = GetValue("own_opts");
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetFBShareOpts() {
		string val = GetValue("fb_share");
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetNotification() {
		string val = GetValue("notification");
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetAppOpts() {
		string val = GetValue("app_opts");
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetIpFilterOpts() {
		string val = GetValue("ip_filter");
		return ParserParams(val);
	}

	public List<KeyValuePair<string, string>> GetPlacementOpts() {
		string val = GetValue("own_n_opts");
		return ParserParams(val);
	}

	/// <summary>
	/// Splits on ';' into segments and on '=' into key and value, keeping only segments with
	/// exactly one '='. Example: "a=1;b=;c;x=y=z;" yields (a,1) and (b,""), while "c", "x=y=z" and
	/// the trailing empty segment are dropped. Order and duplicate keys are kept.
	/// </summary>
	public List<KeyValuePair<string, string>> ParserParams(string paramStr) {
		List<KeyValuePair<string, string>> paramList = new List<KeyValuePair<string, string>>();
		if(!String.IsNullOrEmpty(paramStr)) {
			string[] kvs = paramStr.Split(';');
			foreach(string p in kvs) {
				string[] kv = p.Split('=');
				if(kv.Length == 2) {
					string key = string.IsNullOrEmpty(kv[0]) ? string.Empty : kv[0];
					string val = string.IsNullOrEmpty(kv[1]) ? string.Empty : kv[1];
					Debug.Log("ParserParams key " + key + ", val = " + val);
					KeyValuePair<string, string> keyValue = new KeyValuePair<string, string>(key, val);
					paramList.Add(keyValue);
				}
			}
		}
		return paramList;
	}
}
