using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Decides where ads stay off (isDog) and where GDPR consent is asked (isTeu), from the remote
/// ip_filter option ("dog=CC,..;eu=CC,..;ip=a.b.c.d,..") and the device's region. No outside
/// service is asked, so the check ends at once.
/// </summary>
public class WatchDog : Singleton<WatchDog>
{
    public bool isInit { get; private set; }
    public bool isDog { get; private set; }
    public bool isTeu { get; private set; }

    /// <summary>
    /// ip is the device's address when known; an empty ip checks the region only.
    /// </summary>
    public void CheckDog(string ip, Callback done)
    {
        AdConfig conf = Singleton<AdSdk>.Instance.conf;
        string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        isDog = false;
        isTeu = false;
        foreach (KeyValuePair<string, string> kv in conf.GetIpFilterOpts())
        {
            List<string> values = new List<string>(kv.Value.Split(','));
            if (kv.Key == "dog" && values.Contains(region))
                isDog = true;
            else if (kv.Key == "ip" && !string.IsNullOrEmpty(ip) && values.Contains(ip))
                isDog = true;
            else if (kv.Key == "eu" && values.Contains(region))
                isTeu = true;
        }
        isInit = true;
        UnityEngine.Debug.Log("WatchDog region: " + region + ", isDog: " + isDog + ", isTeu: " + isTeu);
        if (done != null)
            done();
    }
}
