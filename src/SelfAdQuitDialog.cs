/*
 * Quit dialog that shows a self-ad picture before the player leaves. SetAd must come before
 * ShowQuitDialog, which hides the content and loads the picture from a local file in a coroutine
 * before showing the dialog. The banner is hidden while the dialog is open and shown again after
 * it closes. The exit button closes the dialog and sends the app to the background, while the
 * close and more buttons only close it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelfAdQuitDialog : UIFloatDialog
{
	public RawImage uiAdImage;
	public Button uiCloseBtn;

	protected SelfAdUnit adUnit;
	public UnityEngine.UI.Button uiExitBtn;

	public GameObject uiChild;
	public UnityEngine.UI.Button uiMoreBtn;
	protected List<string> appTagName = new List<string>();
	// Use this for initialization
	void Awake ()
	{
		appTagName = new List<string>();
		uiCloseBtn.onClick.AddListener (onCancelBtn);
		uiExitBtn.onClick.AddListener (OnExitBtn);
		uiMoreBtn.onClick.AddListener (onCancelBtn);
	}

	protected override void BeforeShow(){
		Singleton<AdSdk>.Instance.HideBanner ();
	}
	protected override void AfterClose(){
		Singleton<AdSdk>.Instance.ShowBanner ();
	}

	void OnExitBtn(){
		Close (true);
		Singleton<AdSdk>.Instance.SentToBack ();
	}

	void onCancelBtn(){
		Close (true);
	}

	public void OnAdClick(){
		if (null != adUnit) {
			Application.OpenURL (adUnit.url);
		}
	}

	public void SetAd(SelfAdUnit adUnit){
		Debug.Log ("SetAd adUnit = " + adUnit.assetName);
		this.adUnit = adUnit;
	}

	public void ShowQuitDialog(){
		this.uiChild.SetActive(false);
		StartCoroutine (DoSetTexture ());
	}

	protected IEnumerator DoSetTexture(){
		if(null != this.adUnit){
			string localUrl = this.adUnit.texutre;
			// Texture paths are local files, so the file scheme is added unless already present.
			// If loading fails, the previous image stays but the dialog is still shown.
			if (!localUrl.Contains ("file:///")) {
				localUrl = "file:///" + localUrl;
			}
			WWW www= new WWW(localUrl);
			while( !www.isDone ){
				yield return null;
			}
			Debug.Log ("OnSetTexture www.error = " + www.error);
			Texture2D texture = www.texture;
			if(string.IsNullOrEmpty(www.error) && null != texture){
				uiAdImage.texture = texture;
			}
			www.Dispose();
		}
		OnSetTextureFinish ();

	}

	protected void OnSetTextureFinish (){
		uiChild.SetActive (true);
		Show (true);
	}
}
