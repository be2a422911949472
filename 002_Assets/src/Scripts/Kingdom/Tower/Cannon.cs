// The cannon: a ground-only defense; in battle it fires its ability (Shoot) at the nearest troop within its attack range.
using UnityEngine;

public class Cannon : Targeter
{
	GridObject gridObject;

	/// <summary>
	/// The tracker stays off until the battle's EnterAttackMode turns it on, so the cannon does
	/// nothing in the village.
	/// </summary>
	void Awake() {
		CanTargetAir = false;
		gridObject = GetComponent<GridObject>();
		if (targetTracker != null) targetTracker.enabled = false;
		Health health = GetComponent<Health>();
		if (health != null) health.OnDeath += HandleOnDeath;
	}

	void Start() {
		if (gridObject != null && gridObject.unitDefinition && gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange)) {
			float range = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, gridObject.level);
			// Update compares distances against range.x only.
			targetTracker.range = new Vector3(range, range, range);
		}
	}

	void Update() {
		// Nothing happens while tracking is off (outside battle or after death) or while the
		// building is under construction.
		if (targetTracker == null || !targetTracker.enabled || (gridObject != null && gridObject.mapObject && gridObject.mapObject.underConstruction)) return;
		// A new target is picked when the old one died or left the range; SelectTarget returns the
		// nearest one it can attack.
		if (target == null || Vector3.Distance(target.position, transform.position) > targetTracker.range.x) target = SelectTarget();
		if (target != null && ability != null && ability.IsReady) ability.Activate();
	}

	void HandleOnDeath(Health health) {
		enabled = false;
		targetTracker.enabled = false;
	}
}
