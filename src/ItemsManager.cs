/*
 * Owns the saved item record, with its hint count and guide flag, and writes it to GameSaveData
 * under ITEMS_SAVE_NAME. GetData loads the record lazily, and creates and saves a fresh one if
 * none exists. InitHint seeds the count, then hands over to the ItemHint singleton.
 */
using UnityEngine;

public class ItemsManager : Singleton<ItemsManager>
{
    public static string ITEMS_SAVE_NAME = "itemsSaveConfig";
    public static string HINT_CHANGED = "hint_changed";
    public ItemHint hint;
    public bool hintEnabled{
        get; private set;
    }

    private ItemsGameSaver itemsSaver;

    public void Save(){
        GameSaveData.Instance.Save<ItemsGameSaver>(ITEMS_SAVE_NAME, itemsSaver);
    }

    public void InitHint(HintConfig config){
        itemsSaver = GetData();
        // -1 is the unset marker from ItemsGameSaver, so the default count is applied only while
        // the saved count is still -1. It never overwrites a real saved count.
        if(itemsSaver.hintCount == -1){
            itemsSaver.hintCount = config.defaultNum;
            Save();
        }
        hintEnabled = true;

        hint = ItemHint.Instance;
        hint.Init(config);
    }

    public void DisableHint(){
        hintEnabled = false;
        hint = null;
    }

    public ItemsGameSaver GetData(){
        if(itemsSaver==null){
            itemsSaver = GameSaveData.Instance.Load<ItemsGameSaver>(ITEMS_SAVE_NAME);
        }

        if (itemsSaver == null)
        {
            itemsSaver = new ItemsGameSaver();
            Save();
        }

        return itemsSaver;
    }
    public bool HasShowedHintGuide()
    {
        GetData();
        return itemsSaver.hintGuideShowed;
    }

 
}

public class ItemsGameSaver
{
    public bool hintGuideShowed;
    public int hintCount = -1;
}
