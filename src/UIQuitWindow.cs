/*
 * Quit window whose Exit closes it and sends the app to the background.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIQuitWindow : UIFloatDialog{

	public void Exit(){
		this.Close (true);
		Singleton<AdSdk>.Instance.SentToBack ();
    }
}
