/*
 * Fills one attacked-message row with a name, a middle text, a relative time and a league icon.
 * The icon is chosen from leagueIconName, which must be set before SetInfo runs.
 */
using UnityEngine;

public class Widget_AttackedMessageEntry : MonoBehaviour {

	[SerializeField] private UISprite leagueIcon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel midLabel;
	[SerializeField] private UILabel timeLabel;

	public string leagueIconName = string.Empty;

	private System.DateTime time;

	public void SetInfo(string name,string mid, string timeStamp)
	{
		nameLabel.text = name;
		midLabel.text = mid;

		System.DateTime.TryParse (timeStamp, out time);

		// Elapsed seconds are shown in the largest whole unit: 90000 s gives 1 days ago, 7200 s
		// gives 2 hours ago, 59 s gives few seconds ago. A timestamp that fails to parse leaves
		// time at DateTime's default value.
		float timeTemp = (float)( System.DateTime.Now - time).TotalSeconds;

		if ((timeTemp / (3600 * 24)) >= 1.0) {
			timeLabel.text = (int)(timeTemp / (3600 * 24)) + " days ago";
		} else if ((timeTemp / (3600)) >= 1.0) {
			timeLabel.text = (int)(timeTemp / (3600)) + " hours ago";
		} else if ((timeTemp / (60)) >= 1.0) {
			timeLabel.text = (int)(timeTemp / (60)) + " mins ago";
		}else{
			timeLabel.text = "few seconds ago";
		}

		UpdateLeagueInfo();
	}
	public void UpdateLeagueInfo()
	{
		// Names not listed leave the icon sprite unchanged.
		switch (leagueIconName)
		{
		case "Bronze":
			leagueIcon.spriteName="mark_league_001_128";
			break;
		case "Silver":
			leagueIcon.spriteName="mark_league_002_128";
			break;
		case "Gold":
			leagueIcon.spriteName="mark_league_003_128";
			break;
		case "Elite":
			leagueIcon.spriteName="mark_league_004_128";
			break;
		case "Challenger":
			leagueIcon.spriteName="mark_league_005_128";
			break;
		case "Expert":
			leagueIcon.spriteName="mark_league_006_128";
			break;	
		}
	}
}
