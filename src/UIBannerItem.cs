/*
 * Builds one banner entry and reacts to taps on it. Create instantiates the prefab and stores the
 * banner type, title and target pictures. It hides the title or description text when that string
 * is empty, sets the button label and starts a coroutine that loads the banner picture and picks
 * the button sprite. The button sprite comes from the sprites loaded in Awake. OnClick reports the
 * tap, then acts on the banner type: topic banners hand the topic library to the click callback,
 * pay banners check the store state and VIP status before showing the pay screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIBannerItem : MonoBehaviour {
    public RawImage mBg;
    public Text mBgTitle;
    public Text mBgDesc;
    public Text mButtonText;
    public Image mButtonBg;
    private string mBannerType;
    private string mBannerTitle;
    private string mTargetPics;
    private string mBannerPicName;
    private Callback<UIDialog> mOnBannerClick;

    private Sprite[] mButtonBgs;

    private void Awake()
    {
        // Awake runs during Instantiate on an active prefab, so this sprite list is filled before
        // Create starts DoSetImage.
        mButtonBgs = Resources.LoadAll<Sprite>("UI");
    }

    public static UIBannerItem Create(Transform parent, string bannerType, string bannerPic, string bannerTitle, string bannerdesc, string buttonTag, string buttonPic, string targetPics, Callback<UIDialog> click)
    {
        GameObject itemObject = Instantiate(Resources.Load("Prefabs/UIBannerItem")) as GameObject;
        itemObject.transform.SetParent(parent);
        itemObject.transform.localPosition = Vector3.zero;
        itemObject.transform.localScale = Vector3.one;
        UIBannerItem scorpt = itemObject.GetComponent<UIBannerItem>();

        scorpt.mBannerType = bannerType;
        scorpt.mBannerTitle = bannerTitle;
        scorpt.mTargetPics = targetPics;
        if (string.IsNullOrEmpty(bannerTitle))
        {
            scorpt.mBgTitle.gameObject.SetActive(false);
        }
        else
        {
            scorpt.mBgTitle.text = bannerTitle;
        }
        if (string.IsNullOrEmpty(bannerdesc))
        {
            scorpt.mBgDesc.gameObject.SetActive(false);
        }
        else
        {
            scorpt.mBgDesc.text = bannerdesc;
        }
        scorpt.mButtonText.text = buttonTag;
        scorpt.SetImage(bannerPic, buttonPic);
        scorpt.mOnBannerClick = click;
        return scorpt;
    }

    private void SetImage(string banner, string button)
    {
        mBannerPicName = banner;
        StartCoroutine(DoSetImage(banner, button));
    }

    private IEnumerator DoSetImage(string banner, string button)
    {
        // A banner named "summer" is looked up as persistentDataPath + "/summer.png" first.
        string filePath = Application.persistentDataPath + "/" + banner + ".png";
        if (System.IO.File.Exists(filePath))
        {
            filePath = "file:///" + filePath;
            WWW www = new WWW(filePath);
            while (!www.isDone)
            {
                yield return null;
            }
            mBg.texture = www.texture;
        }
        else
            mBg.texture = (Texture2D)Resources.Load("Textures/" + banner);

        // The first sprite whose name contains the button string wins; with no match the button
        // keeps its prefab sprite, and an empty string matches the first sprite.
        for (int i = 0; i < mButtonBgs.Length;i++)
        {
            if (mButtonBgs[i].name.Contains(button))
            {
                mButtonBg.sprite = mButtonBgs[i];
                break;
            }
        }
    }

    public void OnClick()
    {
        Singleton<AdSdk>.Instance.UmengOnEvent("banner_click", mBannerPicName);
        // Types are matched by substring with "topic" checked first, so a type containing both
        // words is handled as a topic banner.
        if (mBannerType.Contains("topic"))
        {
            // Title and target pictures are not applied now but stored as a callback on the topic
            // library, which is then passed to the click callback.
            UIControl.gUIControl.uiTopicLibrary.beforeShowCallback = () =>
            {
                UIControl.gUIControl.uiTopicLibrary.SetTitle(mBannerTitle);
                UIControl.gUIControl.uiTopicLibrary.SetItems(mTargetPics);
            };
            if (mOnBannerClick != null)
            {
                mOnBannerClick(UIControl.gUIControl.uiTopicLibrary);
            }
        }
        else if (mBannerType.Contains("pay"))
        {
            // If the store is not ready, a time-out message is shown and nothing else happens; VIP
            // users get no pay screen.
            if (!Singleton<IAPManager>.Instance.ready)
            {
                Debug.Log("IAPManager.Instance.ready = " + Singleton<IAPManager>.Instance.ready);
                UIControl.gUIControl.ShowTimeOut();
                return;
            }
            if (!Singleton<IAPManager>.Instance.IsVIP())
            {
                UIControl.gUIControl.ShowPay();
            }
        }
    }
}
