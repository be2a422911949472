/*
 * Shows a ranking or rescue event. It picks the active event, fills a top-100 list and a list of
 * players around the player from two leaderboard requests, shows the player's points, and builds
 * point-reward and rank-reward rows from the event data. UpdateDisplay runs on each show. The two
 * leaderboard callbacks fill their grids later, when the responses arrive, while the points label
 * and reward rows are set at once. Rank rows are pooled in lists and reused across calls. The tab
 * handler shows one of four panels by alpha, and falls back to the top-100 panel when the
 * around-me request failed.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using SimpleJSON;
using System;

public class RankingPointEventPanel : AnimatedPanel {
	public Widget_RankEntry[] topThree;
	public Widget_RankEntry[] aroundMeTopThree;
	public Widget_RankEntry firstEntry;
	public Widget_RankEntry myEntry;
	public Widget_RankingRewardEntry rankingRewardEntry;

	[SerializeField]
	private UIGrid gr_TabButtons;

	[SerializeField]
	private UIToggle top100Toggle;

	[SerializeField]
	private UIToggle aroundMeToggle;

	[SerializeField]
	private UIToggle pointRewardsToggle;

	[SerializeField]
	private UIToggle rankRewardsToggle;

	[SerializeField] 
	private UIPanel top100Panel;

	[SerializeField] 
	private UIPanel aroundMePanel;

	[SerializeField] 
	private UIPanel pointRewardsPanel;

	[SerializeField] 
	private UIPanel rankRewardsPanel;

	[SerializeField]
	private UIGrid top100RankGrid;

	[SerializeField]
	private UIScrollView top100RankScrollview;

	[SerializeField]
	private UIGrid aroundMeRankGrid;

	[SerializeField]
	private UIScrollView aroundMeRankScrollview;

	[SerializeField]
	private UIGrid pointRewardsGrid;

	[SerializeField]
	private UIScrollView pointRewardsScrollview;

	[SerializeField]
	private UIGrid rankRewardsGrid;

	[SerializeField]
	private UIScrollView rankRewardsScrollview;

	[SerializeField] 
	private GameObject contents;

	[SerializeField]
	private UILabel lb_MyPoints;

	/// <summary>
	/// Set when the around-me request returns errors; the tab handler then shows the top-100 panel
	/// in place of the around-me panel.
	/// </summary>
	private bool _notInLeaderboard;

	List<Widget_RankEntry> entries = new List<Widget_RankEntry>();
	List<Widget_RankEntry> aroundMeEntries = new List<Widget_RankEntry>();

	List<Widget_RankingRewardEntry> pointRewardEntries = new List<Widget_RankingRewardEntry>();
	List<Widget_RankingRewardEntry> rankRewardEntries = new List<Widget_RankingRewardEntry>();

	/// <summary>
	/// Ranking takes precedence when both event flags are set; returns null when neither is active,
	/// and UpdateDisplay indexes into the result directly, so it expects one of the two events to
	/// be active.
	/// </summary>
	public JSONNode eventData {
		get {
			if (Game.instance.hasActiveRankingEvent) {
				return Game.instance.GetActiveEvent ("Ranking");
			} else if (Game.instance.hasActiveRescueEvent) {
				return Game.instance.GetActiveEvent ("Rescue");
			}
			return null;
		}
	}

	public override string placeName {
		get {
			return Language.Get ("Ranking", "PageName");
		}
	}

	// flow methods

	protected override void PanelWillShow ()
	{
		UpdateDisplay ();
	}

	/// <summary>
	/// Resets tab visibility and starts both leaderboard requests keyed by the event id, then fills
	/// the points label and reward grids without waiting for those requests.
	/// </summary>
	public void UpdateDisplay()
	{
		contents.SetActive (true);

		string eventId = eventData ["_id"] ["$oid"].Value;
		top100Toggle.gameObject.SetActive (true);
		aroundMeToggle.gameObject.SetActive (true);
		pointRewardsToggle.gameObject.SetActive (true);
		rankRewardsToggle.gameObject.SetActive (true);

		// Rescue events have no leaderboard tabs, so only the point-rewards tab stays visible and
		// its toggle is selected.
		if (Game.instance.hasActiveRescueEvent) {
			top100Toggle.gameObject.SetActive (false);
			aroundMeToggle.gameObject.SetActive (false);
			rankRewardsToggle.gameObject.SetActive (false);
			pointRewardsToggle.value = true;
		}

		// Makes the tab grid lay out again after buttons were shown or hidden.
		gr_TabButtons.repositionNow = true;

		// Fetches up to 100 entries; the short code appends the event's object id, so each event
		// has its own leaderboard. The callback also reads clanNameArray from ScriptData, indexed
		// in the same order as the entries.
		new GameSparks.Api.Requests.LeaderboardDataRequest ()
			.SetEntryCount (100)
			.SetLeaderboardShortCode ("LB_RANKING_EVENT.RANKING_EVENT_ID." + eventId)
			.Send((response) => {
				if (response.HasErrors) return;
				JSONNode leaderboardData = JSON.Parse (response.JSONString);
				JSONArray names = leaderboardData ["data"].AsArray;
				JSONNode doc = JSON.Parse(response.ScriptData.JSON);
				JSONNode clan = doc ["clanNameArray"];

				// Index i picks a slot: 0–2 go to the fixed topThree widgets, later ones reuse
				// entries[i-3] or append a new clone. For example, i=5 uses entries[2], or a new
				// clone when entries holds only two rows.
				for (int i = 0; i < names.Count; i++) {
					string userId = names[i]["userId"].Value;
					Widget_RankEntry slot = null;
					if(i < 3) {
						slot = topThree[i];
					} else if(i - 3 < entries.Count) {
						slot = entries[i-3];
					} else {
						// A new row is cloned from myEntry when it is the player's own row, else
						// from firstEntry; a reused row keeps whichever template it was cloned
						// from.
						if(userId == Game.instance.playerId) { 
							slot = Instantiate(myEntry) as Widget_RankEntry;
						} else {
							slot = Instantiate(firstEntry) as Widget_RankEntry;
						}
						entries.Add(slot);
					}

					slot.gameObject.SetActive(true);
					slot.name = "RankingEventEntry" + i.ToString ("00");
					slot.transform.parent = top100RankGrid.transform;
					slot.transform.localScale = Vector3.one;
					slot.SetInfo ((string)names [i]["userName"], clan [i], (string)names [i] ["RANKING_POINTS"], names [i] ["rank"].AsInt);
					slot.playerId = (string)names [i] ["userId"];
					// Rows are display-only, so their button is turned off.
					slot.GetComponent<UIButton> ().enabled = false;
				}
				top100RankGrid.repositionNow = true;
			});

		// Hide all vestigites

		foreach (var item in aroundMeTopThree) {
			// The around-me top-three widgets are hidden first, and only the ranks returned below
			// turn them back on.
			item.gameObject.SetActive (false);
		}

		// Requests 25 entries around the player on the same event leaderboard; an error response
		// marks the player as absent from it.
		new GameSparks.Api.Requests.AroundMeLeaderboardRequest()
			.SetEntryCount (25)
			.SetLeaderboardShortCode ("LB_RANKING_EVENT.RANKING_EVENT_ID." + eventId)
			.Send ((response) => {
				if (response.HasErrors) {
					_notInLeaderboard = true;
					return;
				}
				JSONNode leaderboardData = JSON.Parse (response.JSONString);
				JSONArray names = leaderboardData ["data"].AsArray;
				int entryIndex = 0;

				for (int i = 0; i < names.Count; i++) {
					Widget_RankEntry slot = null;
					int rankIndex = names [i] ["rank"].AsInt;
					string userId = names [i] ["userId"].Value;

					// Placement follows rank, not list position: ranks 1–3 go to
					// aroundMeTopThree[rank-1], others fill pooled rows in order through
					// entryIndex. For example, ranks 2, 3, 4, 5 put rank 2 in slot 1, rank 3 in
					// slot 2, rank 4 in aroundMeEntries[0] and rank 5 in aroundMeEntries[1].
					if(rankIndex - 1 < 3) {
						slot = aroundMeTopThree[rankIndex - 1];
					} else if(entryIndex < aroundMeEntries.Count) {
						slot = aroundMeEntries[entryIndex];
						entryIndex++;
					} else {
						if(userId == Game.instance.playerId) { 
							slot = Instantiate(myEntry) as Widget_RankEntry;
						} else {
							slot = Instantiate(firstEntry) as Widget_RankEntry;
						}
						aroundMeEntries.Add(slot);
						entryIndex++;
					}

					slot.gameObject.SetActive(true);
					slot.name = "RankingEventEntry" + i.ToString ("00");
					slot.transform.parent = aroundMeRankGrid.transform;
					slot.transform.localScale = Vector3.one;
					// This response carries no clan names, so an empty clan string is passed.
					slot.SetInfo ((string)names [i] ["userName"], "", (string)names [i] ["RANKING_POINTS"], rankIndex); 
					slot.playerId = userId;
					slot.GetComponent<UIButton>().enabled = false;
				}
				aroundMeRankGrid.repositionNow = true;

			});

		// Rescue events read rescue points and other events read ranking points, both keyed by the
		// event's name.
		int myRankingPoints = 0;
		if (Game.instance.hasActiveRescueEvent) {
			myRankingPoints = Game.instance.GetRescuePoints (eventData ["name"]);
		} else {
			myRankingPoints = Game.instance.GetRankingPoints (eventData ["name"]);
		}
		lb_MyPoints.text = myRankingPoints.ToString ();

		// Reward rows are built only when the grid has none, so later calls keep the existing rows
		// and their clear markers as they were.
		Widget_RankingRewardEntry[] currentEntries = pointRewardsGrid.gameObject.GetComponentsInChildren<Widget_RankingRewardEntry> ();
		if(currentEntries.Length == 0)
		{
			JSONArray rewardArray = eventData ["pointRewards"].AsArray;
			for (int i = 0; i < rewardArray.Count; i++) {
				Widget_RankingRewardEntry slot = null;

				slot = Instantiate(rankingRewardEntry) as Widget_RankingRewardEntry;
				pointRewardEntries.Add(slot);

				slot.gameObject.SetActive(true);
				slot.name = "RankingRewardEntry" + i.ToString ("00");
				slot.transform.parent = pointRewardsGrid.transform;
				slot.transform.localScale = Vector3.one;

				// Rows are stacked downward by hand, each 5 units below the previous row's
				// background. With a background height of 80, rows land at y 0, -85 and -170.
				Vector3 newVec;
				if (i == 0) {
					newVec = Vector3.zero;
				} else {
					float beforeY = pointRewardEntries [i - 1].transform.localPosition.y;
					int height = pointRewardEntries [i - 1].background.height;
					newVec = new Vector3 (0, beforeY - (height + 5), 0);
				}	
				slot.transform.localPosition = newVec;
				slot.SetInfo (rewardArray [i] ["points"].AsInt.ToString (), rewardArray [i] ["items"].AsArray, false);
				// The clear marker shows once the player's points reach the row's threshold; for
				// example, 120 points clears a 100-point row.
				slot.clearObject.SetActive (myRankingPoints >= rewardArray [i] ["points"].AsInt);
			}
		}
		pointRewardsScrollview.ResetPosition ();

		Widget_RankingRewardEntry[] rankCurrentEntries = rankRewardsGrid.gameObject.GetComponentsInChildren<Widget_RankingRewardEntry> ();
		if(rankCurrentEntries.Length == 0)
		{
			JSONArray rewardArray = eventData ["rankRewards"].AsArray;
			for (int i = 0; i < rewardArray.Count; i++) {
				Widget_RankingRewardEntry slot = null;

				slot = Instantiate(rankingRewardEntry) as Widget_RankingRewardEntry;
				rankRewardEntries.Add(slot);

				slot.gameObject.SetActive(true);
				slot.name = "RankingRewardEntry" + i.ToString ("00");
				slot.transform.parent = rankRewardsGrid.transform;
				slot.transform.localScale = Vector3.one;

				Vector3 newVec;
				// Each rank row covers from one past the previous threshold up to its own;
				// thresholds 3 and 10 give the labels 1位〜3位 and 4位〜10位.
				string rankText = string.Empty;
				if (i == 0) {
					newVec = Vector3.zero;
					rankText = "1位〜" + rewardArray [i] ["rank"].AsInt + "位";
				} else {
					float beforeY = rankRewardEntries [i - 1].transform.localPosition.y;
					int height = rankRewardEntries [i - 1].background.height;
					newVec = new Vector3 (0, beforeY - (height + 5), 0);
					rankText = rewardArray [i-1] ["rank"].AsInt + 1 + "位〜" + rewardArray [i] ["rank"].AsInt + "位";
				}	
				slot.transform.localPosition = newVec;
				slot.SetInfo (rankText, rewardArray [i] ["items"].AsArray, true);
				// Rank reward rows are never marked as cleared here.
				slot.clearObject.SetActive (false);
			}
		}
		rankRewardsScrollview.ResetPosition ();
	}

	public void RankingPointEventPanelTabChange(UIToggle button)
	{
		// Toggles report both on and off changes; only the toggle turning on switches panels.
		if (!button.value) return;

		// All four panels are hidden by alpha, then the chosen one is made visible and active.
		top100Panel.alpha = 0;
		aroundMePanel.alpha = 0;
		pointRewardsPanel.alpha = 0;
		rankRewardsPanel.alpha = 0;

		if (button == top100Toggle) {
			top100Panel.alpha = 1;
			top100Panel.gameObject.SetActive (true);
		} else if (button == aroundMeToggle) {
			// Shows the top-100 list when the around-me request failed.
			if (_notInLeaderboard) {
				top100Panel.alpha = 1;
				top100Panel.gameObject.SetActive (true);
			} else {
				aroundMePanel.alpha = 1;
				aroundMePanel.gameObject.SetActive (true);
			}
		} else if (button == pointRewardsToggle) {
			pointRewardsPanel.alpha = 1;
			pointRewardsPanel.gameObject.SetActive (true);
		} else if (button == rankRewardsToggle) {
			rankRewardsPanel.alpha = 1;
			rankRewardsPanel.gameObject.SetActive (true);
		}
	}
}
