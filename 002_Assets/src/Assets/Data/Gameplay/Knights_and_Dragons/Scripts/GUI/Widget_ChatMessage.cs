/*
 * Builds one chat row from a message, an avatar character id, a timestamp and a type. Troop
 * request messages get a narrower text and show the donate widget. The donate button is hidden on
 * messages whose display name matches the local player's. A per-row menu toggle opens a popup that
 * can lead to the sender's player profile.
 */
using UnityEngine;

public class Widget_ChatMessage : MonoBehaviour {

	public UILabel messageLabel;
	public UILabel displayNameLabel;
	public UILabel timeLabel;
	public UI2DSprite avatar;
	public Transform menu;
	public GameObject popUp;
	public GameObject donateWidget;
	public UIButton btn_Donate;

	private System.DateTime time;

	[HideInInspector]
	public string playerId = string.Empty;
	[HideInInspector]
	public string messageType = string.Empty;

	public void SetInfo(string message,  string secretarySprite ,string timeStamp , string type,string displayName ="")
	{
		System.DateTime.TryParse (timeStamp, out time);

		// Elapsed seconds are shown in the largest whole unit of days, hours or minutes, so 150
		// seconds gives 2 mins ago.
		float timeTemp = (float)( System.DateTime.Now - time).TotalSeconds;

		if ((timeTemp / (3600 * 24)) >= 1) {
			timeLabel.text = (int)(timeTemp / (3600 * 24)) + " days ago";
		} else if ((timeTemp / 3600) >= 1) {
			timeLabel.text = (int)(timeTemp / 3600) + " hours ago";
		} else if ((timeTemp / 60) >= 1) {
			timeLabel.text = (int)(timeTemp / 60) + " mins ago";
		}else{
			timeLabel.text = "few seconds ago";
		}
		if(displayNameLabel != null) {
			displayNameLabel.text = displayName;
		}
		messageLabel.text = message;

		if(btn_Donate != null) {

			if(displayName == Game.instance.displayName) {
				btn_Donate.gameObject.SetActive(false);
			}
			else{
				btn_Donate.gameObject.SetActive(true);
			}
		}
		
		messageType = type;
		if (type == "troopRequest") {
			// Troop requests get a 250 text width while the donate widget is visible. All other
			// types use 360 and hide the widget.
			messageLabel.width = 250;
			donateWidget.SetActive(true);
		} else {
			messageLabel.width = 360;
			donateWidget.SetActive(false);
		}

		// The avatar is the icon of the character whose id arrives as secretarySprite.
		CharacterDefinition secretaryDef = CharacterDatabase.instance.GetCharacter(secretarySprite);
		avatar.sprite2D = secretaryDef.LoadIconSprite();


		
	}
	/// <summary>
	/// Closes the popup first, then hands playerId to the profile panel through its static field
	/// before pushing the panel. If no panel is in the scene, it only logs.
	/// </summary>
	public void ShowPlayerProfile()
	{
		HidePopup ();
		PlayerProfilePanel playerProfileObject = FindObjectOfType<PlayerProfilePanel>();
		if (playerProfileObject != null) {
			PlayerProfilePanel.playerId = playerId;
			GuiController.instance.PushHomePanel(playerProfileObject);
		}else
			UnityEngine.Debug.Log("Dont have Player Profile Panel object in scene !!!");
	}
	/// <summary>
	/// Opens only while the menu toggle is on. The popup is placed at the menu and then moved 20
	/// units down in local space.
	/// </summary>
	public void PopUpWillShow()
	{
		if(menu.GetComponent<UIToggle>().value)
		{
			popUp.gameObject.SetActive(true);
			popUp.transform.position = menu.position;
			popUp.transform.localPosition += Vector3.down * 20.0f;
		}
	}
	public void HidePopup()
	{
		menu.GetComponent<UIToggle>().value = false;
		popUp.SetActive (false);
	}
}
