/*
 * Context menu for the grid object attached to GridCursor: it fades in over a placed map object,
 * shows its name and level, and switches on just the action buttons that fit the components that
 * object carries. Awake stores a static instance and subscribes to the cursor's attach and detach
 * events, so the menu rebuilds on selection changes and whenever the static UpdateDisplay is
 * called. ActivateButtons hides every button, re-enables them building kind by building kind, then
 * repositions the UIGrid. The action handlers act on GridCursor.instance.gridObject; some send a
 * MAP_UPDATE_UNIT event through GameClient, and several rebuild the buttons afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OBREZA;
using SimpleJSON;

public class ContextWidget : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static UpdateDisplay goes through it and does nothing until an instance
	/// has woken.
	/// </summary>
	private static ContextWidget _instance;
	[SerializeField] UILabel buildingName;
	[SerializeField] Transform infoButton;
	[SerializeField] Transform upgradeButton;
	[SerializeField] Transform finishNowButton;
	[SerializeField] Transform collectButton;
	[SerializeField] Transform boostButton;
	[SerializeField] Transform trainButton;
	[SerializeField] Transform researchButton;
	[SerializeField] Transform finishResearchNowButton;
	[SerializeField] Transform rearmButton;
	[SerializeField] Transform rearmAllButton;
	[SerializeField] Transform clanButton;
	[SerializeField] Transform requestTroopsButton;
	[SerializeField] UIPanel requestTroopsPanel;
	[SerializeField] UIInput requestTroopsMessage;
	[SerializeField] Transform characterHenkoButton;
	[SerializeField] Transform characterShinkaButton;
	[SerializeField] Transform characterKyokaButton;
	[SerializeField] GameObject kyokaCost;
	[SerializeField] UILabel kyokaCostLabel;
	[SerializeField] Transform healButton;
	[SerializeField] CostView upgradeCost;
	[SerializeField] ResourceTypeIcon collectIcon;
	[SerializeField] Transform reloadButton;
	[SerializeField] UILabel reloadCost;
	[SerializeField] Transform changeXbowMode;
	[SerializeField] Transform changeInfernoModeButton;
	[SerializeField] UILabel changeInfernoModeLabel;
	[SerializeField] UILabel finishCost;
	[SerializeField] UILabel boostCost;
	[SerializeField] UILabel boostUpTime;
	[SerializeField] GameObject boostResourceCost;
	[SerializeField] UILabel rearmCost;

	private UIWidget widget;
	private TweenAlpha tweenAlpha;
	private UIGrid grid;
	private int gridObjectId = -1;
	/// <summary>
	/// Seconds of boost left for the selected barracks or producer, counted down in Update to drive
	/// boostUpTime; 0 means no countdown.
	/// </summary>
	private float _objectBoostTime;

	public static void UpdateDisplay()
	{
		if (_instance != null)
			_instance.UpdateGridObject();
	}

	void Awake()
	{
		_instance = this;
		tweenAlpha = gameObject.GetComponent<TweenAlpha>();
		widget = gameObject.GetComponent<UIWidget>();
		grid = gameObject.GetComponentInChildren<UIGrid>();
		// GridCursor.instance must already exist when this Awake runs.
		GridCursor.instance.OnAttach += HandleOnAttach;
		GridCursor.instance.OnDetach += HandleOnDetach;
	}
	
	void HandleOnDetach ()
	{
		UpdateGridObject();
	}

	void HandleOnAttach ()
	{
		UpdateGridObject();
	}
	
	void Update()
	{
		// ツールパレットが表示している場合は強制非表示にする
		if (GuiController.instance.currentPanel != GuiController.instance.villagePanel) {
			// The fade starts only from full opacity, so it is not restarted every frame while
			// already fading or hidden.
			if (widget.alpha == 1)
				tweenAlpha.PlayForward ();
			return;
		}

		// 兵舎のブースト時間表示
		if (_objectBoostTime > 0) {
			// With 90 s left and 0.02 s frames the label ticks down each frame until the value
			// reaches 0 or below, after which it stops updating.
			_objectBoostTime -= Time.deltaTime;

			boostUpTime.text = GameConfig.FormatTime (_objectBoostTime, false, "timeNone");
		}
	}

	private void UpdateGridObject()
	{
		if (GridCursor.instance != null) {
			GridObject gridObject = GridCursor.instance.gridObject;
			if (gridObject != null) {
				MapObject mapObject = gridObject.mapObject;
				if (mapObject) {
					// PlayReverse fades the menu in; PlayForward, as used in Update, fades it out.
					tweenAlpha.PlayReverse();
					gridObjectId = mapObject.uniqueId;
					
					UnitDefinition ud = mapObject.unit;
					
					if (ud) {
						buildingName.text = ud.name + " (Lv. " + mapObject.level + ")";
					}
					
					if (gridObject.hudStatus != null) {
						gridObject.hudStatus.UpdateLabel();
					}
					
					ActivateButtons();
				} else {
					buildingName.text = string.Empty;
					tweenAlpha.PlayForward();
				}
			} else {
				tweenAlpha.PlayForward(); 
			}
		}
	}
	
	public void ActivateButtons()
	{
		// Every button starts hidden so each pass shows only what the current object allows; later
		// blocks can also switch a button back off.
		infoButton.gameObject.SetActive(false);
		clanButton.gameObject.SetActive(false);
		requestTroopsButton.gameObject.SetActive(false);
		upgradeButton.gameObject.SetActive(false);
		finishNowButton.gameObject.SetActive(false);
		trainButton.gameObject.SetActive(false);
		researchButton.gameObject.SetActive(false);
		healButton.gameObject.SetActive(false);
		rearmButton.gameObject.SetActive(false);
		rearmAllButton.gameObject.SetActive(false);
		collectButton.gameObject.SetActive(false);
		boostButton.gameObject.SetActive(false);
		changeXbowMode.gameObject.SetActive(false);
		changeInfernoModeButton.gameObject.SetActive(false);
		reloadButton.gameObject.SetActive(false);
		characterHenkoButton.gameObject.SetActive(false);
		characterShinkaButton.gameObject.SetActive(false);
		characterKyokaButton.gameObject.SetActive(false);

		GridObject gridObject = GridCursor.instance.gridObject;
		// With no selection, buttons stay hidden and the grid is not repositioned.
		if (gridObject == null)
			return;
		
		MapObject mapObject = gridObject.mapObject;
		// An object without a map object gets only a grid reposition, leaving all buttons hidden.
		if (mapObject == null) {
			grid.repositionNow = true;
			grid.Reposition();
			return;
		}
		
		infoButton.gameObject.SetActive(true);
		
		// 通常のオブジェクトの場合
		if (!mapObject.underConstruction) {
			
			upgradeButton.gameObject.SetActive(true);
			
			// Upgrade is hidden once the level equals the maxLevel of the unit looked up by
			// idString.
			UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(mapObject.idString);
			if (mapObject.level == unitDefinition.maxLevel) {
				upgradeButton.gameObject.SetActive(false);
			}

		} else { // 建築中のオブジェクトの場合
			
			finishNowButton.gameObject.SetActive(true);
			
			// Gem price is remaining construction time divided by TimePerGem, rounded up: 125 with
			// TimePerGem 60 gives 3.
			float remainingTime = Mathf.Ceil(mapObject.constructionTime / GameConfig.TimePerGem);
			finishCost.text = remainingTime.ToString();
			ChangeTextColor(ResourceType.Gems, remainingTime, finishCost);
			
		}
		
		// 城の場合
		OBREZA.ClanCastle castleBuilding = gridObject.GetComponent<OBREZA.ClanCastle>();
		// A level 0 castle gets no clan button; request troops also needs a ClanPanel in the scene
		// with a non-empty teamId.
		if(castleBuilding != null && mapObject.level > 0) {
			clanButton.gameObject.SetActive(true);
			
			// check if in a team
			ClanPanel clanPanel = FindObjectOfType<ClanPanel>();
			if(clanPanel != null && !string.IsNullOrEmpty(clanPanel.teamId))
				requestTroopsButton.gameObject.SetActive(true);
		}

		// 暗黒砲
		OBREZA.InfernoTower infernoBuilding = gridObject.GetComponent<OBREZA.InfernoTower>();
		if (infernoBuilding) {
			
			// Mode and reload controls stay hidden while the tower is still being built.
			if(gridObject.mapObject.constructionTime > 0) {
				changeInfernoModeButton.gameObject.SetActive(false);
			} else {
				
				changeInfernoModeButton.gameObject.SetActive(true);
				// Label and sprite follow the mode saved on the map object, not the tower
				// component's field.
				if(gridObject.mapObject.infernoMode == OBREZA.InfernoTower.Mode.SingleTarget) {
					changeInfernoModeLabel.text = "Single";
					changeInfernoModeButton.GetComponent<UIButton>().normalSprite = "bottan_single";
				} else {
					changeInfernoModeLabel.text = "Multi";
					changeInfernoModeButton.GetComponent<UIButton>().normalSprite = "bottan_multi";
				}
				
				// Reload shows only below full ammo, its cost without decimals; reloadButton and
				// reloadCost are shared with the XBow block below, which decides for an object
				// carrying both.
				if(infernoBuilding.rounds < infernoBuilding.maxRounds) {
					reloadButton.gameObject.SetActive(true);
					reloadCost.text = infernoBuilding.reloadCost.ToString("0");
				} else {
					reloadButton.gameObject.SetActive(false);
				}
			}
		}
		
		// 大砲
		OBREZA.XBow xbowBuilding = gridObject.GetComponent<OBREZA.XBow>();
		if (xbowBuilding) {
			
			if(gridObject.mapObject.constructionTime > 0) {
				changeXbowMode.gameObject.SetActive(false);
			} else {
				
				changeXbowMode.gameObject.SetActive(true);
				UIButton changeXbowButton = changeXbowMode.GetComponentInChildren<UIButton>();
				if(gridObject.mapObject.XbowMode == OBREZA.XBow.Mode.AirAndGround) {
					changeXbowButton.normalSprite = "bottan_taikuu";
				} else {
					changeXbowButton.normalSprite = "bottan_taiti";
				}
				
				if(xbowBuilding.rounds < xbowBuilding.maxRounds) {
					reloadButton.gameObject.SetActive(true);
					reloadCost.text = xbowBuilding.reloadCost.ToString("0");
				} else {
					reloadButton.gameObject.SetActive(false);
				}
			}
		}
		
		// 兵舎
		OBREZA.Barracks barracksBuilding = gridObject.GetComponent<OBREZA.Barracks>();
		if (barracksBuilding) {
			
			// 兵舎が工事中の場合
			if(gridObject.mapObject.constructionTime > 0) {
				
				trainButton.gameObject.SetActive(false);
				
			} else { // 工事が終了した場合
				
				trainButton.gameObject.SetActive(true);
				
				// ブースト
				boostButton.gameObject.SetActive(true);
				// Reset so a countdown left from a previous object stops; set again below when a
				// boost is running.
				_objectBoostTime = 0;
				boostResourceCost.SetActive(true);
				
				UnitDefinition ud = mapObject.unit;
				float boostCostValue = ud.GetProperty(UnitPropertyType.BoostCost, mapObject.level);
				boostCost.text = boostCostValue.ToString();
				boostUpTime.text = GameConfig.FormatTime(7200, true, "timeNone");
				ChangeTextColor(ResourceType.Gems, boostCostValue, boostCost);
				
				// While boosted, the gem price is hidden and the remaining time feeds the
				// countdown in Update.
				if (barracksBuilding.boostTimeLeft > 0) {
					boostResourceCost.SetActive(false);
					
					_objectBoostTime = barracksBuilding.boostTimeLeft;
				}
			}
		}

		// コレクタ
		ResourceProducer producer = gridObject.GetComponent<ResourceProducer>();
		if (producer != null) {
			collectButton.gameObject.SetActive(true);

			UIButton collectUIButton = collectButton.GetComponent<UIButton>();
			if (collectUIButton != null) {
				// Only gold, elixir and dark elixir set a sprite; any other type keeps whatever
				// sprite the button already had.
				switch (producer.resourceType) {
				case ResourceType.Gold:
					collectUIButton.normalSprite = "bottan_collect_kinka";
					break;
				case ResourceType.Elixir:
					collectUIButton.normalSprite = "bottan_collect_kinokosui";
					break;
				case ResourceType.DarkElixir:
					collectUIButton.normalSprite = "bottan_collect_nectar";
					break;
				}
			}

			boostButton.gameObject.SetActive(true);
			_objectBoostTime = 0;
			boostResourceCost.SetActive(true);

			UnitDefinition ud = mapObject.unit;

			float boostCostValue = 0f;
			// Takes the first BoostCost property for the level; with none, the cost stays 0.
			foreach (UnitProperty property in ud.properties) {
				if (property.type == UnitPropertyType.BoostCost) {
					boostCostValue = property.GetValueForLevel (mapObject.level);
					break;
				}
			}

			boostCost.text = boostCostValue.ToString();
			boostUpTime.text = GameConfig.FormatTime(86400, true, "timeNone");
			ChangeTextColor(ResourceType.Gems, boostCostValue, boostCost);

			// Under construction, collect and boost are switched back off after being set up
			// above.
			if (gridObject.mapObject.constructionTime > 0) {
				collectButton.gameObject.SetActive(false);
				boostButton.gameObject.SetActive(false);
			}

			if (gridObject.mapObject.remainingBoostTime > 0) {
				boostResourceCost.SetActive(false);
				
				_objectBoostTime = gridObject.mapObject.remainingBoostTime;
			}
		}
		
		// 研究所
		OBREZA.Laboratory labBuilding = gridObject.GetComponent<OBREZA.Laboratory>();
		if (labBuilding != null) {
			// If we are currently researching, do not show upgrade button.
			if (labBuilding.upgradeTimeLeft > 0) {
				upgradeButton.gameObject.SetActive(false);
			}

			// If we are still under construction, do not show research button.
			if (gridObject.mapObject.constructionTime > 0) {
				researchButton.gameObject.SetActive(false);
			} else {
				researchButton.gameObject.SetActive(true);
			}
		}
		
		// ヒーロー祭壇
		HeroAltar heroAltar = gridObject.GetComponent<HeroAltar>();
		if (heroAltar != null) {
			
			characterHenkoButton.gameObject.SetActive(true);
			
			// Shinka, Kyoka and heal need a hero on the altar; heal shows only while
			// timeTillRevive is above zero.
			if (heroAltar.heroInstance != null) {
				
				characterShinkaButton.gameObject.SetActive(true);
				characterKyokaButton.gameObject.SetActive(true);
				
				if (heroAltar.heroInstance.timeTillRevive > 0) {
					healButton.gameObject.SetActive(true);
				}
				
				if (heroAltar.heroInstance.level < heroAltar.heroInstance.maxLevel) {
					kyokaCost.SetActive(true);
					
					// Kyoka cost is the experience still needed: 1200 needed with 900 gained shows
					// 300, coloured by whether that much dark elixir can be charged.
					int needExp = heroAltar.heroInstance.expForLevelUp - heroAltar.heroInstance.experience;
					kyokaCostLabel.text = needExp.ToString ("0");
					
					if(Game.instance.CanChargeResource(ResourceType.DarkElixir, needExp)) {
						kyokaCostLabel.color = new Color(0.07843137f, 0.3529412f, 0.19607843f);
					} else {
						kyokaCostLabel.color = Color.red;
					}
				} else {
					kyokaCost.SetActive(false);
				}
			}
		}

		Trap trap = gridObject.GetComponent<Trap>();
		OBREZA.SpringTrap springTrap = gridObject.GetComponent<OBREZA.SpringTrap>();
		OBREZA.SeekingAirMine seekingAirMine = gridObject.GetComponent<OBREZA.SeekingAirMine>();
		// All three trap kinds write the same rearm button and cost label, so if several are
		// present the last matching block wins; Trap uses canRearm, the others show rearm while
		// not armed.
		if (trap != null) {
			rearmButton.gameObject.SetActive (trap.canRearm);

			UnitDefinition ud = mapObject.unit;
			// Trap's cost is the unit's RearmCost at the current level, coloured against gold.
			float rearmCostValue = ud.GetProperty(UnitPropertyType.RearmCost, mapObject.level);
			rearmCost.text = rearmCostValue.ToString ();
			ChangeTextColor(ResourceType.Gold, rearmCostValue, rearmCost);
		}
		if (springTrap != null) {
			rearmButton.gameObject.SetActive (!springTrap.isArmed);
			rearmCost.text = springTrap.rearmCost.ToString ();
			ChangeTextColor(ResourceType.Gold, springTrap.rearmCost, rearmCost);
		}
		if (seekingAirMine != null) {
			rearmButton.gameObject.SetActive (!seekingAirMine.isArmed);
			rearmCost.text = seekingAirMine.rearmCost.ToString ();
			ChangeTextColor(ResourceType.Gold, seekingAirMine.rearmCost, rearmCost);
		}

		// Reached only when a map object exists; the early returns above skip the icon, cost and
		// layout refresh.
		UpdateCollectIcon ();
		UpdateUpgradeCost ();

		grid.repositionNow = true;
		grid.Reposition();
	}

	private void ChangeTextColor(ResourceType resourceType, float cost, UILabel label)
	{
		// Red when the village holds less of the resource than the cost, otherwise the fixed
		// affordable colour; an equal amount counts as affordable.
		float _resource = Game.instance.villageInfoSource.GetResource (resourceType);

		if (_resource < cost) {
			label.color = Color.red;
		} else {
			label.color = new Color(0.07843137f, 0.3529412f, 0.19607843f);
		}
	}

	private void UpdateUpgradeCost()
	{
		MapObject mapObject = GridCursor.instance.gridObject.mapObject;
		UnitDefinition unit = mapObject.unit;
		// Units at max level show no new cost; otherwise level 3 gives index 2 and reads
		// levels[3], the entry for level 4.
		if (mapObject && mapObject.level < unit.maxLevel) {
			int index = mapObject.level - 1;	// the levels array is indexed starting at 0
			UnitLevel nextLevel = mapObject.unit.levels[index + 1];	// but the current level starts at 1
			
			upgradeCost.SetCost(nextLevel.costType, nextLevel.cost, false);
		}
	}

	private void UpdateCollectIcon()
	{
		MapObject mapObject = GridCursor.instance.gridObject.mapObject;
		if (mapObject) {
			ResourceProducer producer = GridCursor.instance.gridObject.GetComponent<ResourceProducer> ();
			if (producer != null) {
				collectIcon.resourceType = producer.resourceType;
			}
		}
	}

	public void Info()
	{
		GameController.instance.DescribeBuilding();
	}
	
	public void ShowRequestTroopsPanel()
	{
		requestTroopsPanel.gameObject.SetActive(true);
	}
	
	public void HideRequestTroopsPanel()
	{
		requestTroopsPanel.gameObject.SetActive(false);
	}
	
	public void RequestTroops()
	{
		// The message goes out as typed, even when empty, as a CLAN_SEND_MESSAGE event with type
		// troopRequest, and the panel then closes.
		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
		data.AddString("type", "troopRequest");
		data.AddString("message", requestTroopsMessage.value);
		GameClient.SendEventRequest("CLAN_SEND_MESSAGE", "EVENT_DATA", data, false);
		
		HideRequestTroopsPanel();
	}

	public void Upgrade()
	{
		InfoPanel infoPanel = GuiController.instance.infoPanel;
		if(infoPanel) {
			// Mode is set before pushing so the panel opens on its upgrade view.
			infoPanel.mode = InfoPanel.Mode.Upgrade;
			GuiController.instance.PushPanel(infoPanel);
		}
	}

	public void FinishNow()
	{
		GameController.instance.FinishBuilding();
	}
	
	public void Collect()
	{
		ResourceProducer producer = GridCursor.instance.gridObject.GetComponent<ResourceProducer>();
		if (producer != null) {
			producer.Harvest();
		}
	}
	
	public void Boost()
	{
		// Each of the two component kinds that is present gets boosted.
		ResourceProducer producer = GridCursor.instance.gridObject.GetComponent<ResourceProducer>();
		if (producer != null) {
			producer.Boost();
		}

		OBREZA.Barracks barracks = GridCursor.instance.gridObject.GetComponent<OBREZA.Barracks>();
		if (barracks != null) {
			barracks.Boost();
		}
	}

	public void ChangeInfernoMode()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			OBREZA.InfernoTower infernoBuilding = gridObject.GetComponent<OBREZA.InfernoTower>();
			if (infernoBuilding) {
				// The new mode comes from the map object's saved mode and is written to both tower
				// and map object before MAP_UPDATE_UNIT sends it with the uniqueId.
				if(gridObject.mapObject.infernoMode == OBREZA.InfernoTower.Mode.SingleTarget) {
					infernoBuilding.mode = OBREZA.InfernoTower.Mode.MultiTarget;
					gridObject.mapObject.infernoMode = OBREZA.InfernoTower.Mode.MultiTarget;
				} else {
					infernoBuilding.mode = OBREZA.InfernoTower.Mode.SingleTarget;
					gridObject.mapObject.infernoMode = OBREZA.InfernoTower.Mode.SingleTarget;
				}
	
				GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
				data.AddNumber("uniqueId", gridObject.mapObject.uniqueId);
				data.AddString("InfernoMode", gridObject.mapObject.infernoMode.ToString());
				GameClient.SendEventRequest("MAP_UPDATE_UNIT", "EVENT_DATA", data, false);
			}
		}

		// Rebuilds the buttons so the label and sprite show the new mode.
		ActivateButtons();
	}
	
	public void ChangeXbowMode()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			OBREZA.XBow xbowBuilding = gridObject.GetComponent<OBREZA.XBow>();
			if (xbowBuilding) {
				// Flips between AirAndGround and Ground on both component and map object, then
				// sends the new mode.
				if(gridObject.mapObject.XbowMode == OBREZA.XBow.Mode.AirAndGround) {
					xbowBuilding.mode = OBREZA.XBow.Mode.Ground;
					gridObject.mapObject.XbowMode = OBREZA.XBow.Mode.Ground;
				} else {
					xbowBuilding.mode = OBREZA.XBow.Mode.AirAndGround;
					gridObject.mapObject.XbowMode = OBREZA.XBow.Mode.AirAndGround;
				}
				
				GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
				data.AddNumber("uniqueId", gridObject.mapObject.uniqueId);
				data.AddString("XbowMode", gridObject.mapObject.XbowMode.ToString());
				GameClient.SendEventRequest("MAP_UPDATE_UNIT", "EVENT_DATA", data, false);
			}
		}

		ActivateButtons();
	}

	public void Train()
	{
	}
	
	public void FinishTrainingNow()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			OBREZA.Barracks barracksBuilding = gridObject.GetComponent<OBREZA.Barracks>();
			if (barracksBuilding) {
				barracksBuilding.FinishTrainingNow();
			}
		}
	}

	public void CancelTraining()
	{
	}
	
	public void Research()
	{
		GuiController.instance.PushPanel(GuiController.instance.researchPanel);
	}
	
	public void FinishResearchNow()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			OBREZA.Laboratory labBuilding = gridObject.GetComponent<OBREZA.Laboratory>();
			if (labBuilding) {
				labBuilding.FinishUpgradeNow();
			}
		}
	}
	
	public void Reload()
	{
		// The charge is read back from the reload cost label set in ActivateButtons, a
		// whole-number string, and taken as elixir.
		Game.instance.ChargeResource(ResourceType.Elixir, float.Parse(reloadCost.text));
		
		GridObject gridObject = GridCursor.instance.gridObject;

		GameSparks.Core.GSRequestData data = new GameSparks.Core.GSRequestData();
		data.AddNumber("uniqueId", gridObject.mapObject.uniqueId);
		
		if(gridObject)
		{
			OBREZA.XBow xbowBuilding = gridObject.GetComponent<OBREZA.XBow>();
			if (xbowBuilding) {
				data.AddString("action", "XbowReload");
				data.AddNumber("reloadCost", xbowBuilding.reloadCost);
				
				// Ammo is refilled locally on the component and in the map object's ammoLeft
				// before the event is sent.
				xbowBuilding.rounds = xbowBuilding.maxRounds;
				xbowBuilding.gridObject.mapObject.ammoLeft = (int) xbowBuilding.maxRounds;
			}
			
			OBREZA.InfernoTower infernoBuilding = gridObject.GetComponent<OBREZA.InfernoTower>();
			if (infernoBuilding) {
				data.AddString("action", "InfernoReload");
				data.AddNumber("reloadCost", infernoBuilding.reloadCost);
				
				infernoBuilding.rounds = infernoBuilding.maxRounds;
				infernoBuilding.gridObject.mapObject.ammoLeft = (int)infernoBuilding.maxRounds;
			}
		}
		GameClient.SendEventRequest("MAP_UPDATE_UNIT", "EVENT_DATA", data, false);
		
		ActivateButtons();
	}

	public void Rearm()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			// Each trap kind present is rearmed, then the buttons are rebuilt to match the new
			// state.
			Trap trap = gridObject.GetComponent<Trap> ();
			if (trap != null) {
				trap.Rearm ();
			}

			OBREZA.SpringTrap springTrap = gridObject.GetComponent<OBREZA.SpringTrap> ();
			if (springTrap != null) {
				springTrap.Rearm ();
			}
			
			OBREZA.SeekingAirMine seekingAirMine = gridObject.GetComponent<OBREZA.SeekingAirMine> ();
			if (seekingAirMine != null) {
				seekingAirMine.Rearm ();
			}
		}
		
		ActivateButtons();
	}

	public void RearmAll()
	{
		Trap.RearmAll ();
	}
	
	public void Heal()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			HeroAltar heroAltar = gridObject.GetComponent<HeroAltar>();
			if (heroAltar != null) {
				heroAltar.UseRevivePotion();
			}
			ActivateButtons();
		}
	}
	
	public void Remove()
	{
		GridObject gridObject = GridCursor.instance.gridObject;
		if(gridObject)
		{
			// The cursor is detached before the map entry is removed from MapEditorController's
			// map and the GameObject destroyed.
			GridCursor.instance.ForceDetach();
			
			MapObject mapObject = gridObject.mapObject;
			if (mapObject) {
				MapEditorController.instance.map.Remove(mapObject);
			}
			
			// remove this object from the terrain view
			Destroy(gridObject.gameObject);
		}
	}

	public void Clan()
	{
	}
	
	public void Character_Kyoka()
	{
		HeroAltar heroAltar = GridCursor.instance.gridObject.GetComponent<HeroAltar>();
		
		if (heroAltar != null) {
			HeroSynthPanel synthPanel = GuiController.instance.synthPanel;
			if (synthPanel != null) {
				// The altar's hero is handed to the synth panel before it is shown and pushed;
				// nothing opens if GuiController has no synth panel.
				synthPanel.levelUpHero = heroAltar.heroInstance;
				synthPanel.ShowLevelUpHero();
				GuiController.instance.PushPanel(synthPanel);
			}
		}
	}
	
	public void Character_Shinka()
	{
		// Shinka and Henko open the same hero panel, differing only in the mode set before pushing
		// it.
		GuiController.instance.heroPanel.SetMode(HeroPanel.HeroPanelMode.Synthesis);
		GuiController.instance.PushPanel(GuiController.instance.heroPanel);
	}
	
	public void Character_Henko()
	{
		GuiController.instance.heroPanel.SetMode(HeroPanel.HeroPanelMode.Change);
		GuiController.instance.PushPanel(GuiController.instance.heroPanel);
	}
}
