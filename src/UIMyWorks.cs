/*
 * Lists the player's saved works as picture items, newest first. Awake loads the work list,
 * creates the six newest items, and hooks scrolling so that nearing the bottom adds ten older
 * ones. Each show inserts works added since the last load at the top and replaces the stored list.
 * Thumbnail refresh messages are queued and applied on show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIMyWorks : UIDialog
{
	public ScrollRect mScroll;
	public Transform mParent;
	public GameObject dailyTip;

	/// <summary>
	/// Work names in load order with the newest last, which is why items are created walking back
	/// from the end.
	/// </summary>
	private List<string> mMyWorksData = new List<string> ();
	private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem> ();
	private bool mIsCreating;
	private int beginIndex;

	private List<string> imageWillUpdate = new List<string> ();
	private Dictionary<string, UIPaintImageItem> imageMap = new Dictionary<string, UIPaintImageItem> ();

	void Awake ()
	{
		mMyWorksData = DataLevel.Instance.LoadMyWorkLevels ();
		PreCreatePartItems ();
		mScroll.onValueChanged.AddListener (ScrollCreatePartItems);

		Messenger.AddListener<string> (UIControl.GAME_POLY_UPDATE, OnPolyImageUpdate);
	}

	/// <summary>
	/// When the loaded list is longer, its extra tail entries get items placed as first siblings.
	/// Example: stored 8, loaded 10: entry 8 is inserted, then entry 9 above it. Adding them to
	/// mPaintImageItems keeps the count-from-the-end index of CreatePartItems in step with the
	/// grown list.
	/// </summary>
	protected override void BeforeShow(){
		UpdateDaily ();
		List<string> workDatas = DataLevel.Instance.LoadMyWorkLevels ();
		if (workDatas.Count > mMyWorksData.Count) {
			mScroll.verticalNormalizedPosition = 1;
			mIsCreating = true;
			for (int i = mMyWorksData.Count; i < workDatas.Count; i++) {
				DataLevelSave ds = DataLevel.Instance.LoadLevel (workDatas [i]);
				UIPaintImageItem item = UIPaintImageItem.Create (mParent, ds.fileName, ds.levelType, 0, ItemClick);
				item.transform.SetAsFirstSibling ();
				mPaintImageItems.Add (item);
				item.StartUpdate (0);
				if (!imageMap.ContainsKey (workDatas [i])) {
					imageMap.Add (workDatas [i], item);
				}
			}
			mIsCreating = false;
		}

		mMyWorksData.Clear ();
		mMyWorksData.AddRange (workDatas);

		if (imageWillUpdate.Count > 0) {
			foreach (string fileName in imageWillUpdate) {
				if (imageMap.ContainsKey (fileName)) {
					imageMap [fileName].StartUpdate (0);
				}
			}
			imageWillUpdate.Clear ();
		}
	}

	/// <summary>
	/// Walks backwards over up to six works; with 8 works it loads indexes 7 down to 2.
	/// </summary>
	void PreCreatePartItems ()
	{
		mIsCreating = true;
		for (int i = 0; i < mMyWorksData.Count && i < 6; i++) {
			int index = mMyWorksData.Count - 1 - i;
			DataLevelSave data = DataLevel.Instance.LoadLevel (mMyWorksData [index]);
			UIPaintImageItem item = UIPaintImageItem.Create (mParent, data.fileName, data.levelType, 0, ItemClick);
			item.StartUpdate (0);
			mPaintImageItems.Add (item);
			if (!imageMap.ContainsKey (mMyWorksData [index])) {
				imageMap.Add (mMyWorksData [index], item);
			}
		}
		mIsCreating = false;
	}

	void ScrollCreatePartItems (Vector2 pos)
	{
		if (mIsCreating) {
			return;
		}
		if (mScroll.verticalNormalizedPosition <= 0.2f) {
			StartCoroutine (CreatePartItems ());
		}
	}

	/// <summary>
	/// Starts at the number of items created so far and adds up to ten older works. Example: 6
	/// items, 20 works: i runs 6..15, index 13 down to 4, with a frame-end wait after i = 9 and i =
	/// 14. Keys already in imageMap are not added twice.
	/// </summary>
	IEnumerator CreatePartItems ()
	{
		mIsCreating = true;
		beginIndex = mPaintImageItems.Count;
		for (int i = beginIndex; i < mMyWorksData.Count && i < beginIndex + 10; i++) {
			int index = mMyWorksData.Count - 1 - i;
			DataLevelSave data = DataLevel.Instance.LoadLevel (mMyWorksData [index]);
			UIPaintImageItem item = UIPaintImageItem.Create (mParent, data.fileName, data.levelType, 0, ItemClick);
			item.StartUpdate (0);
			mPaintImageItems.Add (item);
			if (!imageMap.ContainsKey (mMyWorksData [index])) {
				imageMap.Add (mMyWorksData [index], item);
			}
			if((i + 1) % 5 == 0) {
				yield return new WaitForEndOfFrame();
			}
		}
		mIsCreating = false;
	}

	void ItemClick ()
	{
		UIControl.gUIControl.Loading(
			delegate(){
				UIControl.gUIControl.PreStartGame(delegate(){
					SetSonDialog(UIControl.gUIControl.uiGame);
					Close(true);
					UIControl.gUIControl.uiLoading.Close(true);
				});
			});
	}

	public void UpdateDaily ()
	{
		if (UIControl.gUIControl.uiDaily.UpdateDailyState ()) {
			dailyTip.SetActive (true);
		} else {
			dailyTip.SetActive (false);
		}
	}

	void OnPolyImageUpdate (string fileName)
	{
		imageWillUpdate.Add (fileName);
	}

	public void ShowLibrary ()
	{
		JumpTo (UIControl.gUIControl.uiLibrary);
	}

	public void ShowOption ()
	{
		JumpTo (UIControl.gUIControl.uiOption);
	}

	public void ShowDaily ()
	{
		UIControl.gUIControl.mGameType = Define.GameType.daily;
		UIControl.gUIControl.uiDaily.UmengClickDailyTimes ();
		JumpTo (UIControl.gUIControl.uiDaily);
	}

	public override void DoClose ()
	{
		
	}
}
