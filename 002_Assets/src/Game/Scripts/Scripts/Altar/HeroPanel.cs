/*
 * Lets the player browse their heroes as a scrolling row of cards, pick one to place on the
 * selected altar, sell several at once, or hand a hero to the synthesis panel, depending on the
 * current mode. On show, the panel copies and sorts the game's hero list. It then builds cards in
 * batches of ten through a coroutine, loading the next batch whenever the scroll spring is pulled
 * far enough left. One shared routine, UpdateCurrentCards, reapplies the mode's selectability
 * rules to every card after sorting, batch loads, selling and altar changes. Server calls go
 * through GameClient event requests; selling changes local state first and restores it if the
 * request fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBREZA;

using GameSparks.Api.Responses;

/// <summary>
/// Card state is kept index-aligned with the heroes list: heroCards[i] always shows heroes[i] after
/// an update, so sorting the list and then refreshing the cards is enough to reorder the display.
/// </summary>
public class HeroPanel : AnimatedPanel
{
    [SerializeField]
    private UIToggle sellToggle;
    [SerializeField]
    private UIToggle changeToggle;

    [SerializeField]
    private UIButton setLeaderButton;
    [SerializeField]
    private UILabel costLabel;
    [SerializeField]
    private UILabel countLabel;

    [SerializeField]
    private UIScrollView heroScrollView; 
    [SerializeField]
    private UIGrid heroGrid;
    /// <summary>
    /// Shows the hero currently on the altar being edited; its hero is reloaded from the game by
    /// altar id in UpdateDisplay and _UpdateHeroCards and may be null when the altar is empty.
    /// </summary>
    public WidgetHeroCard currentHeroCard;
    public WidgetHeroCard cardPrefab;

    // Sorting
    [SerializeField]
    private UIPanel sortingPanel;
    [SerializeField]
    private UILabel sortMethodLabel;

    // Buttons
    [SerializeField]
    private UIButton okButton; // OK button

    // Button mode contents
    [SerializeField]
    private GameObject henkoContents;    
    [SerializeField]
    private GameObject shinkaContents;    

    /// <summary>
    /// Change and Sell share one set of header contents, while Strengthen and Synthesis share the
    /// other (see SetMode); only Change and Sell can be reached from the toggles.
    /// </summary>
    public enum HeroPanelMode
    {
        Change,
        Strengthen,
        Synthesis,
        Sell
    }

    /// <summary>
    /// Resolved from the grid cursor when the panel shows; most methods read its mapObject.uniqueId
    /// to look up the altar's hero.
    /// </summary>
    private HeroAltar currentAltar;
    private UIGrid grid;

    public HeroPanelMode mode = HeroPanelMode.Change;

    private bool showing = false;

    private SpringPanel _scrollViewSpring;

    public override string placeName
    {
        get
        {
            return Language.Get("kinomusualtar", "PageName");
        }
    }

    /// <summary>
    /// Card widgets created so far; cards are reused across shows and only destroyed when there are
    /// more cards than heroes.
    /// </summary>
    private List<WidgetHeroCard> heroCards = new List<WidgetHeroCard>();

    /// <summary>
    /// Countdown in seconds used by Update while sendUpdate is set; when it reaches zero the altar
    /// state is sent once and the flag is cleared.
    /// </summary>
    private float timeTillSend = 1.0f;
    private bool sendUpdate = false;

    /// <summary>
    /// The panel's own copy of the game's heroes, so sorting reorders only this list and not
    /// Game.instance.heroes; the hero objects themselves are shared.
    /// </summary>
    private List<HeroInstance> heroes = new List<HeroInstance>();


    #region Static
    /// <summary>
    /// Rank id to order position, lowest rank first, with "status" placed after every rank.
    /// </summary>
    static Dictionary <string, int> rarityAscending = new Dictionary<string, int>() { {"N", 0}, {"R", 1}, {"SR", 2}, {"SSR", 3}, {"status", 4} };
    static Dictionary<string, int> rarityDescending = new Dictionary<string, int>() { { "SSR", 0 }, { "SR", 1 }, { "R", 2 }, { "N", 3 }, { "status", 4 } };

    /// <summary>
    /// Alert callback that ignores the answer, used where a dialog needs a callback but nothing
    /// should follow.
    /// </summary>
    static System.Action<bool> noop = (bool ok) => { return; };
    /// <summary>
    /// Shows a follow-up error alert only when the player confirms the first dialog; a cancel does
    /// nothing.
    /// </summary>
    static System.Action<bool> errorErasureYesAction = (bool ok) =>
    {
        if (ok)
        {
            AlertPanel.LocalizedShow("alertCheckError", "alertCheckErrorText", noop, false);
        }
        return;
    };

    static System.Action<GameSparks.Api.Responses.LogEventResponse> serverNoop = (LogEventResponse response) => { return; };
    /// <summary>
    /// Server error callback that reports a generic server error alert without any rollback.
    /// </summary>
    static System.Action<GameSparks.Api.Responses.LogEventResponse> errorErasureAction = (LogEventResponse errorResponse) =>
    {
        AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
    };

    #endregion

    /// <summary>
    /// Makes sure the scroll view has a SpringPanel, so Update can always read _scrollViewSpring
    /// without a null check.
    /// </summary>
    void Start()
    {
        grid = GetComponentInChildren<UIGrid>();

        _scrollViewSpring = heroScrollView.gameObject.GetComponent<SpringPanel>();
        if(_scrollViewSpring == null )
        {
            _scrollViewSpring = heroScrollView.gameObject.AddComponent<SpringPanel>();
        }
    }


    /// <summary>
    /// Latch that allows one extra batch of cards per spring motion; it is cleared when a batch is
    /// requested and set again once the spring stops.
    /// </summary>
    bool spawnMoreCard = true;

    void Update()
    {
        if (sendUpdate)
        {
            // The countdown is only consumed while sendUpdate is true and is not reset here, so it
            // fires once per period of the flag being set.
            timeTillSend -= Time.deltaTime;
            if (timeTillSend <= 0.0f)
            {
                sendUpdate = false;
                SendUpdateToServer();
            }
        }

        // The spring target going below x = -500 means the row has been dragged toward its end,
        // which triggers loading the next ten cards; the latch stops every frame of the same
        // motion from starting another coroutine.
        if(_scrollViewSpring.enabled && _scrollViewSpring.target.x < -500.0f && spawnMoreCard) {
            spawnMoreCard = false;
            UpdateHeroCards();
        }
        if (!_scrollViewSpring.enabled)
        {
            spawnMoreCard = true;
        }
    }

    /// <summary>
    /// Reapplies hero data and mode rules to every existing card without creating new ones, so it
    /// is used after sorting, selling and altar changes.
    /// </summary>
    void UpdateCurrentCards()
    {
        for (var index = 0; index < heroCards.Count; ++index)
        {
            var card = heroCards[index];

            // Cards past the end of heroes are destroyed and removed; the index is stepped back
            // because RemoveAt shifts the next card into this slot. Example: 12 cards and 10
            // heroes leave cards 10 and 11 destroyed and heroCards.Count equal to 10.
            if (index > heroes.Count - 1)
            {
                Destroy(card.gameObject);
                heroCards.RemoveAt(index);
                --index;
                continue;
            }

            card.gameObject.SetActive(true);

            card.name = "Card" + index.ToString("000");
            card.hero = heroes[index];
            card.selectable = true;
            card.isHighLighted = false;
            card.isSelling = false;
            card.GetComponent<UIButton>().defaultColor = Color.white;
            switch (mode)
            {
                case HeroPanelMode.Change:
                    // A nonzero altarId means the hero already sits on an altar, so it cannot be
                    // chosen again in Change mode.
                    if (card.hero.altarId != 0)
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                    }
                    // 【祭壇】に既に編成されているキャラIDはグレー色処理する。
                    card.CheckSameIdStringHero ();
                    break;
                case HeroPanelMode.Strengthen:
                    break;
                case HeroPanelMode.Synthesis :
                    // Only heroes with the same characterId as the altar's hero can be synthesis
                    // partners; an empty altar makes every card unselectable. The A_ and B_ name
                    // prefixes separate compatible from incompatible cards.
                    if ( currentHeroCard.hero == null || !card.hero.characterId.Equals (currentHeroCard.hero.characterId)){
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterNotCompatible", "UIStrings");
                        card.name = "B_" + card.hero.characterId;
                    }else{
                        card.name ="A_" + card.hero.characterId;
                        if( card.hero.altarId != 0 ){//これはどこで処理したか不明。
                            card.selectable = false;
                            card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                        }
                    }
                    break;
                case HeroPanelMode.Sell:
                    // The checks are ordered so that only one reason is shown: being on an altar
                    // wins over being a leader, which wins over the hero type not being sellable.
                    if (card.hero.altarId != 0)
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                    }
                    else if (card.hero.leaderType != default(LeaderType))
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterSetAsLeader", "UIStrings");
                    }
                    else if (!card.hero.definition.canSell)
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterNotSellable", "UIStrings");
                    }
                    break;
            }
        }

        // Repositions the grid now and flags it to run again, so card order follows the list order
        // after a sort or removal.
        heroGrid.Reposition();
        heroGrid.repositionNow = true;
    }

    void OnDisable()
    {
        // Stopping the coroutines can abort _UpdateHeroCards before it clears updatingCards, so
        // the flag is cleared here; otherwise the next batch or tutorial would wait on it forever.
        StopAllCoroutines ();
        updatingCards = false;
    }

    protected override void PanelWillShow()
    {
        showing = true;

        // The altar is taken from whatever object the grid cursor points at; if that object has no
        // HeroAltar the panel logs an error and stops preparing the display.
        currentAltar = GridCursor.instance.gridObject.GetComponent<HeroAltar>();

        heroes.Clear();
        heroes.AddRange(Game.instance.heroes);

        // Perform sorting
        sortMethodLabel.text = "レアリティ高い順"; // set the sorting label
        // With this key the swap test moves higher rarity values to the front of the list.
        SortHeroesBy("RarityAscending"); // call sorting function

        if (currentAltar == null)
        {
            Debug.LogError("No Altar Selected");
            return;
        }

        heroGrid.repositionNow = true;
        heroScrollView.ResetPosition();
        // Passing true updates the altar hero and header labels without touching the cards, which
        // are rebuilt in batches once the panel has shown.
        UpdateDisplay (true);


        okButton.isEnabled = false;

        UpdateLeaderButton();

        // Cards kept from an earlier show are hidden so they only reappear as the batch coroutine
        // refills them, with their fade-in.
        HideAllCards();
    }

    protected override void PanelDidShow()
    {
        // Puts the toggle that matches the current mode into the on state; Strengthen and
        // Synthesis have no toggle here.
        switch (mode)
        {
            case HeroPanelMode.Change:
                changeToggle.value = true;
                break;
            case HeroPanelMode.Sell:
                sellToggle.value = true;
                break;
        }

        CreateHeroCards ();

        // check for tutorial
        if ( Game.instance.GetFlag("heroPanelTutorial") == null &&
             Game.instance.GetFlag ("muraAltarTutorial") != null ) {
            StartCoroutine( HeroPanelTutorial() );
        }
    }

    IEnumerator HeroPanelTutorial() {

        // Waits for the batch coroutine so heroCards holds the cards it is about to search.
        while (updatingCards) {
            yield return null;
        }

        if (currentAltar.heroInstance != null) {
            Debug.LogError("Tutorial cannot run. This altar has a hero set to it!");
            yield break;
        }

        WidgetHeroCard tutorialHeroCard = null;

        // Picks the first card whose hero is not in the party, can be equipped, and would keep the
        // total hero cost within the town hall limit if added.
        foreach (WidgetHeroCard card in heroCards) {
            if (card.hero.IsPartyMember || !Game.instance.CanEquipCharacter (card.hero.characterId)) {
                continue;
            }

            int possibleMurasaCost = Game.instance.TotalHeroCost() + card.hero.definition.cost;

            if (possibleMurasaCost <= Game.instance.TowhHallCostLimit) {
                tutorialHeroCard = card;
                break;
            }
        }

        if (tutorialHeroCard == null) {
            Debug.LogError("Could not find a hero card to run tutorial on");
            yield break;
        }

        // Stops the grid cursor from detaching while the tutorial runs, so currentAltar stays the
        // target; it is released only at the end of the coroutine.
        GridCursor.instance.blockDetach = true;

        yield return Tutorial.DoTutorialSeries("kinomusualtar", 1);

        // Waits until the tutorial overlay has fully faded before pointing arrows at the card and
        // the OK button.
        while (Tutorial.instance.alpha != 0.0f) {
            yield return null;
        }

        Vector3 offset = Vector3.zero;

        var widget = tutorialHeroCard.GetComponent<UIWidget>();
        if (widget != null) {
            // The arrow offset lifts the arrow to 45% of the card's height above its centre; the
            // OK button arrow uses half the button's height.
            offset = new Vector3(0.0f, widget.height * 0.45f, 0.0f);
        }

        yield return StartCoroutine(Tutorial.ShowTutorialArrow( tutorialHeroCard.GetComponent<UIButton>(), offset));
        widget = okButton.GetComponent<UIWidget>();
        if (widget != null) {
            offset = new Vector3(0.0f, widget.height * 0.5f, 0.0f);
        }

        yield return StartCoroutine(Tutorial.ShowTutorialArrow( okButton, offset));

        yield return Tutorial.DoTutorialSeries("kinomusualtar", 5, 5);

        // Setting this flag makes the check in PanelDidShow skip the tutorial on later shows.
        Game.instance.SetFlag("heroPanelTutorial");

        GridCursor.instance.blockDetach = false;
    }


    protected override void PanelWillHide()
    {
        showing = false;
        // Resetting the batch position makes the next show rebuild cards starting from the first
        // hero.
        _indexTracked = 0;
    }

    #region Sorting

    public void ShowSortPanel()
    {
        sortingPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called from UIButton OnClick(), object attached to each sorting button, this function will get the sorting mehtod from the button's label
    /// </summary>
    /// <param name="sortingMethod"></param>
    public void SortHeroes(Transform sortingMethod)
    {
        sortMethodLabel.text = sortingMethod.GetComponentInChildren<UILabel>().text; // setting the label to be the same as the util.
        sortingPanel.gameObject.SetActive(false);

        // The button's GameObject name must equal one of the keys in SortHeroesBy; an unknown name
        // leaves the order unchanged.
        SortHeroesBy(sortingMethod.name); // the gameobject's name is the same as the sorting method name.

        UpdateCurrentCards ();
    }

    /// <summary>
    /// Exchange sort: for each position i, every later hero j is compared and swapped in when the
    /// test holds, so position i ends with the extreme value. Example with RarityAscending on
    /// rarities [1,3,2]: i=0 swaps with 3 giving [3,1,2]; i=1 swaps with 2 giving [3,2,1]. Equal
    /// values are never swapped.
    /// </summary>
    private void SortHeroesBy(string sortName)
    {
        // Could be done in a better way. Here it's just brute force comparison of all items.
        // Bubble Sort
        for(int i = 0; i < heroes.Count - 1; i++)
        {
            for (int j = i+1; j < heroes.Count; j++ )
            {
                bool shouldSwap = false;
                switch (sortName)
                {
                    case "RarityAscending":
                        shouldSwap = heroes[i].rarity < heroes[j].rarity;
                        break;
                    case "RarityDescending":
                        shouldSwap = heroes[i].rarity > heroes[j].rarity;
                        break;
                    case "LevelAscending":
                        shouldSwap = heroes[i].level < heroes[j].level;
                        break;
                    case "LevelDescending":
                        shouldSwap = heroes[i].level > heroes[j].level;
                        break;
                    case "AttackPowerAscending":
                        shouldSwap = heroes[i].attackPower < heroes[j].attackPower;
                        break;
                    case "AttackPowerDescending":
                        shouldSwap = heroes[i].attackPower > heroes[j].attackPower;
                        break;
                    case "MaxHPAscending":
                        shouldSwap = heroes[i].maxHealth < heroes[j].maxHealth;
                        break;
                    case "MaxHPDescending":
                        shouldSwap = heroes[i].maxHealth > heroes[j].maxHealth;
                        break;
                }

                if (shouldSwap)
                {
                    var temp = heroes[i];
                    heroes[i] = heroes[j];
                    heroes[j] = temp;
                }
            }
        }
    }

    #endregion // Sorting Functions

    /// <summary>
    /// Makes the altar's hero the Secretary leader on the server and applies it locally only after
    /// the server answers.
    /// </summary>
    public void SetLeader()
    {
        if (currentAltar == null || currentAltar.heroInstance == null)
        {
            return;
        }

        var hero = currentAltar.heroInstance;

        // The voice plays right away, before the server answers.
        hero.definition.PlayVoice(14);

        // Disabled while the request is pending so repeated taps cannot send duplicates; only the
        // error path turns it back on.
        setLeaderButton.isEnabled = false;

        GameSparks.Core.GSRequestData setLeaderData = new GameSparks.Core.GSRequestData();
        setLeaderData.AddString("leaderType", LeaderType.Secretary.ToString());
        setLeaderData.AddNumber("hero_uniqueId", hero.uniqueId);

        GameClient.SendEventRequest("HERO_SET_LEADER", "EVENT_DATA", setLeaderData, (GameSparks.Api.Responses.LogEventResponse response) =>
        {
            Game.instance.SetHeroToLeader(hero.uniqueId, LeaderType.Secretary);
            UpdateDisplay (false);
        },
        (GameSparks.Api.Responses.LogEventResponse errorResponse) =>
        {
            AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
            setLeaderButton.isEnabled = true;
        }, false);
    }

    /// <summary>
    /// Applies the OK button according to the mode, using the highlighted card as the choice; if
    /// several cards are highlighted the last one in heroCards wins.
    /// </summary>
    public void ConfirmChangeHero()
    {
        var altar = GridCursor.instance.gridObject.GetComponent<HeroAltar>();
        WidgetHeroCard foundCard = null;
        if (altar)
        {
            foreach (var card in heroCards)
            {
                if (card.isHighLighted)
                {
                    foundCard = card;
                }	
            }
        }

        if (foundCard == null) {
            Debug.LogError("Selected Card is Null");
            return;
        }

        switch (mode)
        {
            case HeroPanelMode.Change:
                if (foundCard != null)
                {
                    int oldCharCost = 0;
                    if (currentHeroCard.hero != null)
                    {
                        oldCharCost = currentHeroCard.hero.definition.cost;
                    }
                    // The old hero's cost is swapped out for the new one before comparing with the
                    // limit. Example: total 50, old hero 10, new hero 15 gives 55, which is
                    // allowed against a limit of 55 but rejected against 54.
                    int murasaCost = Game.instance.TotalHeroCost() - oldCharCost + foundCard.hero.definition.cost;
                    if (murasaCost > Game.instance.TowhHallCostLimit)
                    {
                        AlertPanel.LocalizedShow("alertHeroCostTooHigh", "alertHeroCostTooHighText", (bool ok) => { return; }, false);
                        return;
                    }

                    var altarHeroes = Game.instance.GetAltarHeroes(); 
                    bool FlgSameaCharExtis = false;//該当する文字列があったか

                    // A hero whose characterId already appears among the altar heroes cannot be
                    // placed again, even as a different instance.
                    foreach (var selectEntry in altarHeroes) {
                        if( foundCard.hero.characterId == selectEntry.characterId ) {
                            FlgSameaCharExtis = true;
                            break;
                        }
                    }

                    if (FlgSameaCharExtis == true)
                    {
                        AlertPanel.LocalizedShow("heroCantChange", "heroCantChangeText", (bool ok) => { return; }, false);
                        return;
                    }


                    foundCard.isHighLighted = false;
                    HeroCardSelected(foundCard);
                    // The altar card must hold the new hero before SetAltarHero, because
                    // SendUpdateToServer reads currentHeroCard.hero.
                    currentHeroCard.hero = foundCard.hero;
                    SetAltarHero(foundCard.hero);
                    altar.OnSelectedHero();
                    costLabel.text = Game.instance.TotalHeroCost () + "/" + Game.instance.TowhHallCostLimit;
                }

                else
                {
                    Debug.LogError("Selected Card is Null");
                }
                break;

            case HeroPanelMode.Strengthen:

                if (foundCard != null )
                {
                    foundCard.isHighLighted = false;

                    // Strengthen hands the chosen hero to the synth panel for levelling and pushes
                    // it as the next panel.
                    var laboPanel = GuiController.instance.synthPanel;

                    if (laboPanel != null)
                    {
                        laboPanel.levelUpHero = foundCard.hero;
                        laboPanel.ShowLevelUpHero();
                        GuiController.instance.PushPanel(laboPanel);
                    }
                }

                break;
            case HeroPanelMode.Synthesis:

                if (foundCard != null)
                {
                    foundCard.isHighLighted = false;
                    var laboPanel = GuiController.instance.synthPanel;
                    if (laboPanel != null)
                    {
                        // Synthesis uses the altar's hero as the base and the chosen card as the
                        // material, and pushes the synth panel on top of this one.
                        laboPanel.baseHero = currentHeroCard.hero;
                        laboPanel.synthHero = foundCard.hero;
                        laboPanel.ShowSynthesisHero();
                        GuiController.instance.PushPanelOnTop(laboPanel);
                    }
                }

                break;

            case HeroPanelMode.Sell:

                List<WidgetHeroCard> listSelected = new List<WidgetHeroCard>();
                int sellGoals = 0;

                // Medals are totalled from cards marked isSelling: N gives 1, R 30, SR 100, SSR
                // 200, and any other rank adds nothing. Example: two N and one SR give 102.
                foreach (var card in heroCards)
                {
                    if (card.isSelling)
                    {
                        switch (card.hero.definition.rankId)
                        {
                            case "N":
                                sellGoals += 1;
                                break;
                            case "R":
                                sellGoals += 30;
                                break;
                            case "SR":
                                sellGoals += 100;
                                break;
                            case "SSR":
                                sellGoals += 200;
                                break;
                        }
                    }
                }
                int sellMedals = sellGoals;	
                AlertPanel.LocalizedShow("heroSellConfirm", "heroSellConfirmText", sellMedals, (bool ok) => {

                    if (ok)
                    {
                        // On confirm, the highlighted cards are collected and cleared;
                        // listSelected is captured by the request callbacks so they know which
                        // heroes were sold.
                        foreach (var card in heroCards)
                        {
                            if (card.isHighLighted)
                            {
                                listSelected.Add (card);
                                card.isHighLighted = false;
                                card.isSelling = false;
                            }
                        }

                        var soldData = new SimpleJSON.JSONArray();
                        foreach( var card in listSelected){
                            soldData.Add( new SimpleJSON.JSONData ( card.hero.uniqueId ) );
                            var hero = card.hero;
                            // Heroes are removed from both the game list and the panel list and
                            // medals are added before the server replies, so the display updates
                            // at once.
                            Game.instance.heroes.Remove(hero);
                            heroes.Remove(hero);
                        }
                        Game.instance.medals += sellMedals;
                        UpdateDisplay(true);
                        GameSparks.Core.GSRequestData setRemoveConcrata = new GameSparks.Core.GSRequestData();
                        setRemoveConcrata.Add("soldHeroes", soldData);

                        GameClient.SendEventRequest("HERO_SELL", "EVENT_DATA", setRemoveConcrata, (GameSparks.Api.Responses.LogEventResponse response) =>
                                                    {
                            // On success the card refresh destroys the cards left over after the
                            // removal.
                            UpdateCurrentCards();
                        }, (GameSparks.Api.Responses.LogEventResponse error) =>
                                                    {
                            // On failure the sold heroes are appended back to both lists, at the
                            // end, and the medals are subtracted again, restoring the totals.
                            foreach (var card in listSelected)
                            {
                                Game.instance.heroes.Add(card.hero);
                                heroes.Add(card.hero);
                            }
                            Game.instance.medals -= sellMedals;
                            UpdateDisplay();
                            AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null);
                        }, true);
                    }
                }, true, false);

                break;
        }


    }


    /// <summary>
    /// Reloads the altar's hero and refreshes the count and cost header labels, for example
    /// "37/100"; passing true skips the card refresh, used while cards are still being built.
    /// </summary>
    public void UpdateDisplay (bool supresssCardUpdate = false)
    {
        currentHeroCard.hero = Game.instance.GetHeroForAltarId(currentAltar.mapObject.uniqueId);

        if( !supresssCardUpdate ){
            UpdateCurrentCards ();
        }

        // update ui display of header labels
        countLabel.text = Game.instance.heroes.Count + "/" + GameConfig.MaxHeroes.ToString();
        costLabel.text = Game.instance.TotalHeroCost() + "/" + Game.instance.TowhHallCostLimit.ToString();
    }

    /// <summary>
    /// Only deactivates cards; they stay in heroCards for reuse.
    /// </summary>
    void HideAllCards()
    {
        for (var i = 0; i < heroCards.Count; ++i)
        {
            heroCards[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the first batch with fade-in; the scroll spring path in Update uses UpdateHeroCards
    /// for later batches without fade-in.
    /// </summary>
    private void CreateHeroCards()
    {
        StartCoroutine(_UpdateHeroCards(true));
    }
    private void UpdateHeroCards()
    {
        StartCoroutine(_UpdateHeroCards(false));
    }

    /// <summary>
    /// Number of cards already built by the batch coroutine; the next batch starts here.
    /// </summary>
    int _indexTracked = 0;

    /// <summary>
    /// Set while a batch runs; a second coroutine waits on it, so batches never overlap.
    /// </summary>
    bool updatingCards = false;
    /// <summary>
    /// Builds or refreshes up to ten cards from _indexTracked and one card per frame. Example with
    /// 25 heroes: the first run covers 0 to 9, the second 10 to 19, the third 20 to 24, and a
    /// fourth exits right away because _indexTracked reaches 25.
    /// </summary>
    IEnumerator _UpdateHeroCards(bool fadeIn = true, bool block = false)
    {
        if(_indexTracked >= heroes.Count) {
            yield break;
        }

        Debug.LogError("Update card !!");

        while (updatingCards)
        {
            yield return null;
        }

        updatingCards = true;

        if (block)
        {
            BusyPanel.Block();
        }

        currentHeroCard.hero = Game.instance.GetHeroForAltarId(currentAltar.mapObject.uniqueId);


        // Existing cards at these indexes are reused; new ones are created under the grid,
        // subscribed to HeroCardSelected and added to heroCards, which keeps heroCards[i] matched
        // to heroes[i].
        for (var index = _indexTracked; index < _indexTracked + 10 && index < heroes.Count; ++index)
        {
            WidgetHeroCard card = null;
            if (index < heroCards.Count)
            {
                card = heroCards[index];
            }
            else
            {
                card = Instantiate(cardPrefab) as WidgetHeroCard;
                card.transform.parent = heroGrid.transform;
                card.transform.localScale = Vector3.one;
                card.transform.localRotation = Quaternion.identity;
                // The starting x position grows with the index; the grid reposition at the end
                // sets the final layout.
                card.transform.localPosition = new Vector3(index * 218, 0, 0);

                card.OnSelected += HeroCardSelected;
                card.gameObject.SetActive(true);
                heroCards.Add(card);
            }

            card.gameObject.SetActive(true);

            card.name = "Card" + index.ToString("000");
            card.hero = heroes[index];
            card.selectable = true;
            // In Sell mode the highlight and sell marks are kept, so a multi-card sale selection
            // survives loading more cards.
            if (mode != HeroPanelMode.Sell) {
                card.isHighLighted = false;
                card.isSelling = false;
            }

            if (fadeIn)
            {
                card.appearTween.ResetToBeginning();
                card.appearTween.PlayForward();
            }

            card.GetComponent<UIButton>().defaultColor = Color.white;

            switch (mode)
            {
                case HeroPanelMode.Change:
                    if (card.hero.altarId != 0)
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                    }
                    // 【祭壇】に既に編成されているキャラIDはグレー色処理する。
                    card.CheckSameIdStringHero ();
                    break;
                case HeroPanelMode.Strengthen:
                    break;
                case HeroPanelMode.Synthesis:
                    if (currentHeroCard.hero == null || !card.hero.characterId.Equals (currentHeroCard.hero.characterId)){
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterNotCompatible", "UIStrings");
                        card.name = "B_" + card.hero.characterId;
                    }else{
                        card.name = "A_" + card.hero.characterId;
                        if ( card.hero.altarId != 0 ){//これはどこで処理したか不明。
                            card.selectable = false;
                            card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                        }
                    }
                    break;
                case HeroPanelMode.Sell:
                    if (card.hero.altarId != 0)
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                    }
                    else if (card.hero.leaderType != default(LeaderType))
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterSetAsLeader", "UIStrings");
                    }
                    else if (!card.hero.definition.canSell)
                    {
                        card.selectable = false;
                        card.shadeLabel.text = Language.Get("characterNotSellable", "UIStrings");
                    }
                    break;
            }

            // Yielding after each card spreads the work over frames; fade-in waits for the end of
            // the frame so each card's tween starts in turn.
            if (fadeIn)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return null;
            }
        }

        // Hides any cards beyond the current hero count, for example after heroes were sold.
        for (var index = heroes.Count; index < heroCards.Count; ++index)
        {
            heroCards[index].gameObject.SetActive(false);
        }

        // Taken from the card count rather than the loop index, so the next batch starts after
        // every card that exists.
        _indexTracked = heroCards.Count;

        // Reapplies the rules over all cards, including ones built in earlier batches, and
        // destroys any surplus.
        UpdateCurrentCards();

        heroGrid.Reposition();
        heroGrid.repositionNow = true;

        updatingCards = false;
        if (block)
        {
            BusyPanel.Unblock();
        }
    }

    /// <summary>
    /// In Sell mode any selection change enables OK; in Change and Synthesis OK follows whether the
    /// tapped card is highlighted; Strengthen leaves the button as it is.
    /// </summary>
    public void HeroCardSelected(WidgetHeroCard card)
    {
        if (mode == HeroPanelMode.Sell)
        {
            okButton.isEnabled = true;
        }
        else
        {
            switch (mode)
            {
                case HeroPanelMode.Change:
                    okButton.isEnabled = card.isHighLighted;
                    break;
                case HeroPanelMode.Synthesis:
                    okButton.isEnabled = card.isHighLighted;
                    break;
            }
        }
    }


    public void ToggleModeValueChanged(UIToggle toggle)
    {
        // Turning a toggle off also raises this event; only the toggle being turned on changes the
        // mode.
        if (!toggle.value)
        {
            return;
        }

        if (toggle == sellToggle)
        {
            mode = HeroPanelMode.Sell;
        }
        else if (toggle == changeToggle)
        {
            mode = HeroPanelMode.Change;
        }

        // A mode change clears the selection, so OK stays disabled until a card is chosen again.
        okButton.isEnabled = false;

        ResetHeroCardSelection();
    }

    public void ResetHeroCardSelection()
    {
        foreach (var card in heroCards)
        {
            card.isHighLighted = false;
            card.isSelling = false;
            card.selectable = true;

            if (mode == HeroPanelMode.Sell)
            {
                if (card.hero.altarId != 0)
                {
                    card.selectable = false;
                    card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                }
                else if (card.hero.leaderType == LeaderType.Secretary)
                {
                    card.selectable = false;
                    card.shadeLabel.text = Language.Get("characterSetAsLeader", "UIStrings");
                }
                else if (!card.hero.definition.canSell)
                {
                    card.selectable = false;
                    card.shadeLabel.text = Language.Get("characterNotSellable", "UIStrings");
                }
            }
            else
            {
                switch (mode)
                {
                    case HeroPanelMode.Change:
                        if (card.hero.altarId != 0)
                        {
                            card.selectable = false;
                            card.shadeLabel.text = Language.Get("characterSetToAltar", "UIStrings");
                        }
                        // 【祭壇】に既に編成されているキャラIDはグレー色処理する。
                        card.CheckSameIdStringHero ();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Enabled only when the altar holds a hero that is not already the Secretary leader.
    /// </summary>
    private void UpdateLeaderButton()
    {
        if (currentAltar == null || currentAltar.heroInstance == null)
        {
            setLeaderButton.isEnabled = false;
            return;
        }

        var hero = currentAltar.heroInstance;
        if (hero.leaderType == LeaderType.Secretary)
        {
            setLeaderButton.isEnabled = false;
        }
        else
        {
            setLeaderButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Only swaps the header contents and stores the mode; cards get the new rules on their next
    /// update.
    /// </summary>
    public void SetMode(HeroPanelMode setMode)
    {
        if (setMode == HeroPanelMode.Change 
            || setMode == HeroPanelMode.Sell)
        {
            shinkaContents.gameObject.SetActive (false);
            henkoContents.gameObject.SetActive (true);
        }else{
            shinkaContents.gameObject.SetActive (true);
            henkoContents.gameObject.SetActive (false);
        }
        mode = setMode;
    }

    #region Update Server
    public void ToggleStatusDisplay()
    {
       // Advances the altar card's status page, then moves every list card to that same page so
       // all cards show the same status.
       currentHeroCard.NextStatusPage();

        for (var i = 0; i < heroCards.Count; ++i )
        {
            var card = heroCards[i];
            card.SetStatusPage(currentHeroCard.GetPage());
        }
    }

    private void SetAltarHero(HeroInstance hero)
    {
        // Local placement must succeed first; only then are the server update, card refresh, voice
        // and leader button refresh run.
        if (Game.instance.SetHeroToAltar(hero.uniqueId, currentAltar.mapObject.uniqueId))
        {
            SendUpdateToServer();
            UpdateCurrentCards();
            hero.definition.PlayVoice(14);

            UpdateLeaderButton();
        }
        else
        {
            Debug.LogError("Cannot set this hero to altar");
        }
    }

    /// <summary>
    /// Reports the two heroes' synthesis to the server; the success callback only logs a cloud
    /// script error, and an error message of "[none]" counts as no message.
    /// </summary>
    public void SendSynthUpdate(int heroId_1, int heroId_2)
    {
        GameSparks.Core.GSRequestData setLeaderData = new GameSparks.Core.GSRequestData();
        setLeaderData.AddNumber("hero1_uniqueId", heroId_1);
        setLeaderData.AddNumber("hero2_uniqueId", heroId_2);

        GameClient.SendEventRequest("HERO_SYNTHESIS", "EVENT_DATA", setLeaderData, (GameSparks.Api.Responses.LogEventResponse response) =>
        {
            var scriptData = response.ScriptData;

            if (scriptData.ContainsKey("error"))
            {
                var errorMsg = scriptData.GetString("errorMessage");
                if (errorMsg != "[none]")
                {
                    Debug.LogError("Cloud script error: " + errorMsg);
                }
            }

        },
        (GameSparks.Api.Responses.LogEventResponse errorResponse) =>
        {
            AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
            return;
        }, false);
    }

    private void SendUpdateToServer()
    {
        // An empty altar has nothing to report, so no request is sent.
        if ( currentHeroCard.hero == null ){
            Debug.Log ("Cannot send null hero data to server.");
            return;
        }

        GameSparks.Core.GSRequestData setAltarData = new GameSparks.Core.GSRequestData();

        setAltarData.AddNumber("hero_uniqueId", currentHeroCard.hero.uniqueId);
        setAltarData.AddNumber("altarId", currentHeroCard.hero.altarId);

        // Sends the hero's id with its current altarId and passes no callbacks for the result.
        GameClient.SendEventRequest("HERO_SET_ALTAR", "EVENT_DATA", setAltarData, false);
    }
    #endregion //Update Server
}
