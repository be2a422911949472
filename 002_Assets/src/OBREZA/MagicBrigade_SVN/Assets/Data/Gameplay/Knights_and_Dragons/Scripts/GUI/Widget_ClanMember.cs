/*
 * Represents one clan member or search-result row. It fills labels, sets up an options popup whose
 * buttons depend on the viewer's role and this member's role, and sends requests to load a chosen
 * clan or change this member's role. clanId, playerId and playerClanRole are set on the row before
 * its methods are used. The clan panel's disableTouch blocker is switched on in PopUpChange and
 * switched off, together with the popup, in HidePopUp.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class Widget_ClanMember : MonoBehaviour {

	public UISprite icon;
	public UILabel nameLabel;
	public UILabel trophiesLabel;
	public UILabel roleLabel;

	public GameObject joinTabScrollView;
	public GameObject joinTabViewClan;
	public UILabel chosenClanName;
	public UILabel chosenClanDescription;
	public ClanPanel clanPanel;
	public UIButton btn_Kick;

	public GameObject menu;
	public GameObject popup;
	public GameObject popUpLeaderOption;
	public GameObject popUpSubLeaderOption;
	public GameObject popUpMemberOption;
	public GameObject largeBG;
	public GameObject smallBG;
	public bool isSearchView;

	public string clanId = string.Empty;
	public string playerId = string.Empty;
	public string playerClanRole = string.Empty;
	[HideInInspector]
	public string leader="Leader";
	public string subLeader ="Sub-Leader";
	public string member ="Member";

	/// <summary>
	/// note goes into the trophies label. The role label shows playerClanRole as it stands when
	/// this is called, so set the role first.
	/// </summary>
	public void SetInfo(string name,string note ,string iconSprite )
	{
		nameLabel.text = name;
		trophiesLabel.text = note;
		icon.spriteName = iconSprite;
		roleLabel.text = playerClanRole;

	}

	public void ShowChosenClan()
	{
		// On success, the name and description are read from ScriptData under clan. The join tab
		// then swaps its scroll list for the clan view, and the panel records this clanId as
		// chosen. An error response changes nothing.
		var request = new GetTeamRequest().SetTeamId(clanId)
			.SetTeamType("CLAN");


		request.Send((response) => {
			if(!response.HasErrors)
			{
				var jsonString = SimpleJSON.JSON.Parse(response.JSONString);
				SimpleJSON.JSONNode teams = jsonString["teams"][0];
				SimpleJSON.JSONNode members = teams["members"];
				var jsonString2 = SimpleJSON.JSON.Parse( response.ScriptData.JSON);
				SimpleJSON.JSONNode clanName = jsonString2["clan"]["clanName"];
				SimpleJSON.JSONNode clanDesc = jsonString2["clan"]["clanDescription"];

				joinTabViewClan.SetActive(true);
				joinTabScrollView.SetActive(false);


				clanPanel.chosenClanId = clanId;
				chosenClanName.text  = (string)clanName;
				chosenClanDescription.text = (string)clanDesc;
				



			}
		});
	}
	public void ShowPlayerProfile()
	{
		HidePopUp ();
		PlayerProfilePanel playerProfileObject = FindObjectOfType<PlayerProfilePanel>();
		if (playerProfileObject != null) {
			PlayerProfilePanel.playerId = playerId;
			GuiController.instance.PushHomePanel(playerProfileObject);
		}else
			UnityEngine.Debug.Log("Dont have Player Profile Panel object in scene !!!");
	}

	public void HidePopUp()
	{
		clanPanel.disableTouch.SetActive (false);
		menu.GetComponent<UIToggle>().value = false;
		popup.SetActive (false);
	}
	public void PopUpChange()
	{
		// Does nothing while the popup is already open. Search rows, and viewers who are neither
		// Leader nor Owner, get the small background with no kick button. Leader and Owner viewers
		// get the large background with kick, plus the option set for the member's role. An Owner
		// member gets the small layout with no options.
		if (!popup.activeSelf) {

			clanPanel.disableTouch.SetActive (true);
			popUpLeaderOption.SetActive (false);
			popUpSubLeaderOption.SetActive (false);
			popUpMemberOption.SetActive (false);

			if (isSearchView) {
				btn_Kick.gameObject.SetActive(false);
				largeBG.SetActive(false);
				smallBG.SetActive(true);
			} else {
				if (ClanPanel.playerClanRole == "Leader" || ClanPanel.playerClanRole  == "Owner") {
					largeBG.SetActive (true);
					smallBG.SetActive (false);
					btn_Kick.gameObject.SetActive(true);
		
					switch (playerClanRole) {
					case "Leader":
						popUpLeaderOption.SetActive (true);
						break;
					case "Sub-Leader":
						popUpSubLeaderOption.SetActive (true);
						break;
					case "Member":
						popUpMemberOption.SetActive (true);
						break;
					case "Owner":

						btn_Kick.gameObject.SetActive(false);
						largeBG.SetActive(false);
						smallBG.SetActive(true);
					
						break;
					}
				} else {
						btn_Kick.gameObject.SetActive(false);
						largeBG.SetActive(false);
						smallBG.SetActive(true);
				}
			}
		}
	}
	/// <summary>
	/// Sends UPDATE_PLAYER_CLAN_ROLE with playerId and the new role. Only a successful response
	/// updates the label and the stored role and closes the menu and popup.
	/// </summary>
	public void UpdatePlayerClanRole(string role)
	{
		GSRequestData eventData = new GSRequestData();
		eventData.AddString("playerId", playerId);
		eventData.AddString("role", role);
		new GameSparks.Api.Requests.LogEventRequest()
			.SetEventKey("UPDATE_PLAYER_CLAN_ROLE")
				.SetEventAttribute("EVENT_DATA", eventData)
				.Send((response) => {
					if(!response.HasErrors) {
						roleLabel.text = role;
						playerClanRole = role;
						menu.GetComponent<UIToggle>().value = false;
						popup.SetActive(false);
					}
				});
	}
	public void VisitPlayerMap()
	{
		// The target player reaches the scene through OtherVillageSceneController's static
		// playerId. The scene loads directly when there is no LevelLoader, otherwise through the
		// loader's transition.
		if (LevelLoader.instance == null) {
			OtherVillageSceneController.playerId = playerId;
			Application.LoadLevel ("OtherVillage");
		} else {
			Debug.Log("OtherVillage Load Transition");
			OtherVillageSceneController.playerId = playerId;
			LevelLoader.LoadLevel ("OtherVillage", true);
		}
	}
}
