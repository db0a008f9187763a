/*
 * Shows a consent dialog whose two buttons record agreement or refusal in DataGDPRConfirm and then
 * close it. Once the dialog appears the first-show flag is cleared, and the dialog destroys its
 * GameObject after closing.
 */
using UnityEngine;

public class UIGDPRConfirmDialog : UIDialog {

    public UnityEngine.UI.Button mDisagreeBtn;
    public UnityEngine.UI.Button mAgreeBtn;

    private void Awake() {
        mDisagreeBtn.onClick.AddListener(ClickDisagree);
        mAgreeBtn.onClick.AddListener(ClickAgree);
    }

    protected override void AfterShow() {
        base.AfterShow();
        // The flag is cleared as soon as the dialog is shown, before the player picks either
        // button.
        DataGDPRConfirm.Instance.SetGDPRFirstShow(false);
    }
    protected override void AfterClose() {
        base.AfterClose();
        Destroy(gameObject);
    }

    #region Action
    void ClickDisagree() {
        DataGDPRConfirm.Instance.SetGDPRAgreeState(false);
        Close(true);
    }

    void ClickAgree() {
        DataGDPRConfirm.Instance.SetGDPRAgreeState(true);
        Close(true);
    }
    #endregion

	// Update is called once per frame
	void Update () {
		
	}
}
