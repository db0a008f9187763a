/*
 * Dialog listing reward apps on a single scroll page. Awake pre-creates 30 list items. BeforeShow
 * hides the banner and deactivates every other UIDialog under Canvas except those with a UIGame,
 * remembering them so CloseWindow can reactivate them and show the banner again. UpdateItemNum
 * resizes the item list to match the reward board's list, and UpdateItemState fills the items over
 * several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UIMore : UIFloatDialog
{
	public UIScrollRectController mScrollController;
	public int rewardRate;
	List<UIMoreListItem> moreItemList = new List<UIMoreListItem>();
	protected List<UIDialog> uiDialogs = new List<UIDialog> ();
	// Use this for initialization
	void Awake ()
	{
		this.mScrollController.SetMaxPageNum (1);

		this.CreateMoreItem ();

	}

	protected override void BeforeShow(){
		Singleton<AdSdk>.Instance.HideBanner ();

        UIDialog[] moreDialog = GameObject.Find("Canvas").GetComponentsInChildren<UIDialog>();
        uiDialogs.Clear ();
		for(int i =0;i < moreDialog.Length;i++){
			if (moreDialog [i] == this || moreDialog [i].GetComponent<UIGame> () != null) {
				continue;
			}

			moreDialog[i].gameObject.SetActive(false);
			uiDialogs.Add (moreDialog [i]);
		}
		this.mScrollController.SetPageNum (1);
        this.mScrollController.LocateTargetHorizontalItem (0, 0, false);
        this.mScrollController.LocateTargetVerticalItem (0, 0, false);
	}

	public void CreateMoreItem()
	{
		for(int i = 0; i < 30; i++)
		{
			UIMoreListItem more =  UIMoreListItem.Create(mScrollController.GetPages()[0].transform);
			moreItemList.Add(more);
		}
	}
	public void UpdateItemNum()
	{
		List<AdRewardSave> rewardsavelist =Singleton<AdRewardBoard>.Instance.GetAdRewardList();
		if(this.moreItemList.Count > rewardsavelist.Count)
		{
			// Surplus items are destroyed from the end, so 30 items and 12 saved rewards removes
			// the last 18.
			int count = this.moreItemList.Count - rewardsavelist.Count;
			for(int i = 0; i <count; i++)
			{
				UnityEngine.Object.Destroy(this.moreItemList[this.moreItemList.Count -1].gameObject);
				this.moreItemList.RemoveAt(this.moreItemList.Count-1);
			}
		}
		else if(this.moreItemList.Count < rewardsavelist.Count)
		{
			int count = rewardsavelist.Count - this.moreItemList.Count;
			for(int i = 0 ; i <count ;i++)
			{
				UIMoreListItem more =  UIMoreListItem.Create(mScrollController.GetPages()[0].transform);
				this.moreItemList.Add(more);
			}
		}
	}

	public void UpdateItemState()
	{
		StartCoroutine (this.AsyncUpdateItemState ());
	}

	IEnumerator AsyncUpdateItemState(){
        if (this.rewardRate == 0){
            this.rewardRate = 1;
        }
        List<AdRewardSave> rewardsavelist = Singleton<AdRewardBoard>.Instance.GetAdRewardList();

		for(int i = 0; i < rewardsavelist.Count; i++)
		{

			if(i < this.moreItemList.Count)
			{
				this.moreItemList[i].SetRate(this.rewardRate);
				this.moreItemList[i].ShowState(rewardsavelist[i]);
			}
			// Yields after every third item to spread the work: 7 rewards are filled across three
			// frames, pausing after items 3 and 6. Rewards beyond the item count are skipped.
			if((i+1)%3 == 0){
				yield return null;
			}
		}
	}

	public void RemoveItem(UIMoreListItem item)
	{
		if(this.moreItemList.Contains(item))
			this.moreItemList.Remove(item);
	}
	
	public override void DoClose()
	{
		// Closing is refused while child float dialogs are still open.
		if (floatSonDialog.Count != 0)
			return;
		
		CloseWindow();
	}
	
	public void CloseWindow()
	{
		for (int i = 0; i < uiDialogs.Count; i++) {
			uiDialogs[i].gameObject.SetActive(true);
		}
		Singleton<AdSdk>.Instance.ShowBanner ();
		Close ();
	}
	protected override void DoAfterClose(){
		if (null != afterCloseCallback) {
			// The callback is cleared after running so it fires once per close. The object is
			// deactivated instead of destroyed, so its items remain for the next show.
			afterCloseCallback ();
			afterCloseCallback = null;
		}
		AfterClose ();
		this.gameObject.SetActive (false);
	}
    void OnApplicationPause()
    {
        Debug.Log("UIMore OnResume");
        // The reward board refreshes first, so each item then redraws from its stored save.
        Singleton<AdRewardBoard>.Instance.RefreshAllState();
        for (int i = 0; i < moreItemList.Count; ++i)
        {
            moreItemList[i].RefreshState();
        }
    }
}
