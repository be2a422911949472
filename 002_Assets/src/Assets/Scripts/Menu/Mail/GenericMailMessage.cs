/*
 * Renders one battle log entry in the mail menu: the opponent's character, name, league and clan,
 * the trophy and resource changes, the hero and troop line-ups, stars, damage and the win or loss
 * visuals. SetInfo fills everything from one call. It keeps pools of hero and troop widgets so
 * that calling it again on the same row reuses earlier instances instead of creating new ones. The
 * entry's popup menu can open the opponent's profile, which is located through enemyId, or start a
 * replay through battleId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class Widget_MailEntry : MonoBehaviour
{
    [SerializeField]
    UI2DSprite enemySecretary;
    public UILabel nameLabel;
    public UILabel trophiesLabel;
    public UILabel goldLabel;
    public UILabel elixirLabel;
    [SerializeField]
    UILabel darkElixirLabel;
    public string battleId = string.Empty;
    string enemyId = string.Empty;
    [SerializeField]
    UILabel timeLabel;
    [SerializeField]
    UISprite leagueIcon;

    public UILabel resultLabel;
    [SerializeField]
    UISprite resultWinBG;
    [SerializeField]
    UISprite resultLoseBG;
    [SerializeField]
    UILabel clanNameLabel;
    [SerializeField]
    UISprite clanIcon;
    [SerializeField]
    UILabel damagePercentLabelWin;
    [SerializeField]
    UILabel damagePercentLabelLose;
    [SerializeField]
    UISprite damagePercentWinBG;
    [SerializeField]
    UISprite damagePercentLoseBG;
    [SerializeField]
    UISprite starLeft;
    [SerializeField]
    UISprite starRight;
    [SerializeField]
    UISprite starCenter;


    [SerializeField]
    UIGrid troopGrid;
    [SerializeField]
    TroopInBattleLog troopRootEntry;
    /// <summary>
    /// Pool of hero widgets cloned from heroRootEntry. Index i of this list shows hero i of the
    /// latest SetInfo call.
    /// </summary>
    List<HeroInBattleLog> heroItems = new List<HeroInBattleLog>();
    /// <summary>
    /// Pool of troop widgets, indexed in the order the troops dictionary yields its keys.
    /// </summary>
    List<TroopInBattleLog> troopItems = new List<TroopInBattleLog>();
    [SerializeField]
    UIGrid heroGrid;
    [SerializeField]
    HeroInBattleLog heroRootEntry;

    [SerializeField]
    GameObject popUp;
    [SerializeField]
    Transform menu;

    public UIButton replay;
    public UIButton revenge;
    DateTime time;
    PlayerProfilePanel profilePanel;

    // Use this for initialization
    void Start()
    {
        profilePanel = FindObjectOfType<PlayerProfilePanel>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetInfo(string name, string secretary, string id, string leagueName, string timestamp, string clanName, string clanIconSprite, JSONArray heroes, JSONClass troops, JSONClass troopsLevel, int trophies, int gold, int elixir, int darkElixir, bool result, int stars, float damagePercent, bool isAttackLog = false)
    {
        enemyId = id;
        // On a failed parse TryParse sets time to DateTime.MinValue, so the elapsed value passed
        // to FormatDate becomes very large.
        DateTime.TryParse(timestamp, out time);        
        TimeSpan diff = DateTime.Now - time;
        timeLabel.text = GameConfig.FormatDate((float)diff.TotalSeconds);

        // Looks in the main character database first, then in takenokoInstance. The avatar is only
        // replaced when one of them knows the id.
        CharacterDefinition enemyCharacter = CharacterDatabase.instance.GetCharacter(secretary);
        if (enemyCharacter == null)
            enemyCharacter = CharacterDatabase.takenokoInstance.GetCharacter(secretary);

        if (enemyCharacter != null)
            enemySecretary.sprite2D = enemyCharacter.LoadIconSprite();

        nameLabel.text = name;
        // Gains are prefixed with a plus sign and losses keep their own minus: 12 gives "+12", -8
        // gives "-8" and 0 gives "0".
        if (trophies == 0)
        {
            trophiesLabel.text = "0";
        }
        else
        {
            trophiesLabel.text = trophies > 0 ? "+" + trophies : trophies.ToString();
        }

        goldLabel.text = gold.ToString();
        elixirLabel.text = elixir.ToString();
        darkElixirLabel.text = darkElixir.ToString();

        switch (leagueName)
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

            // An unrecognised league hides the icon's game object instead of showing a placeholder
            // sprite.
            default:
                leagueIcon.gameObject.SetActive(false);
                break;
        }

        // The marker "[none]" means the player has no clan, so the clan label is blanked.
        clanNameLabel.text = (clanName != "[none]") ? clanName : string.Empty;
        clanIcon.spriteName = clanIconSprite;

        // i is declared outside the loop so that, after filling, it still points at the first
        // unused pooled hero. The next loop hides from there on: with 2 heroes and 4 pooled
        // widgets, entries 2 and 3 are deactivated.
        int i = 0;
        for (; i < heroes.Count; i++)
        {
            HeroInBattleLog hero = null;
            // A pooled entry that has been destroyed reads as null, so a fresh clone is made in
            // its place and appended to the list.
            if (i < heroItems.Count && heroItems[i] != null)
            {
                hero = heroItems[i];
            }
            else
            {
                hero = Instantiate(heroRootEntry) as HeroInBattleLog;
                heroItems.Add(hero);
            }
            hero.gameObject.SetActive(true);
            // Parenting under the grid and resetting the scale to one keeps clones at the grid's
            // size. repositionNow afterwards makes the grid lay out the active children again.
            hero.transform.parent = heroGrid.transform;
            hero.transform.localScale = Vector3.one;
            hero.SetInfo(heroes[i]["characterId"].Value, heroes[i]["level"].AsInt);
        }
        heroGrid.repositionNow = true;
        for (; i < heroItems.Count; i++)
        {
            heroItems[i].gameObject.SetActive(false);
        }

        // Troops reuse the same counter pattern: i is advanced by hand inside the foreach and then
        // used to hide the leftover pooled troop widgets.
        i = 0;
        foreach (string key in troops.dict.Keys)
        {
            TroopInBattleLog troop = null;
            if (i < troopItems.Count)
            {
                troop = troopItems[i];
            }
            else
            {
                troop = Instantiate(troopRootEntry) as TroopInBattleLog;
                troopItems.Add(troop);
            }
            troop.gameObject.SetActive(true);
            troop.transform.parent = troopGrid.transform;
            troop.transform.localScale = Vector3.one;
            // A troop with no entry in troopsLevel is shown at level 1.
            int level = 1;
            if (troopsLevel.dict.ContainsKey(key))
            {
                level = troopsLevel[key].AsInt;
            }
            troop.SetInfo(key, troops[key].AsInt, level);
            i++;
        }
        troopGrid.repositionNow = true;
        for (; i < troopItems.Count; i++)
        {
            troopItems[i].gameObject.SetActive(false);
        }

        // Stars are hidden by alpha from the right and centre first: 1 star keeps only the left
        // one, and 2 stars hide only the centre one.
        switch (stars)
        {
            case 0:
                starLeft.alpha = 0f;
                starRight.alpha = 0f;
                starCenter.alpha = 0f;
                break;
            case 1:
                starRight.alpha = 0f;
                starCenter.alpha = 0f;
                break;
            case 2:
                starCenter.alpha = 0f;
                break;
            case 3:
                //All star will show
                break;
        }

        // damagePercent is a fraction. For example, 0.734 is multiplied by 100 and rounded with
        // format "0" to "73%". Both labels get the same text, and the result branch below chooses
        // which one is visible.
        damagePercentLabelWin.text = (damagePercent * 100f).ToString("0") + "%";
        damagePercentLabelLose.text = (damagePercent * 100f).ToString("0") + "%";

        // The win and loss layers overlap. Each branch sets every one of them to an alpha of 0 or
        // 1, so only one set shows.
        if (result)
        {
            resultLabel.text = "勝利";
            resultWinBG.alpha = 1f;
            resultLoseBG.alpha = 0f;
            damagePercentLabelWin.alpha = 1f;
            damagePercentLabelLose.alpha = 0f;
            damagePercentWinBG.alpha = 1f;
            damagePercentLoseBG.alpha = 0f;
        }
        else
        {
            resultLabel.text = "敗北";
            resultWinBG.alpha = 0f;
            resultLoseBG.alpha = 1f;
            damagePercentLabelWin.alpha = 0f;
            damagePercentLabelLose.alpha = 1f;
            damagePercentWinBG.alpha = 0f;
            damagePercentLoseBG.alpha = 1f;
        }

        // The replay and revenge buttons start hidden whatever the result was.
        replay.gameObject.SetActive(false);
        revenge.gameObject.SetActive(false);
    }

    /// <summary>
    /// The battle id is handed over through a static field because static values survive the scene
    /// load that follows.
    /// </summary>
    public void Replay()
    {
        BattleReplayController.battleId = battleId;
        Application.LoadLevel("BattleReplay");
    }

    /// <summary>
    /// Closes the popup first. The profile panel is looked up again if the Start lookup found none
    /// or the panel has since been destroyed. The static playerId must be set before the panel is
    /// pushed so that it shows this opponent.
    /// </summary>
    public void ShowPlayerProfile()
    {
        HidePopup();
        if (!profilePanel)
            profilePanel = FindObjectOfType<PlayerProfilePanel>();
        PlayerProfilePanel.playerId = enemyId;
        GuiController.instance.PushHomePanel(profilePanel);
    }

    /// <summary>
    /// Moves the popup under the mail panel, then places it at the menu button's world position. It
    /// stays where it is if no MailPanel exists in the scene.
    /// </summary>
    public void PopUpWillShow()
    {
        MailPanel mailPanel = FindObjectOfType<MailPanel>();
        if (mailPanel != null)
        {
            popUp.transform.parent = mailPanel.transform;
            popUp.transform.position = menu.position;
        }
    }

    /// <summary>
    /// Unchecks the menu toggle as well as hiding the popup, so the next click opens the popup
    /// again instead of closing it.
    /// </summary>
    public void HidePopup()
    {
        menu.GetComponent<UIToggle>().value = false;
        popUp.SetActive(false);
    }
}
