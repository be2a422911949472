/*
 * Edits the numeric and skill settings of the first selected grid object's BossTower through a set
 * of NGUI inputs and one toggle. TweenFinished copies the tower's current values into every input
 * and the toggle. Each of the other public handlers goes the other way: it parses one input and
 * writes the result to the tower. The tower is looked up again through the bossTower property on
 * every call, so the panel keeps no copy of its own and acts on whatever is selected at that
 * moment.
 */
using UnityEngine;

public class MapEditBossTowerPanel : MonoBehaviour {
	[SerializeField] private UIInput attackPower;
	[SerializeField] private UIInput hitPointsInput;
	[SerializeField] private UIInput singleAttackRangeInput;
	[SerializeField] private UIInput areaAttackRangeInput;
	[SerializeField] private UIInput areaAttackMinRangeInput;
	[SerializeField] private UIInput zoneAttackRangeInput;
	[SerializeField] private UIInput skillNameInput;
	[SerializeField] private UIInput skillRangeInput;
	[SerializeField] private UIInput skillMultiplierInput;
	[SerializeField] private UIInput skillConditionInput;
	[SerializeField] private UIInput spriteFrame;
	[SerializeField] private UIToggle randomizeHeroToggle;

	/// <summary>
	/// Resolved from the current grid selection each time it is read. Only index 0 of the selection
	/// is used, and the result is null when nothing is selected or the selected object has no
	/// BossTower component.
	/// </summary>
	public BossTower bossTower {
		get {
			if (GridObject.HasSelection) {
				return GridObject.GetSelection()[0].GetComponent<BossTower>();
			}
			return null;
		}
	}

	void Start() {
	}

	/// <summary>
	/// The inputs are filled only when a tower is found; with no selection they keep whatever text
	/// they already had.
	/// </summary>
	public void TweenFinished() {
		var overrideManager = bossTower;
		if (overrideManager != null) {
			hitPointsInput.value = overrideManager.maxHitPoints.ToString();
			attackPower.value = overrideManager.attackPower.ToString();

			singleAttackRangeInput.value = overrideManager.singleTargetAttackRange.ToString();
			areaAttackRangeInput.value = overrideManager.areaAttackRange.ToString();
			areaAttackMinRangeInput.value = overrideManager.areaMinAttackRange.ToString();
			zoneAttackRangeInput.value = overrideManager.zoneAreaAttackRange.ToString();

			skillNameInput.value = overrideManager.skillName;
			skillMultiplierInput.value = overrideManager.skillAttackMultiplier.ToString();
			skillRangeInput.value = overrideManager.skillAttackRange.ToString();
			skillConditionInput.value = overrideManager.skillRequirementMultiplier.ToString();
			randomizeHeroToggle.value = overrideManager.randomHero;
			
			spriteFrame.value = overrideManager.towerFrame.ToString();
		}
	}
	public void TowerFrameChanged() {
		// Text that int.Parse rejects, such as "2.5" or an empty field, throws and is swallowed,
		// so the tower keeps its previous frame until the input holds a whole number.
		try {
			bossTower.towerFrame = int.Parse(spriteFrame.value);
		}
		catch {}
	}
	public void AttakcPowerChanged() {
		try {
			// Same pattern as the frame handler but with float.Parse, so "1.5" is accepted; a
			// rejected value leaves the stored attack power untouched.
			bossTower.attackPower = float.Parse(attackPower.value);
		}
		catch {}
	}
	public void SingleAttackRangeChanged() {
		try {
			bossTower.singleTargetAttackRange = float.Parse(singleAttackRangeInput.value);
		}
		catch {}
	}
	public void AreaAttackRangeChanged() {
		try {
			bossTower.areaAttackRange = float.Parse(areaAttackRangeInput.value);
		}
		catch {}
	}
	public void AreaAttackMinRangeChanged() {
		try {
			bossTower.areaMinAttackRange = float.Parse(areaAttackMinRangeInput.value);
		}
		catch {}
	}
	public void ZoneAttackRangeInput() {
		try {
			bossTower.zoneAreaAttackRange = float.Parse(zoneAttackRangeInput.value);
		}
		catch {}
	}
	public void SkillRangeInput() {
		try {
			bossTower.skillAttackRange = float.Parse(skillRangeInput.value);
		}
		catch {}
	}
	public void SkillMultiplierInput() {
		try {
			bossTower.skillAttackMultiplier = float.Parse(skillMultiplierInput.value);
		}
		catch {}
	}
	public void SkillConditionInput() {
		try {
			bossTower.skillRequirementMultiplier = float.Parse(skillConditionInput.value);
		}
		catch {}
	}
	public void SkillNameInput() {
		// Unlike the numeric handlers, the name is copied as it stands, with no parsing or try
		// block.
		bossTower.skillName = skillNameInput.value;
	}
	public void RandomizeHeroToggle() {
		// Both the selection and the toggle reference are checked, so this handler does nothing
		// when either is missing.
		if (bossTower != null && randomizeHeroToggle != null) {
			bossTower.randomHero = randomizeHeroToggle.value;
		}
	}
}
