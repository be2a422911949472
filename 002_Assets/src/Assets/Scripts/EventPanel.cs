/*
 * Shows the event notice once while Game.instance.showEvent is set, and skips it when the player
 * ticked "hide today" on the current day of the month. Each time the panel is enabled, it
 * downloads two text files, one after the other, into the body and title labels. When it shows, it
 * hides the village-attacked messages panel if that panel is fully visible, and HidePanel brings
 * that panel back.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Core;
using System;

public class EventPanel : PanelController
{
	#region Instance

	private static EventPanel _instance = null;
	public static EventPanel instance{
		get{
			return _instance;
		}
	}

	void Awake ()
	{
		_instance = this;
	}

	#endregion

	static bool hasBeenShowed;

	[SerializeField]
	private UIToggle hideTodayCheckbox;
	[SerializeField]
	private UILabel downloadedTextLabel;
	[SerializeField]
	private UILabel titleTextLabel;

	public string textFileUrl = "http://banner.example/banner/event.txt";
	public string titleTextFileUrl = "http://banner.example/banner/event.txt";

	public bool showAttackedMessageAfterPop;

	void Start ()
	{
		if(Game.instance.showEvent){
			// Only the day of the month is stored and compared. A stored 0 means "not hidden", and
			// DateTime.Day runs from 1 to 31, so 0 never matches.
			if(DateTime.Now.Day != PlayerPrefs.GetInt("dayToHide",0)){
				Show();
				Game.instance.showEvent=false;
			}
		}
	}

	public void HidePanel(){
		// The checkbox state is saved on every close, so unticking it clears an earlier hide.
		OnHideTodayChange ();

		Hide ();

		if (showAttackedMessageAfterPop) {
			GuiController.instance.villageAttackedMessagesPanel.UpdateDisplay();
			GuiController.instance.villageAttackedMessagesPanel.Show();
		}
	}

	protected override void PanelWillShow()
	{
		if (GuiController.instance.villageAttackedMessagesPanel.gameObject.activeSelf && GuiController.instance.villageAttackedMessagesPanel.alpha == 1f) {
			GuiController.instance.villageAttackedMessagesPanel.HidePanel ();
			showAttackedMessageAfterPop = true;
		}
	}

	void OnEnable() 
	{
		DoDownload ();
	}

	public void DoDownload ()
	{
		StartCoroutine( DownloadTextFile() );
	}

	IEnumerator DownloadTextFile() {
		WWW www = new WWW (textFileUrl);
		yield return www;
		string myText = www.text;  
		if(downloadedTextLabel)
		{
			downloadedTextLabel.text = myText;
		}
		
		www.Dispose();
		www=null;
		
		www = new WWW (titleTextFileUrl);
		yield return www;
		myText = www.text;  
		if(titleTextLabel)
		{
			titleTextLabel.text = myText;
		}
		
		www.Dispose();
		
	}
	
	public void OnHideTodayChange()
	{
		if(hideTodayCheckbox.value){
			PlayerPrefs.SetInt("dayToHide",DateTime.Now.Day);
		}else{
			PlayerPrefs.SetInt("dayToHide",0);
		}
	}
}
