/*
 * Reads remote configuration strings through a shared provider interface. The base provider
 * returns an empty string for every key. One subclass reads Umeng online config through the
 * Android Java bridge, and the other reads Unity RemoteSettings. Init must run before GetValue,
 * because GetValue returns an empty string until Init has set ready.
 */
using UnityEngine;

public class RemoteConfigProvider
{
    public bool ready { get; protected set; }

    public virtual void Init()
    {

    }

    public virtual string GetValue(string key)
    {
        return string.Empty;
    }
}

public class UmengRemoteConfig : RemoteConfigProvider
{
    AndroidJavaObject onlineConf;
    AndroidJavaObject activity;

    public override void Init()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The current Android activity is kept because both updateOnlineConfig and getConfigParams
        // take it as an argument.
        activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass agentClass = new AndroidJavaClass("com.umeng.onlineconfig.OnlineConfigAgent");
        onlineConf = agentClass.CallStatic<AndroidJavaObject>("getInstance");
        onlineConf.Call("updateOnlineConfig", activity);
        onlineConf.Call("setDebugMode", true);

        // ready is set right after the update request is sent, not when fetched values arrive.
        ready = true;
    }

    public override string GetValue(string key)
    {
        var value = string.Empty;
        if (ready)
        {
            value = onlineConf.Call<string>("getConfigParams", activity, key);
        }
        return value;
    }

}

public class UnityRemoteConfig : RemoteConfigProvider
{

    public override void Init()
    {
        // The Updated handler only logs. ready is set immediately, without waiting for this event.
        UnityEngine.RemoteSettings.Updated += () =>
        {
            Debug.Log("UnityRemoteConfig UpdatedEventHandler");
        };
        ready = true;
    }

    public override string GetValue(string key)
    {
        var value = string.Empty;
        if (ready)
        {
            value = UnityEngine.RemoteSettings.GetString(key);
        }
        Debug.Log("UnityRemoteConfig GetValue key: " + key + ", value: " + value + ", ready: " + ready);
        return value;
    }
}
