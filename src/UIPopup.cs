/*
 * Popup dialog that shows a dimming mask while open, registers a callback that hides it after
 * closing, and closes on OK.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopup : UIFloatDialog
{

    public GameObject mMask;
    public Text mHintText;

    public Define.LevelType dataLevelType;

    protected override void BeforeShow()
    {
        mMask.gameObject.SetActive(true);
        afterCloseCallback = new Callback(
            () =>
            {
                mMask.gameObject.SetActive(false);
            }
        );
    }

    public void ClickOK()
    {
        DoClose();
    }

}
