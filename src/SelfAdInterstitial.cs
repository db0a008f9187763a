using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen in-house ad (prefab "UIAdsWindow"), floating over the top dialog as
/// SelfAdQuitDialog does. The picture loads from its local cache file after the window shows.
/// </summary>
public class SelfAdInterstitial : UIFloatDialog
{
    public RawImage uiAdImage;
    public Button uiAdBtn;
    public Button uiCloseBtn;

    protected SelfAdUnit adUnit;

    void Awake()
    {
        uiAdBtn.onClick.AddListener(OnAdClick);
        uiCloseBtn.onClick.AddListener(OnCloseBtn);
    }

    void OnCloseBtn()
    {
        Close(true);
    }

    /// <summary>
    /// Opens the ad's store link and closes the window.
    /// </summary>
    public void OnAdClick()
    {
        if (null != adUnit)
            Application.OpenURL(adUnit.url);
        Close(true);
    }

    public void SetAd(SelfAdUnit adUnit)
    {
        this.adUnit = adUnit;
    }

    public void ShowAdInterstitial()
    {
        Show(true);
        StartCoroutine(SolviVex.Utils.SetTexture(uiAdImage, adUnit.texutre));
    }
}
