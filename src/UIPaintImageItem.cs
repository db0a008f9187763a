/*
 * Drives one picture tile. The factory methods instantiate a prefab, set the level name and type,
 * and show the loading state. StartUpdate runs UpdateState, which on first run loads the painted
 * or gray thumbnail, fades it in and sets the badges. Later runs reload only when UIControl
 * records a newer level timestamp. OnClick routes to play, rewarded video or payment, and GoToPlay
 * sets the current level and calls the owner's click callback.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using System.Collections;
using SolviVex;

public class UIPaintImageItem : MonoBehaviour
{
	public string mDataLevelName{ get; private set; }
	public Define.LevelType mDataLevelType{ get; private set; }
	public Animation GetCrownInDoneAni;
	public AnimationClip uigetCrownClip;
	public Animation imageNoCompleteAni;

	public GameObject mLoading;
	public RawImage mImage;
	public GameObject mNew;
	public GameObject mVideo;
	public GameObject mPay;
	public GameObject mDone;

	public Text showDailyText;
	public GameObject gDailyDate;
	public GameObject gDailyBGToday;

	public DateTime dailyDate = new DateTime (1970, 1, 1);

	public GameObject[] dateSelectAniImg;

	private Texture2D mLevelPaintedTexture;

	/// <summary>
	/// While set, StartUpdate does nothing, so a refresh asked for during a load is dropped, not
	/// queued.
	/// </summary>
	public bool mUpdating ;
	private int mUpdateTimeStamp;
	private int mTimeStamp;
	private Callback mClickCallback;
	private Coroutine mAutoUpdateCoroutine;

	private bool isPlayed;
	private bool isPromo;
	private int visibleDay;
	public static UIPaintImageItem Create (Transform parent, DataPics pic, Callback click)
	{
		UIPaintImageItem item = Create(parent, pic.pic_id, (Define.LevelType)pic.type, pic.timestamp, click);
		item.isPromo = pic.is_promo;
		item.visibleDay = pic.visible_day;
		return item;
	}

	/// <summary>
	/// SetParent keeps the world transform, so local position and scale are reset afterwards. The
	/// image starts hidden; UpdateState reads that to tell a first load from a refresh.
	/// </summary>
	public static UIPaintImageItem Create (Transform parent, string levelName, Define.LevelType levelType, int timeStamp, Callback click)
	{
		GameObject pi = Instantiate (Resources.Load ("Prefabs/UIPaintImageItem")) as GameObject;
		pi.transform.SetParent (parent);
		pi.transform.localPosition = Vector3.zero;
		pi.transform.localScale = Vector3.one;
		UIPaintImageItem item = pi.GetComponent<UIPaintImageItem> ();
		item.mLoading.SetActive (true);
		item.mImage.gameObject.SetActive (false);
		item.mDataLevelName = levelName;
		item.mDataLevelType = levelType;
		item.mTimeStamp = timeStamp;
		item.mClickCallback = click;
		item.showDailyText.gameObject.SetActive (false);
		return item;
	}

	public static UIPaintImageItem Create (Transform parent, DataDailyPics pic, int dailyDay, Callback click){
		UIPaintImageItem item = DailyCreate(parent ,pic.pic_id, Define.LevelType.video, pic.timestamp, click);
		item.isPromo = pic.is_promo;
		item.visibleDay = pic.visible_day;
		item.showDailyText.text = dailyDay.ToString();
		item.gDailyDate.SetActive(true);
		return item;
	}

	public static UIPaintImageItem DailyCreate (Transform parent, string levelName, Define.LevelType levelType, int timeStamp, Callback click)
	{
		GameObject pi = Instantiate (Resources.Load ("Prefabs/UIDailyImageItem")) as GameObject;
		pi.transform.SetParent (parent);
		pi.transform.localPosition = Vector3.zero;
		pi.transform.localScale = Vector3.one;
		UIPaintImageItem item = pi.GetComponent<UIPaintImageItem> ();
		item.mLoading.SetActive (true);
		item.mImage.gameObject.SetActive (false);
		item.mDataLevelName = levelName;
		item.mDataLevelType = levelType;
		item.mTimeStamp = timeStamp;
		item.mClickCallback = click;
		return item;
	}

	/// <summary>
	/// Today's picture becomes normal type, which OnClick lets play directly; other dates hide the
	/// today background. A date with a time part never equals DateTime.Now.Date.
	/// </summary>
	public void SetDailyDate(DateTime date){
		dailyDate = date;
		if (date == DateTime.Now.Date) {
			mDataLevelType = Define.LevelType.normal;
		} else {
			gDailyBGToday.SetActive(false);
		}
	}

	public void SetClickCallback (Callback click)
	{
		mClickCallback = click;
	}

	public void StartUpdate (float wait)
	{
		if (!mUpdating) {
			mAutoUpdateCoroutine = StartCoroutine (UpdateState(wait));
		}
	}

	public void StopUpdate ()
	{
		if (mUpdating) {
			StopCoroutine (mAutoUpdateCoroutine);
			mUpdating = false;
		}
	}

	IEnumerator UpdateState (float wait)
	{
		mUpdating = true;
		
		// A hidden image means nothing has been shown yet.
		if (!mImage.gameObject.activeSelf) {
			if(wait != 0){
				yield return new WaitForSeconds(wait);
			}
			yield return StartCoroutine (SetPaintTexture (mDataLevelName));
			if (mLevelPaintedTexture == null) {
				Debug.Log ("polyart: no texture fileName=" + mDataLevelName);
				gameObject.SetActive (false);
			} else {
				mImage.texture = mLevelPaintedTexture;
				mLoading.SetActive (false);
				mImage.gameObject.SetActive (true);
				StartCoroutine(ImageFadeIn());
				UpdateTag ();
				mUpdateTimeStamp = Utils.GetTimeStamp ();
			}
		} else {
			
			// Resets alpha to 1, ending any partial fade, before checking whether a newer
			// timestamp calls for a reload.
			Color color = mImage.color;
			color.a = 1;
			mImage.color = color;
			if (UIControl.gUIControl.mLevelsTimeStamp.ContainsKey (mDataLevelName) && mUpdateTimeStamp < UIControl.gUIControl.mLevelsTimeStamp[mDataLevelName]) {
				yield return StartCoroutine (SetPaintTexture (mDataLevelName));
				mImage.texture = mLevelPaintedTexture;
				UpdateTag ();
				mUpdateTimeStamp = Utils.GetTimeStamp ();
			}
			
		}
		yield return null;
		mUpdating = false;
	}

	/// <summary>
	/// Once played, the painted copy is used ("U" prefix, root folder), else the gray copy. Lookup
	/// order: TexturePool, then a PNG under persistentDataPath read through WWW, then Resources.
	/// Example: played level "a12" tries pool key "Ua12", then persistentDataPath/Ua12.png, then
	/// Textures/Ua12.
	/// </summary>
	IEnumerator SetPaintTexture (string dataLevelName)
	{
		isPlayed = isPlayed || DataLevel.Instance.LoadMyWorkLevels ().Contains (mDataLevelName);
		string fileName;
		string folder;
		if (isPlayed) {
			fileName = "U" + dataLevelName;
			folder = "/";
		} else {
			fileName = dataLevelName;
			folder = "/gray/";
		}
		Texture2D origin = TexturePool.Instance.GetTexture (fileName);
		if (origin == null) {
			string filePath = Application.persistentDataPath + folder + fileName + ".png";
			if (File.Exists (filePath)) {
				filePath = "file:///" + filePath;
				WWW www = new WWW (filePath);
				while (!www.isDone) {
					yield return null;
				}
				
				origin = www.texture;
				www.Dispose();
			} else {
				origin = Resources.Load ("Textures" + folder + fileName) as Texture2D;
			}
		}

		mLevelPaintedTexture = origin;
	}

	/// <summary>
	/// Each pass sets alpha to elapsed/0.2, capped at 1, so 0.1 s in alpha is 0.5. The loop ends
	/// once alpha reaches 1.
	/// </summary>
	IEnumerator ImageFadeIn(){
		float duration = 0.2f;
		float startTime = Time.time;
		Color color = mImage.color;
		color.a = 0.2f;
		while(color.a < 1){
			float deltaTime = Mathf.Min(Time.time - startTime, duration);
			color.a = deltaTime / duration;
			mImage.color = color;
			yield return null;
		}
	}
	

	public GameObject imgCrownShadow;
	public GameObject imgCrown;
	/// <summary>
	/// Set by OnClick for an unfinished daily level. The next UpdateTag that finds it finished in
	/// daily mode plays the crown animation once and clears it.
	/// </summary>
	private bool isNeedShowDailyFinishCrown;
	public void UpdateTag ()
	{
		Define.LevelType levelType = mDataLevelType;

		var playDay = DataStatistics.Instance.GetPlayDay();
		isPlayed =  isPlayed || DataLevel.Instance.LoadMyWorkLevels ().Contains (mDataLevelName);

		// VIP turns every level normal, so neither the video nor the pay badge shows.
		if (IAPManager.Instance.IsVIP ()) {
			levelType = Define.LevelType.normal;
		}

		if (playDay == visibleDay && !isPlayed) {
			mNew.SetActive (true);
		} else {
			mNew.SetActive (false);
		}

		// A played level hides both badges whatever its type.
		if (isPlayed || levelType == Define.LevelType.normal) {
			mVideo.SetActive (false);
			mPay.SetActive (false);
		} else if (levelType == Define.LevelType.video) {
			mVideo.SetActive (true);
			mPay.SetActive (false);
		} else if (levelType == Define.LevelType.pay) {
			mVideo.SetActive (false);
			mPay.SetActive (true);
		}
		if (DataLevel.Instance.isFinishedLevel (mDataLevelName)) {
			mDone.SetActive (true);

			if (UIControl.gUIControl.mGameType == Define.GameType.daily) {
				
				imgCrownShadow.transform.localScale = Vector3.one;
				imgCrown.transform.localScale = Vector3.one * 0.25f;
				if (isNeedShowDailyFinishCrown) {
					imgCrownShadow.transform.localScale = Vector3.zero;
					imgCrown.transform.localScale = Vector3.zero;
					GetCrownInDoneAni.Play();
					isNeedShowDailyFinishCrown = false;
				}
			}

		} else {
			mDone.SetActive (false);
		}
	}

	public void OnClick ()
	{
		Debug.Log (dailyDate);
		if (UIControl.gUIControl.mGameType == Define.GameType.daily) {
			UIControl.gUIControl.uiDaily.UmengDailyImageID (mDataLevelName);
			UIControl.gUIControl.uiDaily.UmengDailyIsImageToday (dailyDate);
			DataDailyChallenge.Instance.SetDailyIsPlay(dailyDate);
			DataDailyChallenge.Instance.selectedDate = dailyDate;
			if (DataLevel.Instance.isFinishedLevel (mDataLevelName)) {
				isNeedShowDailyFinishCrown = false;
			} else {
				isNeedShowDailyFinishCrown = true;
			}
		}
		AdSdk.Instance.UmengOnEvent ("picture_click", mDataLevelName);

		if (IAPManager.Instance.IsVIP ()) {
			GoToPlay ();
			return;
		}

		Define.LevelType levelType = mDataLevelType;
		// A played level skips the video unlock, but a pay level still goes through Pay.
		if (levelType == Define.LevelType.normal || (isPlayed && levelType != Define.LevelType.pay)) {
			GoToPlay ();
		} else if (levelType == Define.LevelType.video) {
			WatchVideo ();
		} else if (levelType == Define.LevelType.pay) {
			Pay ();
		}
	}

	/// <summary>
	/// With IS_DEBUG set, the unlock is granted without a video.
	/// </summary>
	public void WatchVideo ()
	{
		if (AdSdk.Instance.IsVideoReady ()) {
			AdSdk.Instance.ShowRewardedVideo(delegate() {
				UIControl.gUIControl.ShowTipUnlock(delegate() {
					GoToPlay();
				});
			});
		} else if (UIControl.gUIControl.IS_DEBUG) {
			UIControl.gUIControl.ShowTipUnlock(delegate() {
				GoToPlay();
			});
		} else {
			UIControl.gUIControl.ShowVideoUnavailable();	
		}
	}

	/// <summary>
	/// Without a ready IAP manager or a network connection, the timeout tip shows.
	/// </summary>
	public void Pay ()
	{
		if (!IAPManager.Instance.ready) {
			Debug.Log("IAPManager.Instance.ready = " + IAPManager.Instance.ready);
			UIControl.gUIControl.ShowTimeOut();
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			UIControl.gUIControl.ShowTimeOut();
			return;
		}

		if (IAPManager.Instance.IsVIP ()) {
			GoToPlay ();
		} else {
			UIControl.gUIControl.ShowPay ();
		}
	}

	private void TryRedirect(){
		string redirectUrl = AdSdk.Instance.GetRedirectUrl ();
		if (!string.IsNullOrEmpty (redirectUrl)) {
			redirectUrl = WWW.UnEscapeURL(redirectUrl);
			Application.OpenURL (redirectUrl);
		}
	}

	/// <summary>
	/// Returns while UIControl already has a current level, which blocks a second start. Otherwise
	/// the tile turns normal, so its badges clear, and then the level becomes current and the
	/// callback runs.
	/// </summary>
	public void GoToPlay ()
	{
		if (UIControl.gUIControl.mCurrentDataLevel != null) {
			return;
		}
		TryRedirect ();
		mDataLevelType = Define.LevelType.normal;
		UpdateTag ();
		UIControl.gUIControl.SetCurrentLevel (mDataLevelName, Define.LevelType.normal);
		if (mClickCallback != null) {
			mClickCallback ();
		}
	}

	/// <summary>
	/// Runs only when passed to StartCoroutine; calling it alone does nothing.
	/// </summary>
	public IEnumerator DoWaitFor(float time, Callback cb){
		yield return new WaitForSeconds (time);
		if (cb != null) {
			cb ();
		}
	}
}
