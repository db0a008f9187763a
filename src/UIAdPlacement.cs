/*
 * Shows one self-promotion ad picture in a UI slot and handles taps on it. Create builds the slot
 * from a prefab and stores the ad data, size and tap callback. It then calls SetSize, which sizes
 * the rect and gives the image a blank texture, and then SetAsset. SetAsset asks the ad data for
 * an asset of that size and starts a coroutine that loads the asset's image file from disk into
 * the RawImage. A missing asset or file is broadcast as "AD_PLACEMENT_FILE_NOT_FOUND" with this
 * component. OnClick opens the stored link, reports the click, moves item-size slots on to a
 * random ad unit, then runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAdPlacement : MonoBehaviour
{
    private RectTransform mRectTransform;
    public RawImage mImage;

    private SelfAdUnit mCurrentAsset = null;
    private Callback mClickCallback = null;

    public SelfAdPlacementUnitData adData { get; private set; }
    public SelfAdPlacementSize itemSize { get; private set; }

    public static UIAdPlacement Create(Transform parent, SelfAdPlacementSize size, SelfAdPlacementUnitData data, Callback clickCallback = null)
    {
        // SetParent keeps the world position, so the local position and scale are reset afterwards
        // to sit the slot at the parent's origin.
        GameObject itemObject = Instantiate(Resources.Load("Prefabs/UIAdPlacement")) as GameObject;
        itemObject.transform.SetParent(parent);
        itemObject.transform.localPosition = Vector3.zero;
        itemObject.transform.localScale = Vector3.one;
        UIAdPlacement scorpt = itemObject.GetComponent<UIAdPlacement>();
        scorpt.adData = data;
        scorpt.mRectTransform = itemObject.GetComponent<RectTransform>();
        scorpt.itemSize = size;
        scorpt.mClickCallback = clickCallback;
        // SetSize must run before SetAsset: it uses the rect transform assigned above and creates
        // the texture that the loaded picture later replaces.
        scorpt.SetSize();
        scorpt.SetAsset();
        return scorpt;
    }

    public void SetAsset()
    {
        Debug.Log("SelfAdPlacement: get asset");
        SelfAdUnit asset = adData.GetAdAsset(Singleton<SelfAdPlacement>.Instance.ToString(), itemSize);
        if (asset != null)
        {
            Debug.Log("SelfAdPlacement: assetName: " + asset.assetName);
            // The store link and asset are taken before the image loads, so a tap during loading
            // already opens and reports this asset.
            marketUrl = asset.url;
            mCurrentAsset = asset;
            StartCoroutine(SetAssetTexture(asset));
        }
        else
        {
            Debug.Log("SelfAdPlacement: asset is null");
            Messenger.Broadcast("AD_PLACEMENT_FILE_NOT_FOUND", this);
        }
    }

    public IEnumerator SetAssetTexture(SelfAdUnit asset)
    {
        // An asset without a texture path does nothing here: no broadcast, and the image keeps its
        // current texture.
        if (asset != null && !string.IsNullOrEmpty(asset.texutre))
        {
            string filePath = asset.texutre;
            Debug.Log("SelfAdPlacement: asset file path" + filePath);
            if (System.IO.File.Exists(filePath))
            {
                // The disk path becomes a file URL for WWW, and the coroutine yields once per
                // frame until loading is done.
                filePath = "file:///" + filePath;
                WWW www = new WWW(filePath);
                while (!www.isDone)
                {
                    yield return null;
                }
                // The placeholder or the previous ad's picture is released for the new one.
                Destroy(mImage.texture);
                mImage.texture = www.texture;
                www.Dispose();
                (mImage.texture as Texture2D).filterMode = FilterMode.Point;
                (mImage.texture as Texture2D).Apply();
                // The event label joins asset name and unit id with an underscore, so asset "card"
                // in unit 5 gives "card_5".
                Singleton<AdSdk>.Instance.UmengOnEvent("ad_native_show", asset.assetName + "_" + adData.id);
            }
            else
            {
                Debug.Log("SelfAdPlacement: asset file not found");
                Messenger.Broadcast("AD_PLACEMENT_FILE_NOT_FOUND", this);
            }
        }
    }

    public void SetSize()
    {
        Vector2 size = Vector2.zero;
        // Size values other than these two leave the size at zero.
        switch (itemSize)
        {
            case SelfAdPlacementSize.SIZE_CARD:
                size = new Vector2(550, 300);
                break;
            case SelfAdPlacementSize.SIZE_ITEM:
                size = new Vector2(310, 310);
                break;
        }
        mRectTransform.sizeDelta = size;
        // This blank texture is the placeholder that SetAssetTexture destroys once a picture
        // loads.
        mImage.texture = new Texture2D((int)size.x, (int)size.y, TextureFormat.ARGB32, false);
    }

    public void ReplaceData()
    {
        // When no random unit comes back, the slot keeps its current ad.
        SelfAdPlacementUnitData adUnit = Singleton<SelfAdPlacement>.Instance.GetRandomAdUnit();
        if (adUnit != null)
        {
            adData = adUnit;
            SetAsset();
        }
    }

    /// <summary>
    /// Store link of the current asset, set by SetAsset before its image has loaded.
    /// </summary>
    private string marketUrl;
    public void OnClick()
    {
        Debug.Log("SelfAdPlacement: open url: " + marketUrl);
        Application.OpenURL(marketUrl);
        Singleton<AdSdk>.Instance.UmengOnEvent("ad_native_click", mCurrentAsset.assetName + "_" + adData.id);
        // Only item-size slots rotate to another ad after a tap; card slots keep theirs, and the
        // callback runs after the new load has started.
        if (itemSize == SelfAdPlacementSize.SIZE_ITEM)
            ReplaceData();
        if (mClickCallback != null)
            mClickCallback();
    }
}
