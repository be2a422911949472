// Base of every attack and skill of a unit, tower or trap: Activate runs it (Run, a coroutine), then it is not ready again for its cooldown.
using System.Collections;
using UnityEngine;

public class BaseAbility : MonoBehaviour
{
	public float cooldown = 1f;
	public SpecialAttackType specialAttackFlags;
	public float specialAttackMultiplier = 1f;

	protected bool _running;
	float cooldownLeft;

	Character _character;
	Targeter _targeter;
	GridObject _gridObject;

	public Character character {
		get {
			if (_character == null) _character = GetComponent<Character>();
			return _character;
		}
	}

	public Targeter targeter {
		get {
			if (_targeter == null) _targeter = GetComponent<Targeter>();
			return _targeter;
		}
	}

	public GridObject gridObject {
		get {
			if (_gridObject == null) _gridObject = GetComponent<GridObject>();
			return _gridObject;
		}
	}

	public virtual bool IsReady { get { return !_running && cooldownLeft <= 0f; } }

	public bool IsRunning { get { return _running; } }

	// Damage of a hit and of its splash: the unit's attack power, or the building's data at its level.
	public float damage { get { return character ? character.attackPower : Property(UnitPropertyType.Damage); } }

	public float areaDamage { get { return Property(UnitPropertyType.AreaDamage); } }

	float Property(UnitPropertyType type) {
		if (character) return character.unitDefinition ? character.unitDefinition.GetProperty(type, character.level) : 0f;
		return gridObject && gridObject.unitDefinition ? gridObject.unitDefinition.GetProperty(type, gridObject.level) : 0f;
	}

	public void StartCooldown() { cooldownLeft = cooldown; }

	public virtual bool Activate() {
		if (!IsReady) return false;
		StartCooldown();
		StartCoroutine("DoRun");
		return true;
	}

	// Stops the running attack or skill (battle over).
	public void Cancel() {
		StopAllCoroutines();
		_running = false;
	}

	// Started by name so that a skill's own DoRun (BaseHeroSkill: cut-in, then Run) replaces this one.
	IEnumerator DoRun() {
		_running = true;
		yield return StartCoroutine(Run());
		_running = false;
	}

	protected virtual IEnumerator Run() { yield break; }

	public virtual void UpdateParameters(string param1, string param2) { }

	public virtual void UpdateWillSkillDef(OBREZA.SkillDefinition def) { }

	protected virtual void Update() {
		if (cooldownLeft > 0f) cooldownLeft -= GameTime.deltaTime;
	}
}
