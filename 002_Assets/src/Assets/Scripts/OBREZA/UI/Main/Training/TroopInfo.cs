/*
 * Fills a troop detail panel from a UnitDefinition. Assigning unitDefinition stores the definition
 * and immediately redraws the labels, bars and illustration through UpdateDisplay. Current-level
 * stats appear as "current/max" text and as fill bars measured against the unit's max level, while
 * training time, holding cost and cost are read at level 1. If levelUpDisplay is set before the
 * assignment, the panel also previews the next level's bars, the research cost and time, and
 * whether the Laboratory allows the upgrade. The illustration sprite loaded for display is
 * unloaded when the panel hides.
 */
using UnityEngine;

namespace OBREZA.UI.Main.Training {
public class TroopInfo : PanelController {
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private SpriteRenderer illustrationSprite;
	
	[SerializeField] private UILabel unitHP;
	[SerializeField] private UILabel unitAttack;
	[SerializeField] private UILabel unitTrainCost;

	[SerializeField] private UISprite unitHpFill;
	[SerializeField] private UISprite unitAttackFill;
	[SerializeField] private UISprite unitCostFill;

	[SerializeField] private UISprite unitLevelUpHpFill;
	[SerializeField] private UISprite unitLevelUpAttackFill;
	[SerializeField] private UILabel attackType;
	[SerializeField] private UILabel trainTime;
	[SerializeField] private UILabel holdingCost;
	[SerializeField] private UILabel priorityTarget;
	[SerializeField] private UILabel attackPosition;
	[SerializeField] private UILabel area;
	[SerializeField] private UILabel range;
	[SerializeField] private UILabel moveSpeed;
	[SerializeField] private UILabel levelLabel;
	
	[SerializeField] private GameObject cantLevelUpObject;
	[SerializeField] private UILabel requiredLabel;
	[SerializeField] private CostView levelupCostView;
	
	private UnitDefinition _unitDefinition;
	private Laboratory _laboratory;
	/// <summary>
	/// Only UpdateDisplay reads this, so it must be set before unitDefinition is assigned to have
	/// any effect.
	/// </summary>
	public bool levelUpDisplay;
	
	public UnitDefinition unitDefinition {
		set {
			_unitDefinition = value;
			UpdateDisplay();
		}
		get {
			return _unitDefinition;
		}
	}

	/// <summary>
	/// On first read this looks up a Laboratory in the scene with FindObjectOfType and caches it.
	/// Assigning one directly skips the search.
	/// </summary>
	public Laboratory laboratory
	{
		get
		{
			if (_laboratory == null)
			{
				_laboratory = FindObjectOfType<Laboratory>();
			}

			return _laboratory;
		}
		set
		{
			_laboratory = value;
		}
	}
	
	protected override void PanelDidHide () {
		base.PanelDidHide();
		// Releases the sprite that UpdateDisplay loaded through LoadTroopSprite, then clears the
		// renderer's reference so it doesn't point at an unloaded asset.
		Resources.UnloadAsset(illustrationSprite.sprite);
		illustrationSprite.sprite = null;
	}
	
	private void UpdateDisplay () {
		
		// The cost bar's denominator is a fixed 35000 rather than a per-player value, so a cost of
		// 7000 gives "7000/35000" and a 0.2 fill.
		float goldCapacity = 3500 * 10;

		int level = Game.instance.UnitLevel(_unitDefinition);


		if (nameLabel) {
			nameLabel.text = Language.Get(_unitDefinition.idString, "UnitName");
		}

		if (levelLabel != null) {
			levelLabel.text = "Lv" + level.ToString("0");
		}

		if (descriptionLabel) {
			descriptionLabel.text = Language.Get(_unitDefinition.idString, "UnitDescription");
		}

		if (illustrationSprite) {
			illustrationSprite.sprite = _unitDefinition.LoadTroopSprite();
		}
		
		int maxLevel = _unitDefinition.maxLevel;

		float currentHitpoints = _unitDefinition.GetProperty(UnitPropertyType.Hitpoints, level);
		float currentDamage = _unitDefinition.GetProperty(UnitPropertyType.Damage, level);
		// If a unit's Damage property is 0, AreaDamage is used instead so splash units still get a
		// non-empty attack value and bar.
		if (currentDamage == 0) {
			currentDamage = _unitDefinition.GetProperty(UnitPropertyType.AreaDamage, level);
		}

		float maxHitpoints = _unitDefinition.GetProperty(UnitPropertyType.Hitpoints, maxLevel);
		float maxDamage = _unitDefinition.GetProperty(UnitPropertyType.Damage, maxLevel);
		if (maxDamage == 0) {
			maxDamage = _unitDefinition.GetProperty(UnitPropertyType.AreaDamage, maxLevel);
		}

		float unitCost = _unitDefinition.GetLevel(1).cost;

		unitHP.text = currentHitpoints + "/" + maxHitpoints;
		unitAttack.text = currentDamage + "/" + maxDamage;
		unitTrainCost.text = unitCost + "/" + goldCapacity;

		// Example: 120 HP at the current level and 480 at max level gives the text "120/480" and a
		// fill of 0.25.
		unitHpFill.fillAmount = currentHitpoints / maxHitpoints;
		unitAttackFill.fillAmount = currentDamage / maxDamage;
		unitCostFill.fillAmount = unitCost / goldCapacity;

		// Holding cost, training time and cost are all taken from level 1, whatever the unit's
		// current level is.
		float holdingCostFloat = _unitDefinition.GetProperty(UnitPropertyType.CapacityCost, 1);

		trainTime.text = GameConfig.FormatTime(_unitDefinition.GetLevel(1).time, false, "timeNone");
		holdingCost.text = holdingCostFloat.ToString("0");

		string tIDString = _unitDefinition.idString;

		// Each detail text comes from the "TroopDetails" language table, keyed by the unit id plus
		// a fixed suffix.
		priorityTarget.text = Language.Get(tIDString + "_priority", "TroopDetails");
		attackType.text = Language.Get(tIDString + "_attackType", "TroopDetails");
		attackPosition.text = Language.Get(tIDString + "_attackGroundType", "TroopDetails");
		moveSpeed.text = Language.Get(tIDString + "_moveSpeed", "TroopDetails");
		range.text = Language.Get(tIDString + "_range", "TroopDetails");
		area.text = Language.Get(tIDString + "_area", "TroopDetails");

		if (levelUpDisplay){
			// From here on, level means the next level. Its bars are drawn against the same
			// max-level values, so a unit at level 3 of 5 previews level 4.
			level = level + 1;
			
			int requireLaboratoryLevel = unitDefinition.GetRequirementValue(UnitUpgradeRequirementType.LaboratoryLevel, level);

			float hp = _unitDefinition.GetProperty(UnitPropertyType.Hitpoints, level);
			float atk = _unitDefinition.GetProperty(UnitPropertyType.Damage, level);
			if (atk == 0) {
				atk = _unitDefinition.GetProperty(UnitPropertyType.AreaDamage, level);
			}
		
			unitLevelUpHpFill.fillAmount = hp / maxHitpoints;
			unitLevelUpAttackFill.fillAmount = atk / maxDamage;
			
			// GetLevel is called with level-1, which is the level before the increment, to get the
			// upgrade's research cost and research time.
			UnitLevel unitLevel = unitDefinition.GetLevel(level-1);
			levelupCostView.SetCost(unitLevel.researchCostType, unitLevel.researchCost);

			// The lab level requirement is checked first. Only when it is met does a running lab
			// upgrade (upgradeTimeLeft > 0) block the level-up; otherwise the blocker is hidden.
			if (laboratory.gridObject.level < requireLaboratoryLevel){
				cantLevelUpObject.SetActive(true);
				requiredLabel.text = string.Format("ラボ\nレベル{0}で解放", requireLaboratoryLevel);

			}else if(laboratory.upgradeTimeLeft > 0){
				cantLevelUpObject.SetActive(true);
				requiredLabel.text = string.Format("研究中", requireLaboratoryLevel);
			}else{
				cantLevelUpObject.SetActive(false);
			}
			
			// In level-up mode the description label is overwritten with the research time.
			descriptionLabel.text = "レベルアップ時間：" 
				+  GameConfig.FormatTime(unitLevel.researchTime, false, "timeNone");
		}
		
	}
}
}
