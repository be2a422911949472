/*
 * Lists the currently active events as buttons in a grid, with the secretary leader's portrait
 * beside them. Buttons are created once from Game.instance.activeEvents: one per map ID for each
 * Ranking event, and one for each Rescue event. On later calls to ActivateButtons, from Start or
 * from each PanelWillShow, the existing buttons only refresh themselves. A separate button that
 * opens the ranking point panel is moved into the grid and shown while a ranking or rescue event
 * is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdventEventPanel : AnimatedPanel {
	public SpriteRenderer secretary;
	public AdEventButton[] eventButtons;

    [SerializeField]
    private AdEventButton eventButton;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UIButton btn_ShowRankingPointEventInfo;

    List<AdEventButton> listButtons = new List<AdEventButton>();

    public override string placeName {
		get {
			return Language.Get("Battle", "PageName");
		}
	}

    void Start() {
        ActivateButtons();
    }
	protected override void PanelWillShow() {
		base.PanelWillShow();
        ActivateButtons();
	    var hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
	    secretary.sprite = hero.definition.LoadMainSprite();
	}
	protected override void PanelDidShow() {
		base.PanelDidShow();
	}

    public void ActivateButtons() {
        // Once any button exists, the method returns here. The info button placement and grid
        // reposition below therefore happen only on the call that built the buttons, or on every
        // call while none were built.
        if (listButtons.Count > 0) {
            foreach (AdEventButton b in listButtons) {
                b.UpdateDisplay();
            }
            return;
        } else {
            for (int i = 0; i < Game.instance.activeEvents.Count; i++) {
                // Event types other than Ranking and Rescue produce no button.
                if (Game.instance.activeEvents[i]["type"].Value == "Ranking") {
                    var mapIDs = Game.instance.activeEvents[i]["mapIDs"].AsArray;
                    for (int j = 0; j < mapIDs.Count; j++) {
                        AdEventButton newButton = Instantiate(eventButton) as AdEventButton;
                        newButton.gameObject.SetActive(true);
                        newButton.transform.parent = grid.transform;
                        newButton.transform.localPosition = Vector3.zero;
                        newButton.transform.localScale = Vector3.one;
                        // eventIndex points back into activeEvents and rankingMapIndex into that
                        // event's mapIDs, so the second map of the first event gets 0 and 1.
                        newButton.eventIndex = i;
                        newButton.rankingMapIndex = j;
                        newButton.UpdateDisplay();
                        listButtons.Add(newButton);
                    }
                } else if (Game.instance.activeEvents[i]["type"].Value == "Rescue") {
                    AdEventButton newButton = Instantiate(eventButton) as AdEventButton;
                    newButton.gameObject.SetActive(true);
                    newButton.transform.parent = grid.transform;
                    newButton.transform.localPosition = Vector3.zero;
                    newButton.transform.localScale = Vector3.one;
                    newButton.eventIndex = i;
                    newButton.UpdateDisplay();
                    listButtons.Add(newButton);
                }
            }
        }

        // Parenting the info button under the grid lets the reposition below lay it out with the
        // event buttons.
        btn_ShowRankingPointEventInfo.transform.parent = grid.transform;
        btn_ShowRankingPointEventInfo.transform.localPosition = Vector3.zero;
        btn_ShowRankingPointEventInfo.transform.localScale = Vector3.one;
        btn_ShowRankingPointEventInfo.gameObject.SetActive(Game.instance.hasActiveRankingEvent || Game.instance.hasActiveRescueEvent);
        grid.repositionNow = true;
    }

    public void ShowRankingPointPanel() {
        // Returns to the home screen first, then pushes the ranking point panel on top of it.
        GuiController.instance.GoHome();
        GuiController.instance.PushHomePanel(GuiController.instance.rankingPointEventPanel);
    }
}
