/*
 * Fills one league row in the league menu with a division name, trophy range and resource bonus
 * texts, then picks the league icon. The icon comes from the player's current league on
 * Game.instance, not from anything passed to SetInfo. SetInfo always ends by calling
 * UpdateLeagueInfo, so the icon is refreshed every time the row's text changes.
 */
using UnityEngine;

public class Widget_LeagueEntry : MonoBehaviour {
    public UISprite background;
    public string leagueName = string.Empty;
    public UILabel divisionNameLabel;
    [SerializeField]
    private UILabel trophiesMinLabel;
    [SerializeField]
    private UILabel trophiesMaxLabel;
    public UILabel goldBonusLabel;
    public UILabel elixirBonusLabel;
    public UILabel darkElixirBonusLabel;

    [SerializeField]
    private UISprite leagueIcon;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Does nothing when no icon is assigned. Otherwise it re-shows the icon at full alpha before
    /// choosing a sprite, so a half-faded icon from an earlier unknown league does not stay faded.
    /// </summary>
    public void UpdateLeagueInfo()
    {
        if (leagueIcon)
        {
            leagueIcon.gameObject.SetActive(true);
            leagueIcon.alpha = 1f;
            switch (Game.instance.playerLeagueName)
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

                // Any name outside the six known leagues, including null or empty, shows the first
                // league's sprite at half alpha as a placeholder.
                default:
                    leagueIcon.spriteName = "mark_league_001_60";
                    leagueIcon.alpha = 0.5f;
                    break;
            }
        }
    }

    public void SetInfo(string divisionName, string trophiesMin, string trophiesMax, string goldBonus, string elixirBonus, string darkElixirBonus)
    {
        // A null division name leaves the previous label text in place. The other texts are
        // assigned directly, so their labels must be wired.
        if (divisionName != null)
        {
            divisionNameLabel.text = divisionName;
        }
        trophiesMinLabel.text = trophiesMin;
        trophiesMaxLabel.text = trophiesMax;
        goldBonusLabel.text = goldBonus;
        elixirBonusLabel.text = elixirBonus;
        darkElixirBonusLabel.text = darkElixirBonus;

        UpdateLeagueInfo(); 
    }
}
