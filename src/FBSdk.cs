/*
 * Wraps Facebook SDK setup and link sharing. Share takes a URL from AdSdk, posts it with
 * FB.ShareLink and sends the callback result to the error, cancel or success handler. The success
 * handler sets a flag that TodayShareSuccess reports until FinishTodayShareTask clears it, and it
 * broadcasts a message.
 */
using UnityEngine.Events;
using UnityEngine;
using System;
using Facebook.Unity;

public class FBSdk : Singleton<FBSdk>
{

    AndroidJavaObject sdk;
    const string UNKNOWN_ERROR_MESSAGE = "unknown error message";
    /// <summary>
    /// Only ShareOnSuccess sets this and only FinishTodayShareTask clears it, so one success stays
    /// reported until the task is finished.
    /// </summary>
    bool shareSuccess = false;
    private bool enableSdk = true;
    public void Init()
    {
        // The guard means repeated Init calls start the SDK at most once.
        if (!FB.IsInitialized)
        {
            FB.Init();
        }


    }
    public bool IsInitialized()
    {
        return FB.IsInitialized;
    }
    public void Share()
    {
        var fbShareUrl = AdSdk.Instance.GetFbShareUrl();
        // Error is checked before Cancelled, so a result that has both goes to ShareOnError.
        FB.ShareLink(new Uri(fbShareUrl), string.Empty, string.Empty, null, delegate (IShareResult result) {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("FB.ShareLink result.Error: " + result.Error);
                ShareOnError("ShareLink error!");
            }
            else if (result.Cancelled)
            {
                Debug.Log("FB.ShareLink result.Cancelled: " + result.Cancelled);
                ShareOnCancel("ShareLink cancelled!");
            }
            else
            {
                Debug.Log("FB.ShareLink success!");
                ShareOnSuccess("ShareLink success!");
            }
        });
        // This "Enter" event is logged once ShareLink has been called, whatever the outcome turns
        // out to be.
        AdSdk.Instance.UmengOnEvent("FaceBookShare", "Enter");
    }
    public void ShareOnSuccess(string msg)
    {
        shareSuccess = true;
        AdSdk.Instance.UmengOnEvent("FaceBookShare", "Success");
        // A successful share is announced with the same message name as a completed rewarded
        // video.
        Messenger.Broadcast("MESSAGE_REWARDED_VIDEO_COMPLETE");
    }
    public void ShareOnCancel(string msg)
    {
        AdSdk.Instance.UmengOnEvent("FaceBookShare", "Cancel");
    }
    public void ShareOnError(string msg)
    {
        Debug.Log("ShareOnError msg = " + msg);
    }
    public bool TodayShareSuccess()
    {
        return shareSuccess;
    }
    public void FinishTodayShareTask()
    {
        shareSuccess = false;
    }
}
