/*
 * Drives a mortar tower that stays idle until EnterAttackMode aims its target tracker at the
 * opposing unit layer and enables it. Start sizes the tracker range from the unit definition at
 * the map object's level. Each Update keeps a target that is farther than minDistance, picks a new
 * one when the target is lost or comes closer, and fires the ability when it is ready.
 */
using UnityEngine;
using System.Collections.Generic;
using Apex;
using Apex.Units;
using PathologicalGames;

namespace OBREZA {
	public class Mortar : Targeter {
		public Transform pivot;
		public float minDistance = 2.0f;

		private GridObject _gridObject;
		public GridObject gridObject {
			get {
				if (_gridObject == null) {
					_gridObject = gameObject.GetComponent<GridObject>();
				}
				return _gridObject;
			}
		}

		public MapObject mapObject {
			get { return gridObject.mapObject; }
		}

		private Health _health;
		public Health health {
			get {
				if (_health == null) {
					_health = GetComponent<Health>();
				}
				return _health;
			}
		}

		void Awake() {
			// Kept off so nothing is tracked before EnterAttackMode turns it on.
			if (targetTracker != null) {
				targetTracker.enabled = false;
			}

			if (health != null) {
				health.OnDeath += HandleOnDeath;
			}
		}

		void HandleOnDeath (Health health)
		{
			this.enabled = false;
		}

		void Start() {
		    if (gridObject.unitDefinition != null && gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange)) {
		        int level = 1;
		        if (mapObject != null) {
		          level = mapObject.level;
		        }
		        float attackRange = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
		        targetTracker.range = new Vector3(attackRange, attackRange, attackRange);
		    }
		}

		void Update () {
			if (targetTracker != null && targetTracker.enabled && (mapObject == null || !mapObject.underConstruction)) {
				if (target == null) {
		        	target = GetTargetInRange();
		      	} else if (Vector3.Distance(target.position, transform.position) < minDistance) {
		        	target = GetTargetInRange();
		      	}

		      	if (target != null && ability != null && ability.IsReady) {
		        	ability.Activate();
		     	}
			}
		}

		/// <summary>
		/// Returns the first candidate farther than minDistance, in FindTargets order, and returns
		/// null for a null list or when there is no such candidate.
		/// </summary>
		public Transform GetTargetInRange() {
			List<Transform> targets = FindTargets();

			if (targets == null) {
				return null;
			}

			for (int i = 0; i < targets.Count; i++) {
				Character character = targets[i].gameObject.GetComponent<Character>();
				if (character.flying && !CanTargetAir) {
					continue;
				}

				if (!CanTargetGround) {
					continue;
				}
				if (Vector3.Distance(targets[i].transform.position, transform.position) > minDistance) {
					return targets[i].transform;
				}
			}

			return null;
		}

		public override void EnterAttackMode () {
		    targetTracker.perimeterLayer = gameObject.layer;
		    if (gameObject.layer == GameConfig.PlayerUnitLayer) {
		      	// Layer index n becomes a mask with only bit n set.
		      	targetTracker.targetLayers = 1 << GameConfig.EnemyUnitLayer;
		    } else {
			    targetTracker.targetLayers = 1 << GameConfig.PlayerUnitLayer;
		    }

		    targetTracker.enabled = true;
		}
	}
}
