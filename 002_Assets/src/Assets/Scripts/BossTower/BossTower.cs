// A quest boss's tower: a building with the boss hero on its altar; in battle it runs its boss skills (BaseBossTowerSkill)
// whenever one is ready and has a target. Its settings (map editor) are kept in its map object.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTower : MonoBehaviour
{
	public static List<BossTower> bossTowers = new List<BossTower>();

	bool attackMode;

	public GridObject gridObject { get { return GetComponent<GridObject>(); } }
	public Health health { get { return GetComponent<Health>(); } }
	public HeroAltar heroAltar { get { return GetComponent<HeroAltar>(); } }

	MapObject mapObject { get { return gridObject != null ? gridObject.mapObject : null; } }

	float Get(string key, float fallback) {
		return mapObject != null && mapObject.HasNonUnitProperty(key) ? mapObject[key] : fallback;
	}

	void Set(string key, float value) {
		if (mapObject != null) mapObject[key] = value;
	}

	float UnitProperty(UnitPropertyType type) {
		return gridObject.unitDefinition ? gridObject.unitDefinition.GetProperty(type, gridObject.level) : 0f;
	}

	public float maxHitPoints { get { return gridObject.maxHitpoints; } }
	public float halfSize { get { return gridObject.size.x * 0.5f; } }

	public float attackPower { get { return Get("attackPower", UnitProperty(UnitPropertyType.Damage)); } set { Set("attackPower", value); } }
	public float singleTargetAttackRange { get { return Get("singleTargetAttackRange", UnitProperty(UnitPropertyType.AttackRange)); } set { Set("singleTargetAttackRange", value); } }
	public float areaAttackRange { get { return Get("areaAttackRange", 8f); } set { Set("areaAttackRange", value); } }
	public float areaMinAttackRange { get { return Get("areaMinAttackRange", 3f); } set { Set("areaMinAttackRange", value); } }
	public float zoneAreaAttackRange { get { return Get("zoneAreaAttackRange", 3f); } set { Set("zoneAreaAttackRange", value); } }
	public float skillAttackRange { get { return Get("skillAttackRange", 8f); } set { Set("skillAttackRange", value); } }
	// Share of a target's hit points that the boss skill takes, and the boss's health share under which it is used.
	public float skillAttackMultiplier { get { return Get("skillAttackMultiplier", 0.5f); } set { Set("skillAttackMultiplier", value); } }
	public float skillRequirementMultiplier { get { return Get("skillRequirementMultiplier", 0.5f); } set { Set("skillRequirementMultiplier", value); } }
	public bool randomHero { get { return Get("randomHero", 0f) != 0f; } set { Set("randomHero", value ? 1f : 0f); } }
	public int towerFrame { get { return (int)Get("towerFrame", 0f); } set { Set("towerFrame", value); UpdateTowerSprite(); } }

	// Id of the boss skill (SkillDatabase) added to the tower in battle.
	public string skillName {
		get {
			string name;
			return mapObject != null && mapObject.metadata != null && mapObject.metadata.TryGetValue("skillName", out name) ? name : string.Empty;
		}
		set {
			if (mapObject != null && mapObject.metadata != null) mapObject.metadata["skillName"] = value;
		}
	}

	void Awake() { bossTowers.Add(this); }

	void OnDestroy() { bossTowers.Remove(this); }

	public void UpdateTowerSprite() {
		if (gridObject.structureSprite != null && gridObject.unitDefinition)
			gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(gridObject.level, towerFrame, mapObject != null && mapObject.isTakenoko);
	}

	void EnterAttackMode() {
		attackMode = true;
		OBREZA.SkillDefinition def = string.IsNullOrEmpty(skillName) ? null : OBREZA.SkillDatabase.instance.GetSkill(skillName);
		if (def != null) {
			BaseBossTowerSkill skill = gameObject.AddComponent(def.script) as BaseBossTowerSkill;
			if (skill != null) {
				skill.UpdateParameters(def.parameter1, def.parameter2);
				skill.UpdateWillSkillDef(def);
			}
		}
	}

	// One skill a frame, the last added (the boss skill) first.
	void Update() {
		if (!attackMode || health == null || health.dead) return;
		BaseBossTowerSkill[] skills = GetComponents<BaseBossTowerSkill>();
		for (int i = skills.Length - 1; i >= 0; i--) {
			BaseBossTowerSkill skill = skills[i];
			if (skill.enabled && skill.IsReady && skill.conditionsMet && skill.HasTarget()) {
				skill.Activate();
				break;
			}
		}
	}

	// The boss hero's cut-in at the start of the battle.
	public IEnumerator BattleStartCutin() {
		HeroInstance hero = heroAltar != null ? heroAltar.heroInstance : null;
		if (hero == null) yield break;
		MasterAudio.PlaySoundAndForget("se_087");
		hero.definition.PlayVoice(11);
		OBREZA.UI.Attack.Cutin.DisplayHero(hero, false);
		yield return new WaitForSeconds(2f);
	}
}
