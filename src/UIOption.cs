/*
 * Settings screen: keeps the sound and music toggles in step with DataSetting, and offers rating,
 * a contact mail, the guide and navigation to the other screens.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOption : UIDialog
{
	//Value for toggle in option menu
	public Toggle ToggleSound,ToggleHighlight,ToggleMusic;
	public GameObject dailyTip;
	
	/// <summary>
	/// Listeners are attached before isOn is loaded. Setting isOn to a different value fires the
	/// listener, which writes the same saved value back.
	/// </summary>
	void Start ()
	{
		//Add listeners to toggles
		if(ToggleSound != null){
			ToggleSound.onValueChanged.AddListener (ClickToggleSound);
			ToggleSound.isOn = DataSetting.Instance.GetGameSound ();
		}
		if(ToggleMusic != null){
			ToggleMusic.onValueChanged.AddListener (ClickToggleMusic);
			ToggleMusic.isOn = DataSetting.Instance.GetMusic ();
		}
	}
	
	protected override void BeforeShow(){
		base.BeforeShow ();
		UpdateDaily ();
	}

	public void ClickToggleSound (bool isOn)
	{
		DataSetting.Instance.SetGameSound (isOn);
	}
	
	public void ClickToggleMusic (bool isOn)
	{
		DataSetting.Instance.SetMusic (isOn);
	}
	
	public void Rate ()
	{
		Application.OpenURL ("market://details?id=" + Application.identifier);
	}

	public void Contact ()
	{
		string email = AdSdk.Instance.GetContactEmail ();
		string subject = MyEscapeURL ("My Subject");
		string body = MyEscapeURL ("My Body\r\nFull of non-escaped chars");
		Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	public void HowToPlay ()
	{
		UIControl.gUIControl.ShowGuide ();
	}

	private string MyEscapeURL (string url){
		return WWW.EscapeURL(url).Replace("+","%20");
	}
	
	public void UpdateDaily ()
	{
		if (UIControl.gUIControl.uiDaily.UpdateDailyState ()) {
			dailyTip.SetActive (true);
		} else {
			dailyTip.SetActive (false);
		}
	}

	public void ShowLibrary ()
	{
		JumpTo (UIControl.gUIControl.uiLibrary);
	}

	public void ShowMyWorks ()
	{
		JumpTo (UIControl.gUIControl.uiMyWorks);
	}

	public void ShowDaily ()
	{
		UIControl.gUIControl.uiDaily.UmengClickDailyTimes ();
		UIControl.gUIControl.mGameType = Define.GameType.daily;
		JumpTo (UIControl.gUIControl.uiDaily);
	}

	public override void DoClose ()
	{
		
	}
}
