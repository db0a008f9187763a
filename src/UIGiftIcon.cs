/*
 * Shows a gift icon once AdSdk allows the reward board, checking on each LateUpdate until an icon
 * has been shown.
 */
using UnityEngine;
using UnityEngine.UI;
using SolviVex;

public class UIGiftIcon : MonoBehaviour
{
	public GameObject uiGiftGo;
	public RawImage uiGift;
	public Button uiGiftBtn;
	public bool showMoreDialog = false;
	private bool hasShow = false;

	// Use this for initialization
	void Awake ()
	{
		this.uiGiftGo.SetActive (false);
	}

	void LateUpdate ()
	{
		if(this.hasShow){
			return;
		}
		if (!Singleton<AdSdk>.Instance.IsShowRewardBoard ()) {
			return;
		}
		this.UpdateGiftIcon ();
	}

	void UpdateGiftIcon ()
	{
		this.uiGiftGo.SetActive (false);
		if (this.showMoreDialog) {
			this.uiGiftBtn.onClick.RemoveAllListeners ();
			this.uiGiftBtn.onClick.AddListener (delegate() {
			});
			this.uiGiftGo.SetActive (true);
			this.hasShow = true;
		} else {
			// If SelfAd returns no icon, hasShow stays false and LateUpdate retries on the next
			// frame. Clicking a shown icon opens that ad and immediately picks a new icon, and
			// listeners are cleared first so clicks do not stack.
			SelfAdIconData iconData = Singleton<SelfAd>.Instance.GetRandomIcon (string.Empty, true);
			if (null != iconData) {
				StartCoroutine (Utils.SetTexture (this.uiGift, iconData.iconUrl));
				this.uiGiftBtn.onClick.RemoveAllListeners ();
				this.uiGiftBtn.onClick.AddListener (delegate() {
					Singleton<AdSdk>.Instance.ShowSelfAd (iconData);
					UpdateGiftIcon ();
				});
				this.uiGiftGo.SetActive (true);
				this.hasShow = true;
			}
		}
	}
}
