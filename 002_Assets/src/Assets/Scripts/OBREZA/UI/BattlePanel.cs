// The battle menu opened from home: the quest map, or an online battle whose search costs gold by the town hall's level.
using UnityEngine;

public class BattlePanel : AnimatedPanel
{
	public static int costIndex;

	private static readonly int[] searchCosts = { 10, 50, 75, 110, 170, 250, 380, 580, 750, 1000 };

	public UILabel searchCostLabel;

	public override string placeName
	{
		get { return Language.Get("Battle", "PageName"); }
	}

	protected override void PanelWillShow()
	{
		costIndex = Mathf.Clamp(OBREZA.TownHall.level - 1, 0, searchCosts.Length - 1);
		searchCostLabel.text = searchCosts[costIndex].ToString();
		searchCostLabel.color = Game.instance.CanChargeResource(ResourceType.Gold, searchCosts[costIndex]) ? Color.white : Color.red;
	}

	public void Quest()
	{
		LevelLoader.LoadLevel("CampaignMap", true);
	}

	public void OnlineBattle()
	{
		if (!Game.instance.CanChargeResource(ResourceType.Gold, searchCosts[costIndex]))
		{
			AlertPanel.LocalizedShow("battleSearchError", "battleSearchErrorText", null, false);
		}
		else
		{
			LevelLoader.LoadLevel("OnlinePlayerAttack", true, true);
		}
	}
}
