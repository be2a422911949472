/*
 * Shows the trophy leaderboard and, when Game.instance reports an active ranking event, a second
 * leaderboard for that event on its own tab. UpdateDisplay, called from PanelWillShow, sends the
 * requests asynchronously: one around-me request for the player's own row and one top-100 request
 * per board. Each top-100 reply fills the first three rows into fixed widgets and the rest into a
 * pool of clones that grows as needed. ShowPlayerProfile passes the chosen player's id to
 * PlayerProfilePanel through its static field and pushes that panel.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public class RankingPanel : AnimatedPanel
{
	private const float offset = 70f;

	public Widget_RankEntry myRankEntry;

	[SerializeField]
	private Widget_RankEntry myRankingEventEntry;

	public UIGrid rankGrid;

	public UIScrollView scrollView;

	[SerializeField]
	private UIGrid rankingEventGrid;

	[SerializeField]
	private UIScrollView rankingEventScrollview;

	public Widget_RankEntry[] topThree;

	public Widget_RankEntry firstEntry;

	public Widget_RankEntry[] rankingEventTopThree;

	public Widget_RankEntry rankingEventFirstEntry;

	public GameObject popUp;

	/// <summary>
	/// Pool of cloned trophy rows from the fourth row onward. Entry k holds row k+3 and is reused
	/// on every refresh.
	/// </summary>
	private List<Widget_RankEntry> entries = new List<Widget_RankEntry>();

	/// <summary>
	/// The same pool for the ranking event board.
	/// </summary>
	private List<Widget_RankEntry> rankingEventEntries = new List<Widget_RankEntry>();

	[SerializeField]
	private UIPanel trophyRankPanel;

	[SerializeField]
	private UIPanel rankingEventPanel;

	[SerializeField]
	private UIToggle btn_TrophyRank;

	[SerializeField]
	private UIToggle btn_RankingEvent;

	[SerializeField]
	private UIGrid tabButtonsGrid;

	/// <summary>
	/// Read by ShowPlayerProfile as the id to open.
	/// </summary>
	[HideInInspector]
	public string selectedPlayerId = string.Empty;

	[SerializeField]
	private GameObject contents;

	public override string placeName
	{
		get
		{
			return Language.Get("Ranking", "PageName");
		}
	}

	protected override void PanelWillShow()
	{
		this.UpdateDisplay();
	}

	protected override void PanelDidShow()
	{
		if (Game.instance.GetFlag("rankingTutorial") == null)
		{
			Tutorial.DoTutorialSeries("ranking", 1);
			Game.instance.SetFlag("rankingTutorial");
		}
	}

	public void UpdateDisplay()
	{
		this.contents.SetActive(true);
		// The event tab button appears only while an event is active, and the tab grid is
		// repositioned to close the gap.
		this.btn_RankingEvent.gameObject.SetActive(Game.instance.hasActiveRankingEvent);
		this.tabButtonsGrid.repositionNow = true;
		this.tabButtonsGrid.Reposition();
		new AroundMeLeaderboardRequest().SetEntryCount(1L).SetLeaderboardShortCode("LB_TROPHIES").Send(delegate(AroundMeLeaderboardResponse response)
		{
			if (response.HasErrors)
			{
				// On an error, the player's own row falls back to the local name and trophy count
				// with rank -1.
				this.myRankEntry.SetInfo(Game.instance.displayName, string.Empty, Game.instance.trophies.ToString(), -1);
			}
			else
			{
				SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(response.JSONString);
				SimpleJSON.JSONArray rows = root["data"].AsArray;
				SimpleJSON.JSONNode myData = new SimpleJSON.JSONNode();
				bool found = false;
				for (int i = 0; i < rows.Count; i++)
				{
					// The player's own row is matched by display name, not by id. When nothing
					// matches, the local fallback with rank -1 is used.
					if (Game.instance.displayName == rows[i]["userName"].Value)
					{
						myData = rows[i];
						found = true;
					}
				}
				if (found)
				{
					this.myRankEntry.SetInfo(myData["userName"], string.Empty, myData["TROPHIES"], myData["rank"].AsInt);
				}
				else
				{
					this.myRankEntry.SetInfo(Game.instance.displayName, string.Empty, Game.instance.trophies.ToString(), -1);
				}
			}
		});
		new LeaderboardDataRequest().SetEntryCount(100L).SetLeaderboardShortCode("LB_TROPHIES").Send(delegate(LeaderboardDataResponse response)
		{
			SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(response.JSONString);
			SimpleJSON.JSONArray rows = root["data"].AsArray;
			SimpleJSON.JSONNode scriptData = SimpleJSON.JSON.Parse(response.ScriptData.JSON);
			// Clan names come from a separate script-data array and are matched to leaderboard
			// rows by index.
			SimpleJSON.JSONNode clanNames = scriptData["clanNameArray"];
			for (int i = 0; i < rows.Count; i++)
			{
				Widget_RankEntry rankEntry = null;
				if (i < 3)
				{
					rankEntry = this.topThree[i];
				}
				else if (i - 3 < this.entries.Count)
				{
					rankEntry = this.entries[i - 3];
				}
				else
				{
					rankEntry = (UnityEngine.Object.Instantiate(this.firstEntry) as Widget_RankEntry);
					this.entries.Add(rankEntry);
				}
				// Zero-padded names keep row order in the names for all 100 requested rows. For
				// example, index 5 becomes RankEntry05.
				rankEntry.name = "RankEntry" + i.ToString("00");
				rankEntry.transform.parent = this.rankGrid.transform;
				rankEntry.transform.localScale = Vector3.one;
				rankEntry.SetInfo(rows[i]["userName"], clanNames[i], rows[i]["TROPHIES"], rows[i]["rank"].AsInt);
				rankEntry.playerId = rows[i]["userId"];
				// Disables the row's button, so tapping a leaderboard row does nothing.
				rankEntry.GetComponent<UIButton>().enabled = false;
			}
			this.rankGrid.repositionNow = true;
		});
		if (Game.instance.hasActiveRankingEvent)
		{
			SimpleJSON.JSONNode activeEvent = Game.instance.GetActiveEvent("Ranking");
			// The event board's short code is built from this event's id, so each event has its
			// own leaderboard.
			string eventId = activeEvent["_id"]["$oid"].Value;
			new AroundMeLeaderboardRequest().SetEntryCount(1L).SetLeaderboardShortCode("LB_RANKING_EVENT.RANKING_EVENT_ID." + eventId).Send(delegate(AroundMeLeaderboardResponse response)
			{
				if (response.HasErrors)
				{
					SimpleJSON.JSONNode currentEvent = Game.instance.GetActiveEvent("Ranking");
					// On an error, the event row falls back to the locally stored ranking points
					// for the event's name, with rank -1.
					int rankingPoints = Game.instance.GetRankingPoints(currentEvent["name"].Value);
					this.myRankingEventEntry.SetInfo(Game.instance.displayName, string.Empty, rankingPoints.ToString(), -1);
				}
				else
				{
					SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(response.JSONString);
					SimpleJSON.JSONArray rows = root["data"].AsArray;
					SimpleJSON.JSONNode myData = new SimpleJSON.JSONNode();
					for (int i = 0; i < rows.Count; i++)
					{
						if (Game.instance.displayName == rows[i]["userName"].Value)
						{
							myData = rows[i];
						}
					}
					this.myRankingEventEntry.SetInfo(myData["userName"], string.Empty, myData["RANKING_POINTS"], myData["rank"].AsInt);
				}
			});
			// Mirrors the trophy board fill, using the event widgets, the event pool and
			// RANKING_POINTS in place of TROPHIES.
			new LeaderboardDataRequest().SetEntryCount(100L).SetLeaderboardShortCode("LB_RANKING_EVENT.RANKING_EVENT_ID." + eventId).Send(delegate(LeaderboardDataResponse response)
			{
				SimpleJSON.JSONNode root = SimpleJSON.JSON.Parse(response.JSONString);
				SimpleJSON.JSONArray rows = root["data"].AsArray;
				SimpleJSON.JSONNode scriptData = SimpleJSON.JSON.Parse(response.ScriptData.JSON);
				SimpleJSON.JSONNode clanNames = scriptData["clanNameArray"];
				for (int i = 0; i < rows.Count; i++)
				{
					Widget_RankEntry rankEntry = null;
					if (i < 3)
					{
						rankEntry = this.rankingEventTopThree[i];
					}
					else if (i - 3 < this.rankingEventEntries.Count)
					{
						rankEntry = this.rankingEventEntries[i - 3];
					}
					else
					{
						rankEntry = (UnityEngine.Object.Instantiate(this.rankingEventFirstEntry) as Widget_RankEntry);
						this.rankingEventEntries.Add(rankEntry);
					}
					rankEntry.name = "RankingEventEntry" + i.ToString("00");
					rankEntry.transform.parent = this.rankingEventGrid.transform;
					rankEntry.transform.localScale = Vector3.one;
					rankEntry.SetInfo(rows[i]["userName"], clanNames[i], rows[i]["RANKING_POINTS"], rows[i]["rank"].AsInt);
					rankEntry.playerId = rows[i]["userId"];
					rankEntry.GetComponent<UIButton>().enabled = false;
				}
				this.rankingEventGrid.repositionNow = true;
			});
		}
	}

	public void ShowPlayerProfile()
	{
		this.HidePopup();
		PlayerProfilePanel playerProfilePanel = UnityEngine.Object.FindObjectOfType<PlayerProfilePanel>();
		// Pushes only if a PlayerProfilePanel exists in the scene and logs an error otherwise.
		if (playerProfilePanel != null)
		{
			PlayerProfilePanel.playerId = this.selectedPlayerId;
			GuiController.instance.PushHomePanel(playerProfilePanel);
		}
		else
		{
			Debug.LogError("Dont have Player Profile Panel object in scene !!!");
		}
	}

	public void HidePopup()
	{
		this.popUp.SetActive(false);
	}

	public void RankPanelTabChange(UIToggle button)
	{
		// Toggles report both on and off changes. Only the newly selected toggle is acted on.
		if (!button.value)
		{
			return;
		}
		// Both tabs are hidden first, then only the chosen one is made visible and activated.
		this.trophyRankPanel.alpha = 0f;
		this.rankingEventPanel.alpha = 0f;
		if (button == this.btn_TrophyRank)
		{
			this.trophyRankPanel.alpha = 1f;
			this.trophyRankPanel.gameObject.SetActive(true);
			this.rankingEventPanel.alpha = 0f;
		}
		else if (button == this.btn_RankingEvent)
		{
			this.rankingEventPanel.alpha = 1f;
			this.rankingEventPanel.gameObject.SetActive(true);
			this.trophyRankPanel.alpha = 0f;
		}
	}
}
