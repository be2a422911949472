/*
 * Shows the info or upgrade panel for whichever building the grid cursor has selected. Before the
 * panel appears, PanelWillShow reads the selected GridObject, fills the picture, the name and a
 * property grid from a per-building list of Property.Data, hides the optional sections, and then
 * picks one display method from the building's idString and the current Mode. Set mode before the
 * panel is shown. Its setter updates the header, the progress bar and the action button, and both
 * the choice of display method and each property's showUpgrade flag read it. In upgrade mode the
 * action button asks GameController to upgrade the building, and the first town hall upgrade view
 * starts a tutorial once.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using OBREZA;
using OBREZA.UI.Main.Info;

using Apex;
using GameSparks.Api.Requests;

public class InfoPanel : AnimatedPanel
{
	/// <summary>
	/// Info shows a building's description and stats; Upgrade shows next-level cost, time and
	/// requirements and enables the action button.
	/// </summary>
	public enum Mode
	{
		Info,
		Upgrade
	}

	//Sprite used in the side and top panels
	[SerializeField] SpriteRenderer illustrationSprite;
	//Building sprite in the top panel
	[SerializeField] UI2DSprite pictureSprite;
	//Building name
	[SerializeField] UILabel nameLabel;


	//Grid which contains all properties
	[SerializeField] UIGrid propertyGrid;
	//Item which will be used to get all the properties
	[SerializeField] GameObject firstItem;

	//Button which will call OnAction
	[SerializeField] UIButton actionButton;
	/// <summary>
	/// Taken from the action button in Awake; stays null when no button is assigned, and every cost
	/// setup below is skipped in that case.
	/// </summary>
	CostView actionCostView;

	//When the building is at max level, this object will be shown in the side panel
	[SerializeField] GameObject cantUpgradeObject;
	//The warning logo above the requirements
	[SerializeField] UISprite cantUpgradeSprite;
	//Show the required town hall
	[SerializeField] UILabel cantUpgradeLabel;

	//Contains the Description and Progress bar
	[SerializeField] GameObject contents;
	//Header for the icon
	[SerializeField] UILabel descriptionHeaderLabel;
	//The Progress bar next to the header
	[SerializeField] UIProgressBar descriptionProgressBar;
	//The actual description label
	[SerializeField] UILabel descriptionLabel;


	//Contains all stats used by defense buildings
	[SerializeField] GameObject defenseBuildingInfo;
	//Shows min and max range
	[SerializeField] UILabel rangeLabel;
	//Shows the damage radius
	[SerializeField] UILabel radiusLabel;
	//Shows aerial or ground position
	[SerializeField] UILabel positionLabel;
	//How the defense building will target other objects
	[SerializeField] UILabel priorityTargetLabel;
	//Shows the description for defense buildings
	[SerializeField] UILabel defenseDescriptionLabel;


	//Shows what troops the building has
	[SerializeField] GameObject troopsDisplay;

	//The info on the selected camp
	[SerializeField] GameObject campInfo;
	//Shows the description of selected camp
	[SerializeField] UILabel campDescriptionLabel;
	//The scrollview which contains the troops for quick donation
	[SerializeField] UIScrollView campScrollView;
	//The grid which contains all the troops
	[SerializeField] UIGrid campGrid;
	//The starter template which will be instantiated for all troops
	[SerializeField] TroopCountWidget campTroopItem;

	//Shows the level up time
	[SerializeField] GameObject townHallLevelUp;
	//Shows all new units that you will get on town hall level up
	[SerializeField] UIGrid newUnlockBuildingGrid;
	//The starter template which will be instantiated for all buildings
	[SerializeField] THLevelUp_NewBuildingEntry root_THLevelUpNewBuildingEntry;
	//The time to build
	[SerializeField] UILabel levelUpTimeLabel;

	OBREZA.Barracks barracks;
	OBREZA.ArmyCamp armyCamp;

	List<UnitDefinition> definitions;

	/// <summary>
	/// Backing field for mode; only the setter below writes it, so the header, progress bar and
	/// button always follow it.
	/// </summary>
	Mode _mode;

	/// <summary>
	/// Title used for the panel: the selected building's definition name, or the base title when
	/// nothing is selected.
	/// </summary>
	public override string placeName
	{
		get
		{
			GridObject selected = GridCursor.instance.gridObject;
			
			if(selected == null) return base.placeName;
			
			return selected.unitDefinition.name;
		}
	}

	/// <summary>
	/// Assigning through the property rather than the field runs the setter, so the header,
	/// progress bar and button start in their Info state.
	/// </summary>
	void Awake()
	{
		if(actionButton)
		{
			actionCostView = actionButton.As<CostView>();
		}

		mode = Mode.Info;
	}

	/// <summary>
	/// The getter is private, so outside code can switch the mode but cannot read it back.
	/// </summary>
	public Mode mode 
	{
		private get{ return _mode; }
		// Each widget is null-checked, so the setter is safe to run in Awake on a layout that
		// lacks some of them.
		set
		{
			_mode = value;

			if(descriptionHeaderLabel)
			{
				descriptionHeaderLabel.text = _mode == Mode.Info ? "施設説明" : "レベルアップ情報";
			}

			if(descriptionProgressBar)
			{
				// Info shows a full bar (1) and Upgrade shows a three-quarter bar (0.75), the same
				// value DisplayCommonUpgrade sets.
				descriptionProgressBar.value = _mode == Mode.Info ? 1 : 0.75f;
			}

			if(actionButton)
			{
				actionButton.gameObject.SetActive(_mode == Mode.Upgrade);
			}

			if(cantUpgradeSprite)
			{
				cantUpgradeSprite.gameObject.SetActive(_mode == Mode.Upgrade);
			}
		}
	}

	/// <summary>
	/// Rebuilds the panel's contents for the current selection each time it is about to show; with
	/// no selection it changes nothing and the previous contents remain.
	/// </summary>
	protected override void PanelWillShow()
	{
		GridObject selected = GridCursor.instance.gridObject;
		
		if(selected == null)
		{
			return;
		}

		UnitDefinition unitDefinition = selected.unitDefinition;

		int level = selected.level;

		// The picture, property grid and name are only filled when the definition exists, but the
		// section switching below still runs.
		if(unitDefinition)
		{
			if(pictureSprite != null)
			{
				pictureSprite.sprite2D = unitDefinition.LoadStructureSprite(level);
			}

			if(propertyGrid != null)
			{
				//Get all the possible properties and generate items for them
				PopulateItems(GetPropertyData(unitDefinition, level), firstItem, propertyGrid);
			}

			if(nameLabel != null)
			{
				// For example, a building named Mortar at level 3 shows "Mortar Lv3".
				nameLabel.text = unitDefinition.name + " Lv" + level;
			}

			if(illustrationSprite != null)
			{
				illustrationSprite.sprite = secretarySprite;
			}
		}

		//Hide all sections by default
		troopsDisplay.SetActive(false);
		// Reset every optional section first, so that only the section the chosen display method
		// enables stays visible after switching buildings or modes.
		townHallLevelUp.SetActive(false);
		contents.SetActive(true);

		descriptionProgressBar.gameObject.SetActive(false);
		defenseBuildingInfo.SetActive(false);
		campInfo.SetActive(false);

		if(mode == Mode.Info)
		{
			// Army camps get the troop list, the eight listed defence ids share the defence stats
			// view, and every other id gets the plain description.
			string id = selected.unitDefinition.idString;
			//Show view depending on building
			switch(id)
			{
				case "army_camp":
				DisplayArmyCampInfo();
				break;
				case "turret":
				case "archer_tower":
				case "tesla":
				case "mortar":
				case "wizard_tower":
				case "crossbow":
				case "inferno_tower":
				case "air_defense":
				DisplayDefenseBuildingInfo();
				break;
				default:
				DisplayCommonInfo();
				break;
			}
		}
		else if(mode == Mode.Upgrade)
		{
			// Only the town hall has its own upgrade view; every other building uses the common
			// one with cost and requirement checks.
			string id = selected.unitDefinition.idString;

			switch(id)
			{
				case "town_hall":
				DisplayTownHallUpgrade();
				break;
				default:
				DisplayCommonUpgrade();
				break;
			}
		}
	}

	/// <summary>
	/// Runs once the panel is visible; in Info mode it does nothing.
	/// </summary>
	protected override void PanelDidShow()
	{
		if(mode == Mode.Info)
		{

		}
		else
		{
			GridObject selected = GridCursor.instance.gridObject;
			
			if(selected == null)
			{
				return;
			}

			UnitDefinition unitDefinition = selected.unitDefinition;

			// The flag is set right after starting the series, so the five-step town hall tutorial
			// plays only on the first upgrade view while the flag is unset.
			if(unitDefinition.idString.Equals("town_hall") && Game.instance.GetFlag("townhallupTutorial") == null){
					Tutorial.DoTutorialSeries("townhallup", 5);
					Game.instance.SetFlag("townhallupTutorial");
			}

		}
	}

	//One type of info panel
	void DisplayDefenseBuildingInfo()
	{
		// Reads the selection without a null check; PanelWillShow only calls this after its own
		// null check.
		GridObject selected = GridCursor.instance.gridObject;
		UnitDefinition unitDefinition = selected.unitDefinition;

		defenseBuildingInfo.SetActive(true);

		string id = unitDefinition.idString;

		//Gets the data for range, radius, position and target types
		rangeLabel.text = Language.Get(id + "_range", "UnitDetails");
		radiusLabel.text = Language.Get(id + "_radius", "UnitDetails");
		positionLabel.text = Language.Get(id + "_position", "UnitDetails");
		priorityTargetLabel.text = Language.Get(id + "_priority", "UnitDetails");

		defenseDescriptionLabel.text = unitDefinition.description;
	}

	//Another info panel
	void DisplayCommonInfo()
	{
		// Plain view: a full progress bar above the description, with the action button and
		// requirement box hidden even if the mode setter showed them.
		GridObject selected = GridCursor.instance.gridObject;
		UnitDefinition unitDefinition = selected.unitDefinition;

		descriptionProgressBar.gameObject.SetActive(true);
		descriptionProgressBar.value = 1;
		actionButton.gameObject.SetActive(false);
		cantUpgradeObject.gameObject.SetActive(false);

		descriptionLabel.text = unitDefinition.description;
	}

	//An info panel for the army camp
	void DisplayArmyCampInfo()
	{
		GridObject selected = GridCursor.instance.gridObject;
		UnitDefinition unitDefinition = selected.unitDefinition;

		// The button and the requirement box are hidden here because this view never offers an
		// upgrade.
		actionButton.gameObject.SetActive(false);
		cantUpgradeObject.gameObject.SetActive(false);

		campInfo.SetActive(true);
		campDescriptionLabel.text = unitDefinition.description;

		//Get all existing items
		TroopCountWidget[] items = campGrid.GetComponentsInChildren<TroopCountWidget>();

		//Count the total amount of troops in game
		//Going to instantiate a copy of the troop quick donation item to reach the count length
		int idx = 0;
		// Reuses existing widgets in order and creates copies of the template only past the end:
		// with 3 existing widgets and 5 troop ids, indexes 0 to 2 are reused and 2 new ones are
		// made.
		foreach (string t in Game.instance.troopDictionary.Keys)
		{
			TroopCountWidget item;

			if(idx > items.Length - 1)
			{
				item = Instantiate(campTroopItem) as TroopCountWidget;
			}
			else
			{
				item = items[idx];
			}

			item.gameObject.SetActive(true);
			// New copies are parented, then their local position and scale are reset so they sit
			// in the grid at unit scale; reused ones get the same reset.
			item.transform.parent = campGrid.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			item.unitId = t;

			idx++;
		}

		//Remove any unnecassary items that we didnt use
		for (int i = Game.instance.troopDictionary.Keys.Count; i < items.Length; i++)
		{
			Destroy(items[i].gameObject);
		}

		//Reposition the grid
		campGrid.repositionNow = true;
	}

	//Info panel for town hall
	void DisplayTownHallUpgrade()
	{
		// Upgrade view for the town hall: level-up time, newly unlocked and extra buildings, and
		// the cost.
		GridObject selected = GridCursor.instance.gridObject;
		UnitDefinition unitDefinition = selected.unitDefinition;

		int level = selected.level;

		descriptionProgressBar.gameObject.SetActive(false);

		townHallLevelUp.SetActive(true);

		// The time comes from the entry indexed by TownHall.level, the town hall's current level,
		// not from selected.level.
		float t = selected.unitDefinition.levels[TownHall.level].time;

		levelUpTimeLabel.text = "レベルアップ時間：" + GameConfig.FormatTime(t, true, "timeNone");

		//Need to get all buildings in each category manually
		List<UnitDefinition> resourceBuildings = UnitDatabase.instance.GetCategory(UnitCategory.ResourceBuildings);
		List<UnitDefinition> defensiveBuildings = UnitDatabase.instance.GetCategory(UnitCategory.DefensiveBuildings);
		List<UnitDefinition> armyBuildings = UnitDatabase.instance.GetCategory(UnitCategory.ArmyBuildings);
		
		List<UnitDefinition> allBuildings = new List<UnitDefinition>();
		allBuildings.AddRange(resourceBuildings);
		allBuildings.AddRange(defensiveBuildings);
		allBuildings.AddRange(armyBuildings);

		//Remove entries left from a previous display
		foreach(THLevelUp_NewBuildingEntry oldEntry in newUnlockBuildingGrid.GetComponentsInChildren<THLevelUp_NewBuildingEntry>(true))
		{
			if(oldEntry == root_THLevelUpNewBuildingEntry) continue;
			// Detaching before Destroy matters because Destroy only takes effect at the end of the
			// frame, and the grid is repositioned later in this same frame.
			oldEntry.transform.parent = null;
			Destroy(oldEntry.gameObject);
		}

		foreach(UnitDefinition d in allBuildings)
		{
			//Check if its available
			int count = Game.instance.map.Count(d);
			// Town hall level needed to build this building at all; the second argument is 1 here,
			// where DisplayCommonUpgrade passes the next level.
			int requiredTownHall = d.GetRequirementValue(UnitUpgradeRequirementType.TownHallLevel, 1);

			// New unlock entry: the next town hall level is exactly the required one, none are on
			// the map, its "new" + idString PlayerPrefs value is 0, and it is not an obstacle.
			if(TownHall.level + 1 == requiredTownHall && count == 0 && PlayerPrefs.GetInt("new" + d.idString, 0) == 0 && d.idString != "obstacle")
			{
				THLevelUp_NewBuildingEntry newBuildingItem = Instantiate(root_THLevelUpNewBuildingEntry) as THLevelUp_NewBuildingEntry;
				newBuildingItem.gameObject.SetActive(true);
				newBuildingItem.transform.parent = newUnlockBuildingGrid.transform;
				newBuildingItem.transform.localPosition = Vector3.zero;
				newBuildingItem.transform.localScale = Vector3.one;

				// New unlocks get a fixed label and true as the last argument, unlike the count
				// entries below.
				newBuildingItem.SetInfo(
					d.LoadShopSprite(),
					"NI",
					true
				);
			}

			//Count how many more buildings we unlocked
			if(TownHall.level + 1 > requiredTownHall)
			{
				// Index TownHall.level - 1 is the current allowance and TownHall.level the next
				// one, the same indexing used for the time above.
				int prevLevelAmount = d.quantities[TownHall.level - 1];
				int totalBuildingsInLevel = d.quantities[TownHall.level];
				int different = totalBuildingsInLevel - prevLevelAmount;

				// A zero or negative difference adds no entry, so buildings whose allowance does
				// not grow are left out.
				if(different > 0)
				{
					THLevelUp_NewBuildingEntry newBuildingItem = Instantiate(root_THLevelUpNewBuildingEntry) as THLevelUp_NewBuildingEntry;
					newBuildingItem.gameObject.SetActive(true);
					newBuildingItem.transform.parent = newUnlockBuildingGrid.transform;
					newBuildingItem.transform.localPosition = Vector3.zero;
					newBuildingItem.transform.localScale = Vector3.one;

					newBuildingItem.SetInfo(
						d.LoadShopSprite(),
						different.ToString(),
						false
					);
				}
			}
		}

		// The flag is set and Reposition is also called at once, so the grid lays out the new
		// entries immediately.
		newUnlockBuildingGrid.repositionNow = true;
		newUnlockBuildingGrid.Reposition();

		// The cost comes from the selected building's own level, through the same lookup the
		// common upgrade view uses.
		if(actionCostView != null)
		{
			SetUpgradeCost(
				actionCostView, 
				unitDefinition, 
				level
			);
		}

		// The requirement box is always hidden in the town hall view.
		cantUpgradeObject.gameObject.SetActive(false);
	}

	//Allows the panel to do minor upgrades and can upgrade said building
	void DisplayCommonUpgrade()
	{
		// Common upgrade view: level-up time, cost, and a warning when the town hall level is too
		// low for the next level.
		GridObject selected = GridCursor.instance.gridObject;
		UnitDefinition unitDefinition = selected.unitDefinition;

		int level = selected.level;

		// Requirement for the next level, selected.level + 1; for example, a level 2 building asks
		// about level 3.
		int requiredTownHall = unitDefinition.GetRequirementValue(UnitUpgradeRequirementType.TownHallLevel, selected.level + 1);

		descriptionProgressBar.gameObject.SetActive(true);
		descriptionProgressBar.value = 0.75f;

		// Unlike the town hall view, the time comes from GetLevel(level), and it is written into
		// the description label instead of a separate label.
		descriptionLabel.text = "レベルアップ時間：" + GetTimeString(unitDefinition.GetLevel(level).time);

		if(actionCostView != null && mode == Mode.Upgrade)
		{
			SetUpgradeCost(
				actionCostView, 
				unitDefinition, 
				level
			);
		}

		// The label text is set even outside upgrade mode; it is only shown through
		// cantUpgradeObject below.
		if(cantUpgradeLabel != null)
		{
			cantUpgradeLabel.text = string.Format(Language.Get("townhallLevelRequired", "UIStrings"), requiredTownHall);
		}

		if(cantUpgradeObject != null && mode == Mode.Upgrade)
		{
			//Show building requirements unless you have the right town hall level
			if(TownHall.level < requiredTownHall)
			{
				cantUpgradeObject.gameObject.SetActive(true);
			}
			else
			{
				cantUpgradeObject.gameObject.SetActive(false);
			}
		}
	}

	//Set the cost
	void SetUpgradeCost(
		CostView costView, 
		UnitDefinition unitDefinition, 
		int currentLevel
	)
	{
		// levels is indexed by the level number itself, so a building at level 3 reads levels[3]
		// for its cost type and amount.
		UnitLevel unitLevel = unitDefinition.levels[currentLevel];

		costView.SetCost(
			unitLevel.costType, 
			unitLevel.cost,
			false
		);
	}
	
	/// <summary>
	/// In Info mode this does nothing even if the button is pressed.
	/// </summary>
	public void OnAction()
	{
		// The upgrade acts on the building selected by GameController; this panel passes no
		// building itself.
		if(mode == Mode.Upgrade)
		{
			GameController.instance.UpgradeBuilding();
		}
	}

	/// <summary>
	/// Maps each building id to the stats it shows, in display order; several collectors share one
	/// list, and any other id returns null.
	/// </summary>
	IEnumerable<Property.Data> GetPropertyData(UnitDefinition unitDefinition, int level)
	{
		//Get all the possible properties and put them into one list
		string id = unitDefinition.idString;

		switch(id)
		{
			case "town_hall":
			return GetTownHallData(unitDefinition, level);
			case "gold_mine":
			return GetResourceCollectorData(unitDefinition, level);
			case "elixir_collector":
			return GetResourceCollectorData(unitDefinition, level);
			case "barracks":
			return GetBarracksData(unitDefinition, level);
			case "walls":
			return GetWallData(unitDefinition, level);
			case "turret":
			return GetTurretData(unitDefinition, level);
			case "gold_storage":
			return GetGoldStorageData(unitDefinition, level);
			case "elixir_storage":
			return GetElixirStorageData(unitDefinition, level);
			case "builders_hut":
			return GetBuilderData(unitDefinition, level);
			case "army_camp":
			return GetArmyCampData(unitDefinition, level);
			case "dark_elixir_drill":
			return GetResourceCollectorData(unitDefinition, level);
			case "dark_elixir_storage":
			return GetDarkElixirStorageData(unitDefinition, level);
			case "clan_castle":
			return GetClanCastleData(unitDefinition, level);
			case "archer_tower":
			return GetArcherTowerData(unitDefinition, level);
			case "laboratory":
			return GetLabData(unitDefinition, level);
			case "bomb_trap":
			return GetBombData(unitDefinition, level);
			case "tesla":
			return GetTeslaData(unitDefinition, level);
			case "kinomusualtar":
			return GetAltarData(unitDefinition, level);
			case "mortar":
			return GetMortarData(unitDefinition, level);
			case "wizard_tower":
			return GetWizardTowerData(unitDefinition, level);
			case "crossbow":
			return GetXBowData(unitDefinition, level);
			case "inferno_tower":
			return GetInfernoTowerData(unitDefinition, level);
			case "giant_bomb":
			return GetGiantBombData(unitDefinition, level);
			case "spring_trap":
			return GetSpringTrapData(unitDefinition, level);
			case "air_bomb":
			return GetAirBombData(unitDefinition, level);
			case "homing_bomb_trap":
			return GetHomingBombData(unitDefinition, level);
			case "air_defense":
			return GetAirDefenseData(unitDefinition, level);
		}

		return null;
	}

	/// <summary>
	/// Every list below is an iterator, so no Property.Data is created, and mode is not read, until
	/// the sequence is enumerated.
	/// </summary>
	IEnumerable<Property.Data> GetInfernoTowerData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Damage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Only hitpoints are shown for this id.
	/// </summary>
	IEnumerable<Property.Data> GetAltarData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Army camps list hitpoints and then troop capacity.
	/// </summary>
	IEnumerable<Property.Data> GetArmyCampData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.TroopCapacity),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Barracks list hitpoints and then training capacity.
	/// </summary>
	IEnumerable<Property.Data> GetBarracksData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.TrainingCapacity),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// The laboratory shows hitpoints only.
	/// </summary>
	IEnumerable<Property.Data> GetLabData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Walls show hitpoints only.
	/// </summary>
	IEnumerable<Property.Data> GetWallData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Damage comes first and hitpoints second, the same order as the other single-target defences.
	/// </summary>
	IEnumerable<Property.Data> GetTurretData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Damage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Archer towers list damage, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetArcherTowerData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Damage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Mortars use area damage instead of plain damage, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetMortarData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.AreaDamage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Wizard towers also show area damage, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetWizardTowerData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.AreaDamage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Air defence lists damage, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetAirDefenseData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Damage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Tesla lists damage, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetTeslaData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Damage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Used for the "crossbow" id: damage, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetXBowData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Damage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Traps show no hitpoints; this one lists area damage and then rearm cost.
	/// </summary>
	IEnumerable<Property.Data> GetBombData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.AreaDamage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.RearmCost),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Giant bombs list area damage, then rearm cost.
	/// </summary>
	IEnumerable<Property.Data> GetGiantBombData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.AreaDamage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.RearmCost),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// The spring trap deals no listed damage, so only its rearm cost is shown.
	/// </summary>
	IEnumerable<Property.Data> GetSpringTrapData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.RearmCost),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Air bombs list area damage, then rearm cost.
	/// </summary>
	IEnumerable<Property.Data> GetAirBombData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.AreaDamage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.RearmCost),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Homing bombs list area damage, then rearm cost.
	/// </summary>
	IEnumerable<Property.Data> GetHomingBombData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.AreaDamage),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.RearmCost),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Shared by gold mines, elixir collectors and dark elixir drills: production rate, capacity,
	/// then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetResourceCollectorData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.ProductionRate),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Capacity),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Gold storage lists gold capacity, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetGoldStorageData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.StorageCapacityGold),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Elixir storage lists elixir capacity, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetElixirStorageData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.StorageCapacityElixir),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// Dark elixir storage lists dark elixir capacity, then hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetDarkElixirStorageData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.StorageCapacityDarkElixir),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// The town hall shows both gold and elixir storage before hitpoints.
	/// </summary>
	IEnumerable<Property.Data> GetTownHallData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.StorageCapacityGold),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.StorageCapacityElixir),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};

		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// The clan castle shows hitpoints only.
	/// </summary>
	IEnumerable<Property.Data> GetClanCastleData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}

	/// <summary>
	/// The builder's hut shows hitpoints only.
	/// </summary>
	IEnumerable<Property.Data> GetBuilderData(UnitDefinition unitDefinition, int level)
	{
		yield return new Property.Data
		{
			unitProperty = unitDefinition.GetPropertyData(UnitPropertyType.Hitpoints),
			level = level,
			showUpgrade = mode == Mode.Upgrade
		};
	}
}
