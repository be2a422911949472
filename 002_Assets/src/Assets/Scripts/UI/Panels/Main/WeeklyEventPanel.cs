/*
 * Fills a grid with one event button for each map id of every active event whose type is "Weekly".
 * The buttons are built the first time; after that only the existing buttons' display is
 * refreshed. Start and each PanelWillShow run this step, and showing also sets the secretary
 * sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WeeklyEventPanel : AnimatedPanel
{
	List<AdEventButton> listButtons = new List<AdEventButton> ();
	public SpriteRenderer secretary;

	[SerializeField] private AdEventButton eventButton;
	[SerializeField] private UIGrid grid;
	
	public override string placeName	{
		get { return Language.Get("Battle", "PageName"); }
	}
	
	void Start()
	{
		ActivateButtons ();
	}
	
	protected override void PanelWillShow()
	{
		base.PanelWillShow();

		ActivateButtons();
		var secretaryInstance = Game.instance.GetHeroLeader(LeaderType.Secretary);
		secretary.sprite = secretaryInstance.definition.LoadMainSprite();
	}
	
	protected override void PanelDidShow()
	{
		base.PanelDidShow();
	}
	
	public void ActivateButtons()
	{
		// Once buttons exist the list is not rebuilt, so events that change later add or remove no
		// buttons; the early return also skips the grid reposition.
		if (listButtons.Count > 0) {
			foreach (AdEventButton button in listButtons) {
				button.UpdateDisplay();
			}
			return;
		} else {
			for (int i = 0; i < Game.instance.activeEvents.Count; i++)
			{
				if (Game.instance.activeEvents[i]["type"].Value == "Weekly") {
					JSONArray mapIds = Game.instance.activeEvents[i]["mapIDs"].AsArray;
					for (int j = 0; j < mapIds.Count; j++) {
						AdEventButton widget = Instantiate (eventButton) as AdEventButton;
						widget.gameObject.SetActive (true);
						widget.transform.parent = grid.transform;
						widget.transform.localPosition = Vector3.zero;
						widget.transform.localScale = Vector3.one;
						widget.eventIndex = i;
						widget.rankingMapIndex = j;
						widget.UpdateDisplay ();
						listButtons.Add (widget);
					}
				}
			}
		}
		grid.repositionNow = true;
	}
}
