/*
 * Activates mMask before showing, registers a callback that deactivates it; ClickOK calls DoClose.
 */
using UnityEngine;

public class UITimeOut : UIFloatDialog {

    public GameObject mMask;


	protected override void BeforeShow ()
	{
		mMask.gameObject.SetActive (true);

		afterCloseCallback = () =>
		{
			mMask.gameObject.SetActive(false);
		};
	}

	public void ClickOK() 
	{
		DoClose();
	}

}
