/*
 * Runs the village screen: it refreshes the context widget before showing, starts one of two
 * first-time tutorials after showing, and toggles the shop's new mark every frame. The altar
 * tutorial runs only when the HomeKinomusuTutorial flag exists and its own flag does not. It
 * selects the first empty altar and blocks the grid cursor from detaching. It plays the tutorial
 * series, waits until the tutorial view is fully transparent and points an arrow at the hero
 * change button. Finally it unblocks the cursor and sets its flag.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using OBREZA;
using OBREZA.UI;

public class VillagePanel : AnimatedPanel
{
	[SerializeField]
	UISprite shopNewMark;

	[SerializeField]
	private UIButton heroChangeButton;

	public override string placeName	{
		get { return Language.Get("Village", "PageName"); }
	}

	protected override void PanelWillShow ()
	{
		base.PanelWillShow();
		ContextWidget.UpdateDisplay();
	}

	protected override void PanelDidShow ()
	{
		if (Game.instance.GetFlag ("muraAltarTutorial") == null && Game.instance.GetFlag ("HomeKinomusuTutorial") != null) {
			StartCoroutine (MuraAltarTutorial ());
		}
		else if( Game.instance.GetFlag("muraTutorial") == null )
		{
			Tutorial.DoTutorialSeries("mura", 8);
			Game.instance.SetFlag("muraTutorial");
		}
	}

	private IEnumerator MuraAltarTutorial ()
	{
		HeroAltar emptyAltar = null;
		HeroAltar[] altars = FindObjectsOfType(typeof(HeroAltar)) as HeroAltar[];
		foreach (HeroAltar altar in altars) {
			if (altar.heroInstance == null) {
				emptyAltar = altar;
				break;
			}
		}
		if (emptyAltar == null) {
			Debug.LogError ("Unable to find empty altar for tutorial!");
			yield break;
		}
		
		emptyAltar.gridObject.OnClick ();
		GridCursor.instance.blockDetach = true;

		// Hero change button offset
		Vector3 offset = Vector3.zero;

		UISprite sprite = heroChangeButton.GetComponent<UISprite> ();
		if (sprite != null) {
			// The arrow target is raised by half the button sprite's height, so an 80-pixel-high
			// sprite gives 40; without a sprite the offset stays zero.
			offset = new Vector3 (0, sprite.height * 0.5f, 0);
		}

		yield return Tutorial.DoTutorialSeries ("mura_altar", 3);

		while (Tutorial.instance.alpha != 0f) {
			yield return null;
		}

		yield return StartCoroutine (Tutorial.ShowTutorialArrow (heroChangeButton, offset, 180));
		GridCursor.instance.blockDetach = false;
		Game.instance.SetFlag ("muraAltarTutorial");
	}

	void Update()
	{
		shopNewMark.gameObject.SetActive( hasNewShopItem() );
	}

	public bool hasNewShopItem()
	{
		bool output = false;
		
		// need to loop through by category and add to a list
		List<UnitDefinition> resourceBuildings = UnitDatabase.instance.GetCategory(UnitCategory.ResourceBuildings);
		List<UnitDefinition> defenseBuildings = UnitDatabase.instance.GetCategory(UnitCategory.DefensiveBuildings);
		List<UnitDefinition> armyBuildings = UnitDatabase.instance.GetCategory(UnitCategory.ArmyBuildings);
		
		// next go through the little list that we made, and check to see if the building is creatable
		List<UnitDefinition> buildings = new List<UnitDefinition>();
		buildings.AddRange(resourceBuildings);
		buildings.AddRange(defenseBuildings);
		buildings.AddRange(armyBuildings);
		
		// A building counts as new when all four hold: its town hall requirement (default 1)
		// equals the current level, none is on the map, its "new" plus idString pref is 0, and it
		// is not the obstacle entry. Any match makes the result true.
		foreach (UnitDefinition def in buildings)
		{
			int mapCount = Game.instance.map.Count(def);
			int level = def.GetRequirementValue(UnitUpgradeRequirementType.TownHallLevel, 1);
			
			if(TownHall.level == level && mapCount == 0 && PlayerPrefs.GetInt("new" + def.idString, 0) == 0 && def.idString != "obstacle")
			{
				output = true;
			}
		}
		
		return output;
	}
}
