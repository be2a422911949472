// The head of a player's profile: name, clan, trophies, and attack/defense counts and wins.
using UnityEngine;

public class Widget_PlayerProfile : MonoBehaviour {
	public UILabel playerNameLabel;
	public UILabel clanNameLabel;
	public UILabel trophyLabel;
	public UILabel attackCountLabel;
	public UILabel defenseCountLabel;
	public UILabel attackWinLabel;
	public UILabel defenseWinLabel;

	/// <summary>
	/// Every value arrives already formatted as a string and goes into its label unchanged; all
	/// seven label fields must be assigned in the inspector, since none is checked for null before
	/// it is written.
	/// </summary>
	public void SetInfo(string displayName, string clanName, string trophies, string attackCount, string defenseCount, string attackWins, string defenseWins)
	{
		playerNameLabel.text = displayName;
		clanNameLabel.text = clanName;
		trophyLabel.text = trophies;
		attackCountLabel.text = attackCount;
		defenseCountLabel.text = defenseCount;
		attackWinLabel.text = attackWins;
		defenseWinLabel.text = defenseWins;
	}
}
