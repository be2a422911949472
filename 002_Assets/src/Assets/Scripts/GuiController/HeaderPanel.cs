/*
 * Fills the top bar with the player's name, clan, league icon and level, and opens the league,
 * profile, clan and leader panels through GuiController. Name, clan and league are set once in
 * Start and through their public Update methods, while the level label is rewritten every frame.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class HeaderPanel : AnimatedPanel
{
	[SerializeField]
	private UILabel playerDisplayName;
	[SerializeField]
	private UISprite leagueIcon;
	[SerializeField]
	private UILabel levelLabel;

	public UILabel playerClanName;
	public UISprite playerClanIcon;

	void Start()
	{
        UpdatePlayerInfo();
        UpdateClanInfo();
		UpdateLeagueInfo();
	}

	void Update()
	{
		levelLabel.text = Game.instance.level.ToString();
	}

	public void UpdatePlayerInfo()
	{
		// The labels are optional, and missing ones are skipped.
		if (playerDisplayName)
		{
			playerDisplayName.text = Game.instance.villageInfoSource.playerDisplayName;
		}
	}

	public void UpdateClanInfo()
	{
		if (playerClanName)
		{
			playerClanName.text = Game.instance.villageInfoSource.playerClanName;
		}

		if (playerClanIcon)
		{
			playerClanIcon.spriteName = Game.instance.villageInfoSource.playerClanIconSpriteName;
		}
	}

	public void UpdateLeagueInfo()
	{
		leagueIcon.gameObject.SetActive(true);
		leagueIcon.alpha = 1;
		// Known league names map to icons 001 to 006; for example, Gold maps to
		// mark_league_003_60. Any other name shows the Bronze icon at half alpha.
		switch(Game.instance.playerLeagueName)
		{
		case "Bronze":
			leagueIcon.spriteName = "mark_league_001_60";
			break;
		case "Silver":
			leagueIcon.spriteName = "mark_league_002_60";
			break;
		case "Gold":
			leagueIcon.spriteName = "mark_league_003_60";
			break;
		case "Elite":
			leagueIcon.spriteName = "mark_league_004_60";
			break;
		case "Challenger":
			leagueIcon.spriteName = "mark_league_005_60";
			break;
		case "Expert":
			leagueIcon.spriteName = "mark_league_006_60";
			break;
		default:
			leagueIcon.spriteName = "mark_league_001_60";
			leagueIcon.alpha = 0.5f;
			break;
		}
	}

	public void ShowLeaguePanel(){
		LeaguePanel leaguePanel = GuiController.instance.leaguePanel;
		if (leaguePanel != null) {
			GuiController.instance.PushHomePanel(leaguePanel);
		} else {
			Debug.Log ("Dont have League Panel object in scene !!!");
		}
	}

	public void ShowPlayerProfilePanel()
	{
		PlayerProfilePanel profilePanel = GuiController.instance.profilePanel;
		if (profilePanel != null) {
			// PlayerProfilePanel.playerId is static and remembers whose profile was shown last.
			// The old entries are cleared only when that was another player.
			if(PlayerProfilePanel.playerId != Game.instance.playerId){
				profilePanel.DestroyOldEntries();
			}
				PlayerProfilePanel.playerId = Game.instance.playerId;
			GuiController.instance.homePanel.Show();
			GuiController.instance.PushHomePanel(profilePanel);
		} else {
			Debug.Log ("Dont have Player Profile Panel object in scene !!!");
		}
	}

	public void ShowClanPanel()
	{
		ClanPanel clanPanel = GuiController.instance.clanPanel;
		if (clanPanel != null) {
			GuiController.instance.homePanel.Show();
			GuiController.instance.PushHomePanel(clanPanel);
		} else {
			Debug.Log ("Dont have Clan Panel object in scene !!!");
		}
	}

	public void ShowLeaderPanel()
	{
		// Unlike the other panels, the leader panel uses PushPanel instead of PushHomePanel and
		// does not show the home panel first.
		GuiController.instance.PushPanel(GuiController.instance.leaderPanel);
	}
}
