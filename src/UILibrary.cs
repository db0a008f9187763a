/*
 * Builds the library screen: a paged banner strip on top and a vertically scrolling grid of
 * picture items below. Awake creates the banners, places the first 12 pictures, and hooks the
 * scroll rect. Scrolling near the bottom loads six more pictures per coroutine, and the banner
 * strip slides up with the content. Ads are added to the pager and between grid items when the ad
 * system is ready, and removed on failure messages. Thumbnail refresh messages are queued and
 * applied the next time the dialog is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UILibrary : UIDialog
{
	public UIScrollRectController mBannerScrollController;
	public ScrollRect mScroll;
	public RectTransform mBannerContent;
	
	private RectTransform mPayBannerPage;
	private RectTransform mBannerAdPlacement;
	private List<DataPics> mAllPics = new List<DataPics> ();
	private List<UIPaintImageItem> mPaintImageItems = new List<UIPaintImageItem> ();
	private List<UIBannerItem> mBannerItems = new List<UIBannerItem> ();
	/// <summary>
	/// True while a batch runs; ScrollCreatePartItems returns early so scroll events cannot start
	/// an overlapping batch.
	/// </summary>
	private bool mIsCreating;
	/// <summary>
	/// Index in mAllPics of the next picture to create; it advances once per created item, so each
	/// batch resumes where the last stopped.
	/// </summary>
	private int beginIndex;

	private Vector2 mDefaultBannerPos;
	private Vector2 mDefaultScrollPos;

	public GameObject dailyTip;
	private List<string> imageWillUpdate = new List<string> ();
	private Dictionary<string, UIPaintImageItem> imageMap = new Dictionary<string, UIPaintImageItem> ();

	void Awake ()
	{
		CreateBannerItems ();
		
		mAllPics = DataManager.Instance.GetAllPics ();
		Debug.Log ("polyart: allpics count=" + mAllPics.Count);
		
		// StartCoroutine runs the loop up to its first yield at once, so the first items exist
		// before the listeners are added. mIsCreating stays true until the end-of-frame wait
		// finishes.
		StartCoroutine (PreCreatePartItems());
		mScroll.onValueChanged.AddListener (ScrollCreatePartItems);
		mScroll.onValueChanged.AddListener (UpdateBannerPosition);

		mDefaultBannerPos = mBannerContent.transform.localPosition;
		mDefaultScrollPos = mScroll.content.transform.localPosition;

		Messenger.AddListener ("AD_PLACEMENT_READY", InsertBannerAdPlacement);
		Messenger.AddListener<UIAdPlacement> ("AD_PLACEMENT_FILE_NOT_FOUND", OnAdPlacementFail);
		Messenger.AddListener<string> (UIControl.GAME_POLY_UPDATE, OnPolyImageUpdate);

		string restPolyName = DataStatistics.Instance.GetRestPolyName ();
		if (!string.IsNullOrEmpty (restPolyName)) {
			float restPolyValue = DataStatistics.Instance.GetRestPolyValue ();
			UIControl.gUIControl.uiGame.SendRestPolyToUmeng (restPolyName, restPolyValue);
			DataStatistics.Instance.ClearRestPoly ();
		}
	}

	/// <summary>
	/// Queued names that have a grid item restart its update with no wait; names without an item
	/// are dropped when the queue is cleared.
	/// </summary>
	protected override void BeforeShow ()
	{
		UpdateDaily ();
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
	/// SetMaxPageNum runs first so that pages[i] exists for each banner record. Pages whose item
	/// came back null are collected and removed after the loop, looked up in the pages list fetched
	/// before any removal.
	/// </summary>
	void CreateBannerItems ()
	{
		var bannersDatas = DataManager.Instance.GetBanners ();
		mBannerScrollController.SetMaxPageNum (bannersDatas.Count);
		
		List<RectTransform> pages = mBannerScrollController.GetPages ();
		List<int> removeList = new List<int> ();
		for (int i = 0; i < bannersDatas.Count; i++) {
			UIBannerItem item = UIBannerItem.Create (pages [i], bannersDatas [i].banner_type, bannersDatas [i].banner_pic, 
				bannersDatas [i].banner_title, bannersDatas [i].banner_desc, 
				bannersDatas [i].button_tag, bannersDatas [i].button_pic, bannersDatas [i].target_pics, BannerItemClick);
			if (item == null) {
				removeList.Add (i);
			} else {
				if (bannersDatas [i].banner_type.Contains ("pay")) {
					mPayBannerPage = pages [i];
				}
				mBannerItems.Add (item);
			}
		}
		for (int i = 0; i < removeList.Count; i++) {
			mBannerScrollController.RemovePage (pages [removeList [i]]);
		}

		if (SelfAdPlacement.Instance.cardIndex >= 0) {
			InsertBannerAdPlacement ();
		}
	}

	void BannerItemClick (UIDialog targetDialog)
	{
		SetSonDialog (targetDialog);
		Close (true);
	}
	
	/// <summary>
	/// Raises the banner by how far the content has moved up from its rest position, clamped to
	/// 0..330. Example: content 120 above rest raises the banner 120; 500 above raises it 330;
	/// below rest gives a negative offset, clamped to 0.
	/// </summary>
	void UpdateBannerPosition (Vector2 pos) {
		float offset = Mathf.Max(mScroll.content.transform.localPosition.y - mDefaultScrollPos.y, 0f);
		float maxPos = 330.0f;

		mBannerContent.transform.localPosition = mDefaultBannerPos + new Vector2(0f, Mathf.Min(maxPos, offset));
	}

	IEnumerator PreCreatePartItems ()
	{
		mIsCreating = true;
		for (int i = 0; i < mAllPics.Count && i < 12; i++) {
			UIPaintImageItem item = UIPaintImageItem.Create (mScroll.content, mAllPics [i], ItemClick);
			item.StartUpdate (0);
			beginIndex++; 
			imageMap.Add (mAllPics[i].pic_id, item);
		}
		
		yield return new WaitForEndOfFrame ();
		mIsCreating = false;
	}
	
	/// <summary>
	/// Creates up to six pictures from beginIndex; with beginIndex 12 and 40 pictures it creates
	/// 12..17. At i = 14 the wait for end of frame spreads the work. With itemStep 5, a content ad
	/// follows the item at index 15.
	/// </summary>
	IEnumerator CreatePartItems ()
	{
		mIsCreating = true;
		int index = beginIndex;
		for (int i = index; i < mAllPics.Count && i < 6 + index; i++) {
			DataPics pics = mAllPics [i];
			UIPaintImageItem item = UIPaintImageItem.Create (mScroll.content, pics, ItemClick);
			item.StartUpdate (0);
			if ((i + 1) % 5 == 0) {
				yield return new WaitForEndOfFrame ();
			}
			if (SelfAdPlacement.Instance.itemStep > 0 && i % SelfAdPlacement.Instance.itemStep == 0) {
				InsertContentAdPlacement ();
			}
			beginIndex++;
			imageMap.Add (mAllPics [i].pic_id, item);
		}
		yield return null;
		mIsCreating = false;
	}

	/// <summary>
	/// verticalNormalizedPosition 0 is the bottom of a ScrollRect, so batches start within the
	/// bottom 10%. Once every picture is placed, a batch still starts but creates nothing.
	/// </summary>
	void ScrollCreatePartItems (Vector2 pos)
	{
		if (mIsCreating) {
			return;
		}
		
		if (mScroll.verticalNormalizedPosition <= 0.1f) {
			StartCoroutine (CreatePartItems ());
		}
	}

	void ItemClick ()
	{
		UIControl.gUIControl.Loading(
			delegate{
				UIControl.gUIControl.PreStartGame(delegate{
					SetSonDialog(UIControl.gUIControl.uiGame);
					Close(true);
					UIControl.gUIControl.uiLoading.Close(false);
				});
			});
	}

	void InsertBannerAdPlacement ()
	{
		if (!SelfAdPlacement.Instance.inited) {
			return;
		}
		if (SelfAdPlacement.Instance.cardIndex >= 0) {
			mBannerAdPlacement = mBannerScrollController.AddPage (SelfAdPlacement.Instance.cardIndex);
			foreach (Transform child in mBannerAdPlacement) {
				GameObject.Destroy (child.gameObject);
			}
			SelfAdPlacementUnitData data = SelfAdPlacement.Instance.GetRandomAdUnit ();
			if (data != null) {
				UIAdPlacement.Create (mBannerAdPlacement, SelfAdPlacementSize.SIZE_CARD, data);
			} else {
				Debug.Log ("SelfAdPlacement: SelfAdPlacementUnitData is null");
				mBannerScrollController.RemovePage (mBannerAdPlacement);
			}
		}
	}

	void InsertContentAdPlacement ()
	{
		if (!SelfAdPlacement.Instance.inited) {
			return;
		}
		SelfAdPlacementUnitData data = SelfAdPlacement.Instance.GetRandomAdUnit ();
		if (data != null) {
			UIAdPlacement.Create (mScroll.content, SelfAdPlacementSize.SIZE_ITEM, data);
		}
		
	}

	/// <summary>
	/// A card failure removes the pager page as well as the view; an item failure only destroys the
	/// view. Other sizes are ignored.
	/// </summary>
	void OnAdPlacementFail (UIAdPlacement ui)
	{
		if (ui.itemSize == SelfAdPlacementSize.SIZE_CARD) {
			mBannerScrollController.RemovePage (mBannerAdPlacement);
			mBannerAdPlacement = null;
			Destroy (ui.gameObject);
		} else if (ui.itemSize == SelfAdPlacementSize.SIZE_ITEM) {
			Destroy (ui.gameObject);
		}
	}

	void OnPolyImageUpdate (string fileName)
	{
		imageWillUpdate.Add (fileName);
	}

	public void ShowMyWorks ()
	{
		JumpTo (UIControl.gUIControl.uiMyWorks);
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

	public void UpdateDaily ()
	{
		if (UIControl.gUIControl.uiDaily.UpdateDailyState ()) {
			dailyTip.SetActive (true);
		} else {
			dailyTip.SetActive (false);
		}
	}

	/// <summary>
	/// With a floating child dialog open, closing does nothing here.
	/// </summary>
	public override void DoClose ()
	{
		if (floatSonDialog.Count > 0) {
			return;
		}
		AdSdk.Instance.SentToBack ();
	}
}
