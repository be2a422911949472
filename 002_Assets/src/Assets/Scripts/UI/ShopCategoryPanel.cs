/*
 * Shop category menu. On show it fades the background in and puts a mark on each building category
 * that has something new; on the first display it runs the shop tutorial once, recorded by a game
 * flag. On hide the fade plays in reverse.
 */
using UnityEngine;
using System.Collections.Generic;
using OBREZA;

public class ShopCategoryPanel : AnimatedPanel {

	[SerializeField]
	private GameObject resourceBuildingsNewMark;

	[SerializeField]
	private GameObject defenseBuildingsNewMark;

	[SerializeField]
	private GameObject armyBuildingsNewMark;

	public TweenAlpha backgroundTween;

	public override string placeName {
		get {
			return Language.Get("Shop", "PageName");
		}
	}

	// flow methods
	
	public override void PanelWillPush ()
	{
	}

	protected override void PanelDidShow() {
		// The flag is set right after the series starts, so the tutorial runs only the first time.
		if (Game.instance.GetFlag("shopTutorial") == null) {
			Tutorial.DoTutorialSeries("shop");
			Game.instance.SetFlag ("shopTutorial");
		}
	}

	protected override void PanelWillShow() {
		base.PanelWillShow ();
		backgroundTween.PlayForward();
		UpdateCategoryNewMark ();
	}



	/// <summary>
	/// A category gets a mark when any of its buildings unlocks exactly at the current town hall
	/// level, none is placed on the map yet, and its "new"+id PlayerPrefs key is still 0. For
	/// example, a building that requires level 4 shows the mark at level 4 but not at level 5.
	/// </summary>
	void UpdateCategoryNewMark(){
		List<UnitDefinition> resourceBuildings = UnitDatabase.instance.GetCategory (UnitCategory.ResourceBuildings);
		List<UnitDefinition> defenseBuildings = UnitDatabase.instance.GetCategory (UnitCategory.DefensiveBuildings);
		List<UnitDefinition> armyBuildings = UnitDatabase.instance.GetCategory (UnitCategory.ArmyBuildings);

		bool showNewResource = false;
		bool showNewDefense = false;
		bool showNewArmy = false;
		foreach (UnitDefinition definition in resourceBuildings) {
			int count = Game.instance.map.Count (definition);
			int reqLv = definition.GetRequirementValue (UnitUpgradeRequirementType.TownHallLevel);

			if (TownHall.level == reqLv
				&& count == 0
				&& PlayerPrefs.GetInt ("new" + definition.idString, 0) == 0) {
				showNewResource = true;
			}
		}
		foreach (UnitDefinition definition in defenseBuildings) {
			int count = Game.instance.map.Count (definition);
			int reqLv = definition.GetRequirementValue (UnitUpgradeRequirementType.TownHallLevel);
			// Same test as for resource buildings, except that the obstacle definition never
			// counts as a new defense.
			if (TownHall.level == reqLv
				&& count == 0
				&& PlayerPrefs.GetInt ("new" + definition.idString, 0) == 0
				&& definition.idString != "obstacle") {
				showNewDefense = true;
			}
		}
		foreach (UnitDefinition definition in armyBuildings) {
			int count = Game.instance.map.Count (definition);
			int reqLv = definition.GetRequirementValue (UnitUpgradeRequirementType.TownHallLevel);
			if (TownHall.level == reqLv
				&& count == 0
				&& PlayerPrefs.GetInt ("new" + definition.idString, 0) == 0) {
				showNewArmy = true;
			}
		}
		resourceBuildingsNewMark.SetActive (showNewResource);
		defenseBuildingsNewMark.SetActive (showNewDefense);
		armyBuildingsNewMark.SetActive (showNewArmy);

	}

	protected override void PanelWillHide() {
		base.PanelWillHide ();
		backgroundTween.PlayReverse();
	}
}
