/*
 * Runs hints against a count held in the saved record of ItemsManager. Init takes the same
 * ItemsGameSaver object that ItemsManager holds, so changes made here are what ItemsManager.Save
 * writes. Every count change saves that record and broadcasts HINT_CHANGED with the new count.
 */
using System;
using UnityEngine;
public struct HintConfig{
    public int defaultNum;
    public Callback showFetch;
    public Callback<UIPoly> runHint;

    public HintConfig(int num, Callback showFetchMethod, Callback<UIPoly> runHintMethod){
        defaultNum = num;
        showFetch = showFetchMethod;
        runHint = runHintMethod;
    }
}

public class ItemHint : Singleton<ItemHint>
{
    private int hintCount;
    private HintConfig hintConfig;

    private ItemsGameSaver saveData;

    public void Init(HintConfig config){
        hintConfig = config;
        saveData = ItemsManager.Instance.GetData();
        Debug.Log("itemHint: init");
    }
    
    public void Show(UIPoly poly)
    {
        // With hints left and a runHint callback set, the hint runs. Otherwise showFetch is tried,
        // and it does nothing unless the count is exactly zero.
        if(hintConfig.runHint != null && saveData.hintCount > 0){
            hintConfig.runHint(poly);
        }else{
            showFetch();
        }
    }

    public void ReduceCount(int num=1){
        // Clamped at zero: a count of 1 reduced by 3 stores 0, not -2.
        saveData.hintCount = Math.Max(0, saveData.hintCount - num);
        ItemsManager.Instance.Save();
        Messenger.Broadcast<int>(ItemsManager.HINT_CHANGED,saveData.hintCount);
    }

    public void AddCount(int num){
        saveData.hintCount = saveData.hintCount + num;
        ItemsManager.Instance.Save();
        Messenger.Broadcast<int>(ItemsManager.HINT_CHANGED,saveData.hintCount);
    }

    public int getCount(){
        return saveData.hintCount;
    }

    public void showFetch(){
        if(saveData.hintCount==0 && hintConfig.showFetch != null){
            hintConfig.showFetch();
        }
    }
}
