/*
 * Sets up AdSdk widgets and FBSdk from a canvas, then runs WatchDog.CheckDog and initializes AdSdk
 * ads only if isDog is false on completion. ShowGDPRDialog needs WatchDog initialized, isDog or
 * isTeu set, and the first-show flag true.
 */
using UnityEngine;
using UnityEngine.UI;


public class AdLogicManager : Singleton<AdLogicManager>
{
	private GameObject canvasGo;

	public void InitAds(Transform canvas)
	{
		// Kept for the CheckDog callback, which runs later and receives no canvas.
		this.canvasGo = canvas.gameObject;
		AdSdk.Instance.InitWidgets(canvas.gameObject);

		FBSdk.Instance.Init();
		WatchDog.Instance.CheckDog(string.Empty, OnCheckDogCompleted);
	}

	private void OnCheckDogCompleted() {
        if (!WatchDog.Instance.isDog) {
			AdSdk.Instance.InitAds(this.canvasGo);
		}
	}

	public void ShowGDPRDialog(Transform canvas) {
		if (!WatchDog.Instance.isInit) {
			return;
		}
		if (WatchDog.Instance.isDog || WatchDog.Instance.isTeu) {
			if (DataGDPRConfirm.Instance.GetGDPRFirstShow()) {
				UIGDPRConfirmDialog dialog = UIDialog.Create<UIGDPRConfirmDialog>(canvas, "UIGDPRConfirmDialog");
				dialog.Show(true);
			}
		}
	}
}
