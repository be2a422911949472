// The clan screen: the player's clan (name, members, chat), or without one the list of clans to look into and join.
// Server events: CLAN_GET and CLAN_JOIN answer the player's clan, role and members; CLAN_SEARCH the clans; a clan's page comes from GetTeamRequest.
using System.Collections;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;

public class ClanPanel : AnimatedPanel
{
	/// <summary>
	/// Static, so it keeps the player's role from the last CLAN_GET or CLAN_JOIN answer for any
	/// code that reads it.
	/// </summary>
	public static string playerClanRole = string.Empty;

	/// <summary>
	/// Order sets the league icon number: index 0 ("Bronze") gives icon 1, and so on.
	/// </summary>
	private static readonly string[] leagueNames = { "Bronze", "Silver", "Gold", "Elite", "Challenger", "Expert" };

	/// <summary>
	/// Empty means the player has no clan. UpdateDisplay switches between the clan view and the
	/// join view on this.
	/// </summary>
	public string teamId = string.Empty;
	/// <summary>
	/// The clan whose page ShowClan last asked for; Join sends this id.
	/// </summary>
	public string chosenClanId = string.Empty;

	public GameObject disableTouch;
	public GameObject clanView;
	public GameObject joinView;
	public UILabel clanNameLabel;
	public UILabel clanDescriptionLabel;
	public UISprite clanIcon;
	public UIGrid memberGrid;
	public ChatPanel chatPanel;
	public GameObject joinTabScrollView;
	public UIGrid clanGrid;
	public WidgetClanListItem clanEntry;
	public WidgetClanJoinInfo joinInfo;
	public Widget_ClanMember memberEntry;

	public override string placeName
	{
		get { return Language.Get("Clan", "PageName"); }
	}

	IEnumerator Start()
	{
		// Subscribes before the wait below, so the handlers are in place before any answer
		// arrives. CLAN_JOIN shares ClanResponse because a join also answers with the player's
		// clan.
		GameClient.SubscribeEvent(ClanResponse, "CLAN_GET");
		GameClient.SubscribeEvent(ClanResponse, "CLAN_JOIN");
		GameClient.SubscribeEvent(SearchResponse, "CLAN_SEARCH");
		UIEventListener.Get(joinInfo.btn_Join).onClick = (go) => Join();

		// CLAN_GET is only sent once GameClient reports it is signed in.
		while (!GameClient.IsAuthenticated)
			yield return null;

		GameClient.SendEventRequest("CLAN_GET");
	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(ClanResponse, "CLAN_GET");
		GameClient.UnsubscribeEvent(ClanResponse, "CLAN_JOIN");
		GameClient.UnsubscribeEvent(SearchResponse, "CLAN_SEARCH");
	}

	protected override void PanelWillShow()
	{
		UpdateDisplay();
	}

	public void UpdateDisplay()
	{
		// teamId stays empty until ClanResponse gets a clan with a teamId.
		bool hasClan = !string.IsNullOrEmpty(teamId);
		disableTouch.SetActive(false);
		clanView.SetActive(hasClan);
		joinView.SetActive(!hasClan);
		chatPanel.gameObject.SetActive(hasClan);
		if (hasClan)
		{
			chatPanel.GetMessages();
		}
		else
		{
			// Closes any open clan page, so the new search result shows as a list.
			BackToList();
			GameClient.SendEventRequest("CLAN_SEARCH");
		}
	}

	private void ClanResponse(GSData data)
	{
		JSONNode json = JSON.Parse(data.JSON);
		JSONNode clan = json["clan"];
		// An answer without a clan leaves teamId empty, and the panel shows the join view.
		teamId = clan["teamId"].Value;
		playerClanRole = json["role"].Value;
		PlayerPrefs.SetString("clanName", clan["clanName"].Value);
		PlayerPrefs.SetString("clanIconName", clan["clanIconSpriteName"].Value);
		clanNameLabel.text = clan["clanName"].Value;
		clanDescriptionLabel.text = clan["clanDescription"].Value;
		clanIcon.spriteName = clan["clanIconSpriteName"].Value;
		ShowMembers(json["members"], memberGrid.transform, false, teamId);
		memberGrid.Reposition();
		// UpdateDisplay runs at once only when alpha is above zero. Otherwise PanelWillShow runs
		// it on the next show.
		if (alpha > 0f)
			UpdateDisplay();
	}

	private void SearchResponse(GSData data)
	{
		JSONArray clans = JSON.Parse(data.JSON)["clans"].AsArray;
		// Clears the old list first, so repeated CLAN_SEARCH answers do not add up.
		ClearEntries<WidgetClanListItem>(clanGrid.transform);
		for (int i = 0; i < clans.Count; i++)
		{
			WidgetClanListItem item = AddEntry(clanEntry, clanGrid.transform);
			item.UpdateJSON(clans[i]);
			// item is declared inside the loop, so each lambda keeps its own entry and opens that
			// entry's clan.
			UIEventListener.Get(item.gameObject).onClick = (go) => ShowClan(item.clanId);
		}
		clanGrid.Reposition();
	}

	public void ShowClan(string clanId)
	{
		// Set before the request returns, so Join uses this clan even if the page failed to load.
		chosenClanId = clanId;
		new GetTeamRequest().SetTeamId(clanId).SetTeamType("CLAN").Send((response) => {
			// On an error the list stays shown and the page is not opened.
			if (response.HasErrors)
				return;
			JSONNode clan = JSON.Parse(response.ScriptData.JSON)["clan"];
			joinInfo.clanName.text = clan["clanName"].Value;
			joinInfo.clanDescription.text = clan["clanDescription"].Value;
			joinInfo.clanIcon.spriteName = clan["clanIconSpriteName"].Value;
			joinInfo.clanInformation.text = clan["clanType"] + "\n" + clan["warFrequency"] + "\n" + clan["atmosphere"];
			// Clan details come from ScriptData, but members come from the first team in the
			// response's own JSON.
			ShowMembers(JSON.Parse(response.JSONString)["teams"][0]["members"], joinInfo.grid, true, clanId);
			joinInfo.grid.GetComponent<UIGrid>().Reposition();
			joinTabScrollView.SetActive(false);
			joinInfo.gameObject.SetActive(true);
		});
	}

	public void BackToList()
	{
		joinInfo.gameObject.SetActive(false);
		joinTabScrollView.SetActive(true);
	}

	public void Join()
	{
		GSRequestData data = new GSRequestData();
		data.AddString("teamId", chosenClanId);
		// The server answers as CLAN_JOIN. ClanResponse then sets teamId, and the panel switches
		// to the clan view if it is showing.
		GameClient.SendEventRequest("CLAN_JOIN", "EVENT_DATA", data, true);
	}

	private void ShowMembers(JSONNode members, Transform grid, bool isSearchView, string clanId)
	{
		// Clears old rows first, so a reloaded member list replaces them instead of growing.
		ClearEntries<Widget_ClanMember>(grid);
		for (int i = 0; i < members.Count; i++)
		{
			JSONNode member = members[i];
			Widget_ClanMember entry = AddEntry(memberEntry, grid);
			entry.clanPanel = this;
			entry.clanId = clanId;
			entry.isSearchView = isSearchView;
			entry.playerId = member["id"].Value;
			// Uses the member's clanRole from scriptData. If it is empty, entry.member is used
			// instead.
			entry.playerClanRole = string.IsNullOrEmpty(member["scriptData"]["clanRole"].Value) ? entry.member : member["scriptData"]["clanRole"].Value;
			int league = System.Array.IndexOf(leagueNames, member["scriptData"]["leagueName"].Value);
			// Example: "Gold" is index 2, giving "mark_league_003_60". An unknown or missing
			// league gives -1, which Mathf.Max turns into 0, so "mark_league_001_60".
			entry.SetInfo(member["displayName"].Value, member["scriptData"]["trophies"].Value, "mark_league_00" + (Mathf.Max(league, 0) + 1) + "_60");
		}
	}

	// Takes a grid's entries away, as a new list replaces them.
	public static void ClearEntries<T>(Transform grid) where T : Component
	{
		foreach (T old in grid.GetComponentsInChildren<T>())
		{
			// Destroy only takes effect at the end of the frame. Deactivating first hides the old
			// row at once, and GetComponentsInChildren skips inactive objects by default, so a
			// second clear in the same frame will not find it.
			old.gameObject.SetActive(false);
			Destroy(old.gameObject);
		}
	}

	// A new entry in a grid, made from its template.
	public static T AddEntry<T>(T template, Transform grid) where T : Component
	{
		// The copy is activated, since the template may be kept inactive.
		T entry = Instantiate(template);
		entry.gameObject.SetActive(true);
		// Setting parent keeps the world scale, so the local scale is reset to one afterwards.
		entry.transform.parent = grid;
		entry.transform.localScale = Vector3.one;
		return entry;
	}
}
