/*
 * Shows the profile and mission list of the player whose id is in the static playerId.
 * PanelWillShow calls UpdateDisplay, which may clear stale widgets and then sends
 * GET_PLAYER_PROFILE. The reply arrives through the event subscribed in Start and is handled by
 * GetPlayerProfileResponse. That method fills the profile widget, reuses or clones mission
 * entries, destroys the extra ones and stores the count of unclaimed achievements on
 * Game.instance.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public class PlayerProfilePanel : AnimatedPanel
{
	/// <summary>
	/// Chooses whose profile is requested. RankingPanel.ShowPlayerProfile sets it before pushing
	/// this panel.
	/// </summary>
	public static string playerId;

	public UIScrollView scrollView;

	public UIGrid grid;

	public Widget_PlayerProfile widget_PlayerProfile;

	public GameObject widget_MissionEntry;

	[SerializeField]
	private GameObject contents;

	public override string placeName
	{
		get
		{
			return Language.Get("PlayerProfile", "PageName");
		}
	}

	private void Start()
	{
		GameClient.SubscribeEvent(new GameClient.EventDelegate(this.GetPlayerProfileResponse), "GET_PLAYER_PROFILE");
	}

	private void OnDestroy()
	{
		GameClient.UnsubscribeEvent(new GameClient.EventDelegate(this.GetPlayerProfileResponse), "GET_PLAYER_PROFILE");
	}

	private void GetPlayerProfileResponse(GSData data)
	{
		SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(data.JSON);
		SimpleJSON.JSONNode profile = root["playerProfile"];
		this.widget_PlayerProfile.gameObject.SetActive(true);
		this.widget_PlayerProfile.SetInfo(profile["displayName"], profile["clanName"], profile["trophyCount"], profile["attackCount"], profile["defenseCount"], "103", "104");
		// Existing entries are reused by index. i counts how many were reused, so everything from
		// i onward is destroyed after the loop.
		Widget_MissionEntry[] existingEntries = this.grid.GetComponentsInChildren<Widget_MissionEntry>();
		SimpleJSON.JSONArray achievements = root["archivements"].AsArray;
		int unclaimedCount = 0;
		int i = 0;
		for (int j = 0; j < achievements.Count; j++)
		{
			// Achievements whose display flag is false are skipped entirely and are not counted as
			// unclaimed.
			if (achievements[j]["display"].AsBool)
			{
				string progressText = achievements[j]["current"] + "/" + achievements[j]["requirement"];
				// For current 3 and requirement 10 the text is "3/10" and the progress is 0.3.
				float progress = achievements[j]["current"].AsFloat / achievements[j]["requirement"].AsFloat;
				int level = achievements[j]["level"].AsInt;
				string shortCode = achievements[j]["shortCode"].Value;
				string missionName = Language.Get(shortCode, "MissionNames");
				string missionText = Language.Get(shortCode, "MissionText");
				bool earned = achievements[j]["earned"].AsBool;
				bool awarded = achievements[j]["awarded"].AsBool;
				int exp = achievements[j]["exp"].AsInt;
				int gems = achievements[j]["gems"].AsInt;
				// The unclaimed count is kept even while the panel is hidden, so the notice badge
				// stays correct.
				if (earned && !awarded)
				{
					unclaimedCount++;
				}
				// Widgets are touched only while the panel is visible.
				if (this.alpha > 0f)
				{
					Widget_MissionEntry missionEntry = null;
					if (i < existingEntries.Length)
					{
						missionEntry = existingEntries[i];
						i++;
					}
					if (missionEntry == null)
					{
						GameObject entryObject = UnityEngine.Object.Instantiate(this.widget_MissionEntry) as GameObject;
						entryObject.SetActive(true);
						entryObject.transform.parent = this.grid.transform;
						entryObject.transform.localPosition = new Vector3(0f, 0f, 0f);
						entryObject.transform.localScale = Vector3.one;
						missionEntry = entryObject.GetComponent<Widget_MissionEntry>();
					}
					if (missionEntry.expLabel != null)
					{
						missionEntry.expLabel.text = "x" + exp.ToString();
					}
					if (missionEntry.gemsLabel != null)
					{
						missionEntry.gemsLabel.text = "x" + gems.ToString();
					}
					// An earned level-3 mission is shown as complete with a full bar, and its
					// level is raised to 4.
					if (achievements[j]["earned"].AsBool && level == 3)
					{
						progressText = "完了";
						progress = 1f;
						level++;
					}
					missionEntry.shortCode = shortCode;
					missionEntry.SetInfo(missionName, missionText, progressText, progress, level, earned && !awarded);
				}
			}
		}
		Game.instance.noticeEarnArchivement = unclaimedCount;
		int index = i;
		while (index < existingEntries.Length)
		{
			UnityEngine.Object.Destroy(existingEntries[index].gameObject);
			index++;
		}
		this.grid.repositionNow = true;
		this.grid.Reposition();
		this.grid.Reposition();
		// Resets the scroll view to a fixed position with zero clip offset, so the list starts at
		// its top.
		this.scrollView.transform.localPosition = new Vector3(0f, -122f, 0f);
		this.scrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;
	}

	public void DestroyOldEntries()
	{
		// Old widgets are cleared when viewing another player or when the name label still shows
		// its placeholder. Reopening your own loaded profile keeps the old widgets visible until
		// the reply replaces them.
		if (PlayerProfilePanel.playerId != Game.instance.playerId || this.widget_PlayerProfile.playerNameLabel.text == "PlayerName")
		{
			this.widget_PlayerProfile.gameObject.SetActive(false);
			Widget_MissionEntry[] oldEntries = this.grid.GetComponentsInChildren<Widget_MissionEntry>();
			foreach (Widget_MissionEntry oldEntry in oldEntries)
			{
				UnityEngine.Object.Destroy(oldEntry.gameObject);
			}
		}
	}

	public void UpdateDisplay()
	{
		this.DestroyOldEntries();
		this.contents.SetActive(true);
		GSRequestData requestData = new GSRequestData();
		requestData.AddString("playerId", PlayerProfilePanel.playerId);
		GameClient.SendEventRequest("GET_PLAYER_PROFILE", "EVENT_DATA", requestData, false);
	}

	protected override void PanelWillShow()
	{
		this.UpdateDisplay();
	}

	protected override void PanelDidShow()
	{
		base.PanelDidShow();
		if (Game.instance.GetFlag("playerProfileTutorial") == null)
		{
			Tutorial.DoTutorialSeries("info", 1);
			Game.instance.SetFlag("playerProfileTutorial");
		}
	}

	public void GoHome()
	{
		GuiController.instance.GoHome();
	}
}
