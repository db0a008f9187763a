/*
 * One row of the UIMore list. Create instantiates the prefab under a parent with zero local
 * position and unit scale. ShowState then binds an AdRewardSave: it loads the icon, sets the title
 * and description and picks the button. State 1 shows the download button and opens the store, and
 * any other state shows the collect button.
 */
using UnityEngine;
using UnityEngine.UI;
using SolviVex;

public class UIMoreListItem : MonoBehaviour
{
	public Button mBtn;
	public RawImage mImg;
	public Text mTitle;
	public Text mDesc;
	public Text mRewardDownload;
	public Text mRewardColect;
	public GameObject mBtnDownload;   
	public GameObject mBtnCollect;   
	int mRate = 0;
	public const int APP_STATE_NOT_INTALL = 1;
	public const int APP_STATE_INSTALLED = 2;
	public const int APP_STATE_REWARED = 3;
	AdRewardSave mRewardsave = null; 
	
	public static UIMoreListItem Create(Transform parent)
	{
		GameObject go = Instantiate(Resources.Load("Prefabs/UIMoreListItem")) as GameObject;
		go.transform.SetParent(parent);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		UIMoreListItem mListItem = go.GetComponent<UIMoreListItem>();
		return mListItem;
	}
	
	public void ShowState(AdRewardSave rewardsave)
	{
		mRewardsave = rewardsave;
		if(mRewardsave.icon != null &&  !string.IsNullOrEmpty(mRewardsave.icon))
		   StartCoroutine(Utils.SetTexture(this.mImg,mRewardsave.icon));
		mBtn.onClick.RemoveAllListeners();
		// The listener reads mRewardsave only when clicked, so after RefreshState or another
		// ShowState the click acts on the latest save rather than the first one bound.
		mBtn.onClick.AddListener(delegate
		                           {
			if(mRewardsave.state == APP_STATE_NOT_INTALL)// 正要去商场
			{
				Singleton<AdRewardBoard>.Instance.OpenMarket(mRewardsave.appId, mRewardsave.url);
				Singleton<AdSdk>.Instance.UmengOnEvent("UmengMorePlayNowEvent",mRewardsave.appId);
			}
			else// 领取
			{
				// Collecting broadcasts the reward, marks it claimed, then takes this item out of the
				// UIMore list and destroys it.
				Messenger.Broadcast("MESSAGE_REWARDED_DOWNLOAD_COMPLETE");
				Singleton<AdRewardBoard>.Instance.SetRewardGot(mRewardsave.appId);
				GetComponentInParent<UIMore>().RemoveItem(this);
				Destroy(this.gameObject);
				Singleton<AdSdk>.Instance.UmengOnEvent ("UmengMoreGetGiftEvent",mRewardsave.appId);
			}
			
		});
		mTitle.text = mRewardsave.title;
		mDesc.text = mRewardsave.desc;
		#pragma warning disable 0219
		
		// Only state 1 counts as not installed; the installed and rewarded states both show the
		// collect button.
		if(mRewardsave.state == APP_STATE_NOT_INTALL)
		{
			mBtnDownload.SetActive(true);               
			mBtnCollect.SetActive(false);
		}
		else 
		{
			mBtnDownload.SetActive(false);               
			mBtnCollect.SetActive(true);
		}
	}
    /// <summary>
    /// Redraws from the save stored by the last ShowState, so ShowState must have been called
    /// first.
    /// </summary>
    public void RefreshState()
    {
        ShowState(mRewardsave);
    }
	public int GetPriority()
	{
		return mRewardsave.reward;
	}
	public void SetRate(int rate)
	{
		this.mRate = rate;
	}
	
}
