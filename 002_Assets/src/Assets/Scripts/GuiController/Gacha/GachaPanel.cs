/*
 * Runs the main gacha screen: the medal and hero counts, four sub-panels and the draw actions.
 * Every draw entry point first refuses while GachaResultPanel is current, popping, visible or
 * animating, and also when the hero roster is full. Ticket and gem draws then ask for
 * confirmation. The send step blocks input with BusyPanel and sends a GameSparks event. On success
 * it parses the returned heroInstance into a HeroInstance, adds it to Game.instance.heroes, pushes
 * GachaResultPanel and calls GotHero. On failure it unblocks and pops the top panel.
 */
using System;
using UnityEngine;
using System.Collections;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using SimpleJSON;

public class GachaPanel : AnimatedPanel
{
	public override string placeName
	{
		get { return Language.Get("Gacha", "PageName"); }
	}

	[SerializeField]
	private UILabel heroLabel;
    [SerializeField]
    private UILabel medalLabel;
	[SerializeField]
	private UIGrid tabGrid;
	[SerializeField]
	private UIToggle eventTab;

    [SerializeField]
    private GameObject contents;
    [SerializeField]
    private GameObject fairy;

    [SerializeField]
    private UIPanel dailyPanel;
    [SerializeField]
    private UIPanel premiumPanel;
    [SerializeField]
    private UIPanel eventPanel;
    [SerializeField]
    private UIPanel exchangePanel;

    private bool firstShow = true;
    private bool doingGacha;

    public GameObject blockSprite;

    IEnumerator Start()
    {
        // The handler is subscribed before the wait below, and OnDestroy removes the same handler.
        GameClient.SubscribeEvent(CurrencyUpdate, "medals");

        // Waits for login plus one more frame, then activates all four sub-panels so that their
        // own Awake, Start and OnEnable code runs.
        while (!GameClient.IsAuthenticated)
        {
            yield return null;
        }

        yield return null;

        dailyPanel.gameObject.SetActive(true);
        premiumPanel.gameObject.SetActive(true);
        eventPanel.gameObject.SetActive(true);
        exchangePanel.gameObject.SetActive(true);
    }


    void OnDestroy()
    {
        GameClient.UnsubscribeEvent(CurrencyUpdate, "medals");
    }

	public void CurrencyUpdate(GSData data)
	{
		// The refresh is deferred by 0.1 s and skipped while the panel is inactive. PanelWillShow
		// refreshes the labels anyway.
		if (this.enabled && this.gameObject.activeSelf)
		{
			this.Invoke("UpdateDisplay", 0.1f);
		}
	}

	protected override void PanelWillShow()
	{
        // The first show opens on the premium tab alone and restarts its fade-in tween. Later
        // shows leave the sub-panels as they were.
        if (firstShow)
        {
            firstShow = false;
            dailyPanel.gameObject.SetActive(false);
            premiumPanel.gameObject.SetActive(true);
            premiumPanel.Refresh();
            premiumPanel.SetDirty();
            premiumPanel.GetComponent<TweenAlpha>().ResetToBeginning();
            premiumPanel.GetComponent<TweenAlpha>().PlayForward();
            eventPanel.gameObject.SetActive(false);
            exchangePanel.gameObject.SetActive(false);
        }

        // The fairy appears only once the gacha tutorial flag exists, and PanelDidShow sets that
        // flag on the first show.
        fairy.SetActive(Game.instance.GetFlag("gachaTutorial") != null);

        // The contents stay hidden during the show animation and appear in PanelDidShow.
        // PanelWillHide hides them again.
        contents.gameObject.SetActive(false);

		UpdateDisplay();
	}

    protected override void PanelDidShow()
    {
        contents.gameObject.SetActive(true);

        if (Game.instance.GetFlag("gachaTutorial") == null)
        {
            // Runs the gacha tutorial series once and records the flag, so later shows skip it.
            Tutorial.DoTutorialSeries("gacha", 4);
            Game.instance.SetFlag("gachaTutorial");
        }
    }

    protected override void PanelWillHide()
    {
        contents.gameObject.SetActive(false);
    }

    #region Actions
    public void GoHome()
    {
        GuiController.instance.GoHome();
    }
    #endregion

    #region Update Display

    public void UpdateDisplay()
    {
		medalLabel.text = Game.instance.medals.ToString();
		// Shows the roster against the cap. For example, 12 heroes with a cap of 100 read 12/100.
		heroLabel.text = Game.instance.heroes.Count.ToString() + "/" + GameConfig.MaxHeroes;

		// The event tab is always hidden here, and the grid is repositioned so the remaining tabs
		// close up.
		eventTab.gameObject.SetActive(false);
        tabGrid.repositionNow = true;
    }

    void CheckCollectionArchivement(HeroInstance hero)
    {
    }

    #endregion
	#region Gacharu

    public void DailyGacharu()
    {
        // Ignores taps while a previous result is on screen, still animating or about to pop, so a
        // new draw cannot start over it.
        if (GuiController.instance.gachaResultPanel == GuiController.instance.currentPanel || GuiController.instance.gachaResultPanel.popping || GuiController.instance.gachaResultPanel.alpha != 0 || GuiController.instance.gachaResultPanel.isAnimating)
        {
            return;
        }


        // A full roster (a count at or above GameConfig.MaxHeroes) stops the draw with an alert
        // and sends no request.
        if (Game.instance.heroes.Count >= GameConfig.MaxHeroes)
        {
            AlertPanel.LocalizedShow("gachaTooManyHeroes", "gachaTooManyHeroesText", (bool ok) =>
            {
            }, false);
            return;
        }

        BusyPanel.Block();
        doingGacha = true;

        // Dismissal stays locked until GachaResultPanel reaches WaitTouchTwo in its own Update.
        GuiController.instance.gachaResultPanel.canDismiss = false;
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GACHA_DAILY");
        request.Send((response) =>
        {
            BusyPanel.Unblock();
            GSData data = response.ScriptData;
            // The server can answer with an error object. Any errorMessage other than [none]
            // counts as a failed draw.
            if (data.ContainsKey ("error")) {
                GSData errorData = data.GetObject ("error");
                if (!errorData.GetString ("errorMessage").Equals ("[none]")) {
                    GuiController.instance.PopPanel ();
                    return;
                }
            }
            // premium is set before the push because GachaResultPanel.PanelWillShow uses it to
            // choose the normal or premium decoration.
            GuiController.instance.gachaResultPanel.premium = false;
            GuiController.instance.PushPanelOnTop(GuiController.instance.gachaResultPanel);
            GSData g = data.GetObject("heroInstance");
            HeroInstance h = new HeroInstance();

            // heroInstance arrives as a GSData object and is parsed again from its JSON text for
            // HeroInstance.FromJSON.
            JSONNode node = JSON.Parse (g.JSON);
            h.FromJSON(node);

            // The hero is added locally, so the count in UpdateDisplay and the roster cap check
            // include it at once.
            Game.instance.heroes.Add(h);
            CheckCollectionArchivement(h);
            GuiController.instance.gachaResultPanel.GotHero(h,false);
            doingGacha = false;
            UpdateDisplay();
        },
        (LogEventResponse response) =>
            {
                //error
                BusyPanel.Unblock();
                // On a failed request the top panel is popped. doingGacha is reset on both the
                // success and failure paths.
                GuiController.instance.PopPanel();
                doingGacha = false;
            });
    }

    public void SRRankTicketGacharu()
    {
        if (GuiController.instance.gachaResultPanel == GuiController.instance.currentPanel || GuiController.instance.gachaResultPanel.popping || GuiController.instance.gachaResultPanel.alpha != 0 || GuiController.instance.gachaResultPanel.isAnimating)
        {
            return;
        }


        if (Game.instance.heroes.Count >= GameConfig.MaxHeroes)
        {
            AlertPanel.LocalizedShow("gachaTooManyHeroes", "gachaTooManyHeroesText", (bool ok) =>
            {
            }, false);
            return;
        }

        // Only a confirmation is asked here. Confirming sends Gacha_SR_Ticket through
        // SendGachaRankTicketEvent.
        string alertTitle = Language.Get("gachaTicketConfirm", "UIStrings");
        string alertText = Language.Get("gachaTicketConfirmText", "UIStrings");
        AlertPanel.Show(alertTitle, alertText, (bool value) =>
        {
            if (value == true)
            {
                SendGachaRankTicketEvent("Gacha_SR_Ticket");
            }
            else
            {
                return;
            }
        }, true);
    }

    public void SSRRankTicketGacharu()
    {
        if (GuiController.instance.gachaResultPanel == GuiController.instance.currentPanel || GuiController.instance.gachaResultPanel.popping || GuiController.instance.gachaResultPanel.alpha != 0 || GuiController.instance.gachaResultPanel.isAnimating)
        {
            return;
        }

        if (Game.instance.heroes.Count >= GameConfig.MaxHeroes)
        {
            AlertPanel.LocalizedShow("gachaTooManyHeroes", "gachaTooManyHeroesText", (bool ok) =>
            {
            }, false);
            return;
        }

        // Uses the same guard and confirmation as the SR ticket draw, but sends Gacha_SSR_Ticket.
        string alertTitle = Language.Get("gachaTicketConfirm", "UIStrings");
        string alertText = Language.Get("gachaTicketConfirmText", "UIStrings");
        AlertPanel.Show(alertTitle, alertText, (bool value) =>
        {
            if (value == true)
            {
                SendGachaRankTicketEvent("Gacha_SSR_Ticket");
            }
            else
            {
                return;
            }
        }, true);
    }

    /// <summary>
    /// Shared by the SR and SSR ticket draws. The ticket short code travels in the event data, and
    /// the result always uses the premium decoration.
    /// </summary>
    private void SendGachaRankTicketEvent(string ticketShortCode)
    {
        BusyPanel.Block();
        doingGacha = true;

        GuiController.instance.gachaResultPanel.canDismiss = false;

        GSRequestData data = new GSRequestData();
        data.AddString("ticketShortCode", ticketShortCode);
        GameClient.SendEventRequest("GACHA_RANK_TICKET", "EVENT_DATA", data, (response) =>
        {
            BusyPanel.Unblock();
            GSData loot = response.ScriptData;
            GuiController.instance.gachaResultPanel.premium = true;
            GuiController.instance.PushPanelOnTop(GuiController.instance.gachaResultPanel);
            GSData g = loot.GetObject("heroInstance");
            HeroInstance h = new HeroInstance();
            JSONNode node = JSON.Parse(g.JSON);
            h.FromJSON(node);

            Game.instance.heroes.Add(h);
            GuiController.instance.gachaResultPanel.GotHero(h);
            doingGacha = false;
            UpdateDisplay();

        },
        (errorResponse) =>
        {
            BusyPanel.Unblock();
            GuiController.instance.PopPanel();
            doingGacha = false;
        }, false);
    }

    public void PremiumGacharu()
    {
        if (GuiController.instance.gachaResultPanel == GuiController.instance.currentPanel || GuiController.instance.gachaResultPanel.popping || GuiController.instance.gachaResultPanel.alpha != 0 || GuiController.instance.gachaResultPanel.isAnimating)
        {
            return;
        }


        if (Game.instance.heroes.Count >= GameConfig.MaxHeroes)
        {
            AlertPanel.LocalizedShow("gachaTooManyHeroes", "gachaTooManyHeroesText", (bool ok) =>
            {
            }, false);
            return;
        }
        // Tickets take priority over gems. With any ticket left, the draw spends one ticket and
        // never checks the gem balance.
        if (Game.instance.gachaTickets > 0)
        {
            string alertTitle = Language.Get("gachaTicketConfirm", "UIStrings");
            string alertText = Language.Get("gachaTicketConfirmText", "UIStrings");
            AlertPanel.Show(alertTitle, alertText, (bool value) =>
            {
                if (value == true)
                {
                    // The local ticket count drops as soon as the player confirms, before the
                    // request is sent.
                    Game.instance.gachaTickets--;
                    SendPremiumGacharuEvent();

                }
                else
                {
                    return;
                }
            }, true);
            return;

        }

        // With too few gems, the alert offers a jump to the shop's treasure page instead of a
        // draw.
        if (Game.instance.gems < GameConfig.PremiumGachaCost)
        {
            AlertPanel.Show(Language.Get("notEnoughGems", "UIStrings"), Language.Get("goToStore", "UIStrings"), (bool value) =>
            {
                if (value)
                {
                    GuiController.instance.shopPanel.ShowTreasure();
                    GuiController.instance.PushPanel(GuiController.instance.shopPanel);
                }
                else
                {
                    return;
                }
            }, true
            );
            return;
        }

        string alertHeader = Language.Get("gachaPremiumConfirm", "UIStrings");
        string alertText2 = Language.Get("gachaPremiumConfirmText", "UIStrings");

        // The cost is formatted into the text's {0} placeholder.
        alertText2 = string.Format(alertText2, GameConfig.PremiumGachaCost);
        AlertPanel.Show(alertHeader, alertText2, (bool value) =>
        {
            if (value == true)
            {
                SendPremiumGacharuEvent();
            }
            else
            {
                return;
            }
        }, true);

    }

	/// <summary>
	/// Sends GACHA_PREMIUM for both ticket and gem draws, and also tracks the premium-draw
	/// achievements.
	/// </summary>
	private void SendPremiumGacharuEvent()
	{
        BusyPanel.Block();
        doingGacha = true;

        GuiController.instance.gachaResultPanel.canDismiss = false;

		LogEventRequest request = new LogEventRequest();
		request.SetEventKey("GACHA_PREMIUM");
		request.Send((response) =>
        {
            BusyPanel.Unblock();
            GSData data = response.ScriptData;
            GuiController.instance.gachaResultPanel.premium = true;
            GuiController.instance.PushPanelOnTop(GuiController.instance.gachaResultPanel);
            GSData g = data.GetObject("heroInstance");
            HeroInstance h = new HeroInstance();
            JSONNode node = JSON.Parse (g.JSON);
            h.FromJSON(node);

            Game.instance.heroes.Add(h);
            // This local premium draw count drives the achievement tiers below.
            Game.instance.gachaPremiumCount++;
            GSRequestData achievementsData = new GSRequestData();
            bool foundAchievement = false;
            // The else-if chain grants at most one tier per draw, the lowest one not yet held.
            // With none held and a count of 10, only AR_GACHA_1 is sent now; AR_GACHA_10 can
            // follow once AR_GACHA_1 is in Game.instance.achievements. With all three held,
            // nothing is sent.
            if (!Game.instance.achievements.Contains("AR_GACHA_1"))
            {
                if(Game.instance.gachaPremiumCount >= 1){
                    achievementsData.AddString("shortCode", "AR_GACHA_1");
                    foundAchievement = true;
                }
            }
            else if (!Game.instance.achievements.Contains("AR_GACHA_10"))
            {
                if(Game.instance.gachaPremiumCount >= 10){
                    achievementsData.AddString("shortCode", "AR_GACHA_10");
                    foundAchievement = true;
                }
            }
            else if (!Game.instance.achievements.Contains("AR_GACHA_50"))
            {
                if(Game.instance.gachaPremiumCount >= 50){
                    achievementsData.AddString("shortCode", "AR_GACHA_50");
                    foundAchievement = true;
                }
            }
            // The achievement reward goes out as its own event, after the draw has succeeded.
            if (foundAchievement)
            {
                GameClient.SendEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", achievementsData, false);
            }


			GuiController.instance.gachaResultPanel.GotHero(h);
            doingGacha = false;
			UpdateDisplay();
		},
        (errorResponse) =>
        {
            BusyPanel.Unblock();
            GuiController.instance.PopPanel();
            doingGacha = false;
        });
    }
	#endregion
}
