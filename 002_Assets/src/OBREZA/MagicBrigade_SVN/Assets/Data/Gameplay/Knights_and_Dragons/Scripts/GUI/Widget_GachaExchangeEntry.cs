/*
 * Offers one medal exchange item. Its labels come from the localized ItemName table keyed by
 * itemShortCode. The button is enabled and the cost text white only while the player's medals
 * reach cost, and this is rechecked every frame. Exchange asks for confirmation, then sends a
 * GACHA_EXCHANGE event. A returned heroInstance is added to the local hero list.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Responses;
using SimpleJSON;

public class Widget_GachaExchangeEntry : MonoBehaviour  {
	[SerializeField] private UILabel itemNameLabel;
	[SerializeField] private UILabel itemDescriptionLabel;
	[SerializeField] private UILabel medalCostLabel;
	[SerializeField] private UISprite itemIcon;
	[SerializeField] private int cost;
	[SerializeField] private string itemShortCode = "hero_restore_potion";

	[SerializeField] private UIButton button = null;

	void Start () {
		SetInfo ();
	}
	void SetInfo()
	{
		if(itemNameLabel)
			itemNameLabel.text = Language.Get(itemShortCode,"ItemName");
		
		if(itemDescriptionLabel) 
			itemDescriptionLabel.text = Language.Get (itemShortCode + "_desc","ItemName");
		
		// Equal counts as affordable: with cost 50, exactly 50 medals enables the button.
		if(Game.instance.medals >= cost)
		{
			if (button != null) {
				button.isEnabled = true;
			}
			medalCostLabel.color = Color.white;
		}
		else
		{
			if (button != null) {
				button.isEnabled = false;
			}
			medalCostLabel.color = Color.red;
		}
	
	
	}
	void OnEnabled()
	{
		SetInfo ();
	}
	void Update()
	{
		if(Game.instance.medals >= cost)
		{
			if (button != null) {
				button.isEnabled = true;
			}
			medalCostLabel.color = Color.white;
		}
		else
		{
			if (button != null) {
				button.isEnabled = false;
			}
			medalCostLabel.color = Color.red;
		}
	}
	public void Exchange()
	{
		string title = Language.Get ("medalExchangeConfirm", "UIStrings");
		string text = Language.Get ("medalExchangeConfirmText", "UIStrings");
		UnityEngine.Debug.Log ("Exchange Cost: " + cost);
		// The confirmation text is a format string whose {0} receives the cost.
		text = string.Format(text, cost);
				
		AlertPanel.Show(title, text, (value) => {
			if(value) {
				_Exchange();

			} else {
				
			}
		}, true);
	}

	private void _Exchange()
	{

		GSRequestData eventData = new GSRequestData();
		eventData.AddString("itemName", itemShortCode);
		// On success, an item code starting with Hero_ gets the hero-exchange message and every
		// other code gets the generic one. On error, a generic server-error alert is shown
		// whatever the error message says.
		GameClient.SendEventRequest("GACHA_EXCHANGE", "EVENT_DATA", eventData, (LogEventResponse response) => {
						JSONNode scriptDataObject = SimpleJSON.JSON.Parse(response.ScriptData.JSON);
						JSONNode heroData = scriptDataObject["heroInstance"];
			
					// The hero node is reparsed from its text before FromJSON fills a new
					// HeroInstance.
					if(scriptDataObject["heroInstance"] != null) {
						HeroInstance Hero = new HeroInstance();
						JSONNode herosJson = SimpleJSON.JSON.Parse(heroData.ToString());
						Hero.FromJSON(herosJson);
						Game.instance.heroes.Add(Hero);
					}
						if (itemShortCode.StartsWith("Hero_"))
						{
							AlertPanel.LocalizedShow("medalsHeroExchanged", "medalsHeroExchangedText", (ok) => {}, false);
						}
						else
						{
							AlertPanel.LocalizedShow("medalsExchanged", "medalsExchangedText", (ok) => {}, false);
						}
			}, (LogEventResponse errorResponse) => {
						string message = errorResponse.Errors.GetObject("error").GetString("errorMessage");
			
					
						AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
					},true);

	}
}
