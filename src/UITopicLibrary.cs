/*
 * Lists paint images for one topic. SetItems jumps to the top, destroys current items and creates
 * a UIPaintImageItem for each picture DataManager returns for the target, keyed by pic_id.
 * GAME_POLY_UPDATE messages only queue file names; the next BeforeShow restarts the update of
 * queued items. DoClose does nothing while float child dialogs are open, otherwise closes and
 * destroys the items afterward. Clicking an item shows loading, prepares the game, makes the game
 * dialog a child, then closes this dialog and the loader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stores;
using DG.Tweening;

public  class UITopicLibrary : UIDialog {

    public Text mTitle;
    public ScrollRect mScroll;
    public Transform mParent;
    private Dictionary<string, UIPaintImageItem> imageMap = new Dictionary<string, UIPaintImageItem>();
    private List<string> imageWillUpdate = new List<string>();


    void Awake()
    {
        Messenger.AddListener<string>(UIControl.GAME_POLY_UPDATE, OnPolyImageUpdate);
    }


    protected override void BeforeShow()
    {
        // Queued names with no item in the map are dropped when the queue is cleared.
        if (imageWillUpdate.Count > 0) {
            foreach (var imageName in imageWillUpdate) {
                if (imageMap.ContainsKey(imageName)) {
                    imageMap[imageName].StartUpdate(0);
                }
            }
            imageWillUpdate.Clear();
        }
    }

    public override void DoClose()
    {
        if (floatSonDialog.Count > 0)
        {
            return;
        }
        afterCloseCallback = () =>
        {
            RemoveItems();
        };
        Close(true);
    }

    public void SetTitle(string title) 
    {
        mTitle.text = title;
    }

    void CreatePaintImageItems(string targetPics)
    {
        List<DataPics> dataPics = Singleton<DataManager>.Instance.GetBannerTargetPics(targetPics);
        for (int i = 0; i < dataPics.Count; i++) 
        {
            UIPaintImageItem image = UIPaintImageItem.Create(mParent, dataPics[i], ItemClick);
            image.StartUpdate(0);
            // Duplicate ids keep the first item in the map; later ones are destroyed at once, since
            // RemoveItems destroys only the items in the map.
            if (!imageMap.ContainsKey(dataPics[i].pic_id))
            {
                imageMap.Add(dataPics[i].pic_id, image);
            }
            else
            {
                Destroy(image.gameObject);
            }
        }
    }

    public void SetItems(string targetPics)
    {
        // A normalized position of 1 is the top of the list.
        mScroll.verticalNormalizedPosition = 1f;
        RemoveItems();
        CreatePaintImageItems(targetPics);
    }

    public void RemoveItems()
    {
        foreach (UIPaintImageItem item in imageMap.Values)
        {
            Destroy(item.gameObject);
        }
        imageMap.Clear();
    }

    void ItemClick() 
    {
        UIControl.gUIControl.Loading(() => {
            UIControl.gUIControl.PreStartGame(() => {
                SetSonDialog(UIControl.gUIControl.uiGame);
                Close(true);
                UIControl.gUIControl.uiLoading.Close(true);
            });
        });
    }

    void OnPolyImageUpdate(string fileName) {
        imageWillUpdate.Add(fileName);
    }
}
