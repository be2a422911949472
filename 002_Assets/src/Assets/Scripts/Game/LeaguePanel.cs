/*
 * Shows the league ladder and the player's own league, trophies and division bonus, using data
 * from a server LEAGUE_GET event. Showing the panel sends the request, and LeagueGetResponse,
 * subscribed in Start and removed in OnDestroy, fills the view when the reply arrives. The
 * player's entry is refreshed on every reply. The ladder rows are instantiated only on the first
 * reply that finds the grid empty. The first time the panel finishes showing, it runs the league
 * tutorial and sets a flag so the tutorial does not run again.
 */
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;

public class LeaguePanel : AnimatedPanel 
{
	private const float offset = 90f;
	
	public Widget_LeagueEntry playerLeagueEntry;
	
	public GameObject widget_LeagueEntry;

	public Transform leagueGrid;
	
	public UIPanel scrollView;

	public override string placeName {
		get {
			return Language.Get("League", "PageName");
		}
	}

	/// <summary>
	/// One row prefab per league name. The switch in LeagueGetResponse picks the prefab by the
	/// league's "name" value.
	/// </summary>
	[SerializeField]
	private GameObject bronzeLeagueEntry;
	[SerializeField]
	private GameObject silverLeagueEntry;
	[SerializeField]
	private GameObject goldLeagueEntry;
	[SerializeField]
	private GameObject eliteLeagueEntry;
	[SerializeField]
	private GameObject challengerLeagueEntry;
	[SerializeField]
	private GameObject expertLeagueEntry;
	
	void Start()
	{
		GameClient.SubscribeEvent(LeagueGetResponse, "LEAGUE_GET");
	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(LeagueGetResponse, "LEAGUE_GET");
	}

	private void LeagueGetResponse(GSData data)
	{
		JSONNode jsonResult = JSON.Parse(data.JSON);
		JSONArray leagueArray = jsonResult["leagueArray"].AsArray;
		JSONNode playerLeagueData = jsonResult["playerLeagueData"];
		JSONNode playerLeague = jsonResult["playerLeague"];
		int playerDivision = jsonResult["playerDivision"].AsInt;
		JSONNode divisionBonus = jsonResult["divisionBonus"];
		// A bonus resource missing from the reply shows as 0.
		int divisionBonusGold = (divisionBonus["gold"] != null) ? divisionBonus["gold"].AsInt : 0;
		int divisionBonusElixir = (divisionBonus["elixir"] != null) ? divisionBonus["elixir"].AsInt : 0;
		int divisionBonusDarkElixir = (divisionBonus["darkElixir"] != null) ? divisionBonus["darkElixir"].AsInt : 0;

		playerLeagueEntry.gameObject.SetActive(true);

		// The language key is the league name followed by the division number, for example "Gold"
		// and 2 give "Gold2". Trophies are rounded to a whole number for display.
		if (playerLeague["name"] != null)
			playerLeagueEntry.SetInfo(Language.Get((string)playerLeague["name"]+playerDivision, "LeagueName"), Mathf.Round(playerLeagueData["trophies"].AsFloat).ToString(), string.Empty, divisionBonusGold.ToString(), divisionBonusElixir.ToString(), divisionBonusDarkElixir.ToString());
		else
			playerLeagueEntry.SetInfo("なし", Mathf.Round(playerLeagueData["trophies"].AsFloat).ToString(), string.Empty, divisionBonusGold.ToString(), divisionBonusElixir.ToString(), divisionBonusDarkElixir.ToString());

	
		Widget_LeagueEntry[] _leagueList = leagueGrid.GetComponentsInChildren<Widget_LeagueEntry>();

		// Once rows exist, later replies only refresh the player's entry.
		if (_leagueList.Length > 0) 
		{
			return;
		}

		for(int i=0; i<leagueArray.Count; i++)
		{
			JSONArray divisions = leagueArray[i]["divisions"].AsArray;

			for (int j = 0; j < divisions.Count; j++)
			{
				string fromTrophies = string.Empty;
				string toTrophies = string.Empty;
			
				// Each row's range runs from its own threshold to the next one. The last division
				// of a league takes the first threshold of the next league, and the last division
				// of the last league ends in "????". For example, divisions ["400","500"] followed
				// by a league starting at "800" give 400–500 and 500–800.
				if(j < divisions.Count - 1)
				{
					fromTrophies = (string)divisions[j];
					toTrophies = (string)divisions[j+1];
				}
				else if(i < leagueArray.Count - 1)
				{
					JSONArray nextLeagueDivisions = leagueArray[i+1]["divisions"].AsArray;
				
					fromTrophies = (string)divisions[j];
					toTrophies = (string)nextLeagueDivisions[0];
				}
				else
				{
					fromTrophies = (string)divisions[j];
					toTrophies = "????";
				}

				GameObject gameObject = null;
				
				switch (leagueArray[i]["name"].Value) {

				case "Bronze":
	
						gameObject = Instantiate(bronzeLeagueEntry) as GameObject;

					break;
				
				case "Silver":
						gameObject = Instantiate(silverLeagueEntry) as GameObject;

					break;

				case "Gold":
						gameObject = Instantiate(goldLeagueEntry) as GameObject;

					break;

				case "Elite":
						gameObject = Instantiate(eliteLeagueEntry) as GameObject;

					break;

				case "Challenger":
						gameObject = Instantiate(challengerLeagueEntry) as GameObject;

					break;

				case "Expert":
						gameObject = Instantiate(expertLeagueEntry) as GameObject;

					break;
				}

				// Divisions are numbered in reverse of their array order. With 3 divisions, j=0 is
				// division 3 and j=2 is division 1. That number picks both the name key and the
				// "divisionN" bonus entry.
				int divisionNumber = divisions.Count-j;
				string leagueNameString = leagueArray[i]["name"] + (divisions.Count-j).ToString();

					
				gameObject.SetActive(true);
				gameObject.transform.parent = leagueGrid;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localScale = Vector3.one;

				gameObject.GetComponent<Widget_LeagueEntry>().SetInfo(Language.Get(leagueNameString, "LeagueName"), fromTrophies, toTrophies,
					leagueArray[i]["divisionBonus"]["division"+divisionNumber]["gold"],leagueArray[i]["divisionBonus"]["division"+divisionNumber]["elixir"], leagueArray[i]["divisionBonus"]["division"+divisionNumber]["darkElixir"]);
					
				gameObject.GetComponent<Widget_LeagueEntry>().leagueName = leagueArray[i]["name"].Value;
			}
		}

		// Forces an immediate layout so the new rows are placed before the next frame.
		leagueGrid.GetComponent<UIGrid>().repositionNow = true;
		leagueGrid.GetComponent<UIGrid>().Reposition();
	}

	
	public void UpdateDisplay()
	{
		GameClient.SendEventRequest("LEAGUE_GET");
	}
	
	protected override void PanelWillShow()
	{
		UpdateDisplay();
	}

	protected override void PanelDidShow() {
		// A null flag means the tutorial has not run yet.
		if (Game.instance.GetFlag("leagueTutorial") == null) {
			Tutorial.DoTutorialSeries ("league");

			Game.instance.SetFlag("leagueTutorial");
		}
	}
}
