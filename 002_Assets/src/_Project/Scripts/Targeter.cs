// Base of whatever picks targets (units, defenses, mines): selects among its TargetTracker's targets those it can attack, nearest first.
using System.Collections.Generic;
using UnityEngine;
using Apex.PathFinding;
using Apex.Steering.Components;
using PathologicalGames;

public class Targeter : SteerForPathResultProcessorComponent
{
	public bool CanTargetAir;
	public bool CanTargetGround = true;
	public bool targetTeamUnits;

	Transform _target;
	BaseAbility _ability;
	TargetTracker _targetTracker;
	readonly List<Transform> ignoredTargets = new List<Transform>();

	// A target that died (a destroyed building, a dead unit) is dropped.
	public virtual Transform target {
		get {
			if (_target != null && _target.GetComponent<Health>() != null && _target.GetComponent<Health>().dead) _target = null;
			return _target;
		}
		set { _target = value; }
	}

	public BaseAbility ability {
		get {
			if (_ability == null) _ability = GetComponent<BaseAbility>();
			return _ability;
		}
		set { _ability = value; }
	}

	public TargetTracker targetTracker {
		get {
			if (_targetTracker == null) _targetTracker = GetComponent<TargetTracker>();
			return _targetTracker;
		}
	}

	protected virtual void OnEnable() { ClearIgnoreTargets(); }

	protected virtual void OnDisable() { target = null; }

	// The tracked targets still alive, not ignored, of a kind (air/ground) this can attack, nearest first.
	public List<Transform> FindTargets() {
		var found = new List<Transform>();
		if (targetTracker == null) return found;
		foreach (Target t in targetTracker.targets) {
			if (t.transform != null && t.gameObject != gameObject && !ignoredTargets.Contains(t.transform) && CanTarget(t.transform))
				found.Add(t.transform);
		}
		return found;
	}

	public Transform SelectTarget() {
		List<Transform> targets = FindTargets();
		return targets.Count > 0 ? targets[0] : null;
	}

	bool CanTarget(Transform t) {
		Health health = t.GetComponent<Health>();
		if (health != null && health.dead) return false;
		Character character = t.GetComponent<Character>();
		return character != null && character.flying ? CanTargetAir : CanTargetGround;
	}

	public void IgnoreTarget(Transform t) {
		if (!ignoredTargets.Contains(t)) ignoredTargets.Add(t);
	}

	public void ClearIgnoreTargets() { ignoredTargets.Clear(); }

	// An enemy attacked nearby: turn on it unless already fighting a unit.
	public void PrioritizeTarget(Transform attacker) {
		if (!enabled || targetTracker == null || (targetTracker.targetLayers.value & (1 << attacker.gameObject.layer)) == 0 || !CanTarget(attacker)) return;
		if (target == null || target.GetComponent<Character>() == null) OnTargetInterrupt(attacker);
	}

	public virtual void OnTargetInterrupt(Transform target) { this.target = target; }

	// Battle starts (sent to every map object): track the other side's units.
	public virtual void EnterAttackMode() {
		targetTracker.perimeterLayer = gameObject.layer;
		targetTracker.targetLayers = 1 << (gameObject.layer == GameConfig.PlayerUnitLayer ? GameConfig.EnemyUnitLayer : GameConfig.PlayerUnitLayer);
		targetTracker.enabled = true;
	}

	public override bool HandleResult(PathResult result, SteerForPathComponent steerer) { return false; }
}
