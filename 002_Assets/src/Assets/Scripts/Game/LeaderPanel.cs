/*
 * Lets the player pick which hero holds one leader role and shows that role's current leader
 * portrait. A role button (Secretary, Resource, Army, Defense, Walls) stores the role in
 * leaderType and opens the selection window, which lists every hero. Tapping a hero (SelectedHero)
 * stages it in newHeroItem. Ok commits it through Game.instance, plays a voice line and reports
 * the change to the server, while Cancel only closes the window. Every later call reads or writes
 * whichever role leaderType last held.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderPanel : AnimatedPanel
{
	public WidgetHeroItem currentHeroItem;
	
	public WidgetHeroItem newHeroItem;

	public UI2DSprite currentLeaderSprite;

	public UIGrid itemGrid;

	public GameObject selectionWindow;
	
	/// <summary>
	/// Role used before any role button has been pressed, for example by the first PanelWillShow.
	/// </summary>
	public LeaderType leaderType = LeaderType.Secretary;


	protected override void PanelWillShow()
	{
		selectionWindow.SetActive(false);
		newHeroItem.gameObject.SetActive(false);
		UpdateLeaderSprite();
	}
	
	public void SelectedHero(WidgetHeroItem heroItem)
	{
		// A hero that already leads any role is refused with an error sound, so one hero cannot
		// hold two roles through this panel.
		if (heroItem.hero.leaderType != LeaderType.None)
		{
			MasterAudio.PlaySoundAndForget("UI Error");
			return;
		}

		newHeroItem.gameObject.SetActive(true);
		
		newHeroItem.hero = heroItem.hero;
	}
	
	public void Cancel()
	{
		selectionWindow.SetActive(false);
		newHeroItem.gameObject.SetActive(false);

		UpdateLeaderSprite();
	}
	
	public void Ok()
	{
		selectionWindow.SetActive(false);
		newHeroItem.gameObject.SetActive(false);

		// Ok reads newHeroItem.hero, so SelectedHero must have staged a hero before this button is
		// used.
		Game.instance.SetHeroToLeader(newHeroItem.hero.uniqueId, leaderType);
	
		currentLeaderSprite.sprite2D = newHeroItem.hero.definition.LoadMainSprite();
		newHeroItem.hero.definition.PlayVoice(HeroVoiceType.Set_Leader);
	
		// Re-reads the leader from Game, so the portrait matches the assignment that was just
		// stored.
		UpdateLeaderSprite();

		// The server event carries the role name and the hero's unique id.
		GameSparks.Core.GSRequestData eventAttributes = new GameSparks.Core.GSRequestData();
		eventAttributes.AddString("leaderType", leaderType.ToString());
		eventAttributes.AddNumber("hero_uniqueId", newHeroItem.hero.uniqueId);
		GameClient.SendEventRequest("HERO_SET_LEADER", "EVENT_DATA", eventAttributes, false);
	}

	public void Secretary()
	{
		leaderType = LeaderType.Secretary;
		ShowSelectionWindow();
	}

	public void Resource()
	{
		leaderType = LeaderType.Resource;
		ShowSelectionWindow();
	}

	public void Army()
	{
		leaderType = LeaderType.Army;
		ShowSelectionWindow();
	}
	
	public void Defense()
	{
		leaderType = LeaderType.Defense;
		ShowSelectionWindow();
	}

	public void Walls()
	{
		leaderType = LeaderType.Walls;
		ShowSelectionWindow();
	}

	/// <summary>
	/// Hides the portrait when the current role has no leader, and otherwise loads that hero's main
	/// sprite.
	/// </summary>
	void UpdateLeaderSprite()
	{
		HeroInstance hero = Game.instance.GetHeroLeader(leaderType);


		if (hero == null) 
		{
			Debug.Log("Current Leader is ");
			currentLeaderSprite.gameObject.SetActive(false);
		}
		else
		{
			currentLeaderSprite.gameObject.SetActive(true);
			currentLeaderSprite.sprite2D = hero.definition.LoadMainSprite();
		}
	}

	void ShowSelectionWindow()
	{
		selectionWindow.gameObject.SetActive(true);

		HeroInstance hero = Game.instance.GetHeroLeader(leaderType);
	
		if (hero == null) 
		{
			currentHeroItem.gameObject.SetActive(false);
		}
		else
		{
			currentHeroItem.gameObject.SetActive(true);
			currentHeroItem.hero = hero;
		}

		UpdateLeaderSprite();
		newHeroItem.gameObject.SetActive(false);

		List<HeroInstance> heroData = Game.instance.heroes;
		// Passing true also returns inactive items, so items hidden on an earlier open are reused.
		WidgetHeroItem[] heroItems = itemGrid.GetComponentsInChildren<WidgetHeroItem>(true);
	
		for (int i = 0; i < heroData.Count; i++)
		{
			WidgetHeroItem heroItem;
			
			if (i < heroItems.Length){
				heroItem = heroItems[i];
				heroItem.gameObject.SetActive(true);
			}
			else {
				// Grows the pool by cloning the first item, so the grid needs at least one item.
				// For example, 5 heroes and 3 items give 2 clones. The clones are not added to
				// heroItems, but the next call finds them as children.
				heroItem = Instantiate(heroItems[0]) as WidgetHeroItem;
				heroItem.transform.parent = itemGrid.transform;
				heroItem.transform.localScale = Vector3.one;
				heroItem.transform.localRotation = Quaternion.identity;
				heroItem.gameObject.SetActive(true);
			}
			
			heroItem.hero = heroData[i];
		}
		
		// Spare items are hidden rather than destroyed, so the pool keeps its largest size.
		for (int i = heroData.Count; i < heroItems.Length; i++)
		{
			heroItems[i].gameObject.SetActive(false);
		}
		
		itemGrid.repositionNow = true;
	}
}
