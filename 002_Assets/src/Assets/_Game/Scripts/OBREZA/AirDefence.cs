/*
 * Drives an air-defence tower that waits with its target tracker off until EnterAttackMode aims it
 * at the opposing unit layer. Start sizes the range from the unit definition at the map object's
 * level. Update is skipped while the tower is under construction; otherwise it picks a new target
 * when the current one is lost or farther than the range's x component, then fires the ability
 * when it is ready.
 */
using UnityEngine;
using PathologicalGames;
using Apex;
using Apex.Units;

namespace OBREZA {
	public class AirDefence : Targeter {
		public Transform pivot;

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
			get {
				if (gridObject != null) {
					return gridObject.mapObject;
				}

				return null;
			}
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
			if (targetTracker != null) {
				targetTracker.enabled = false;
			}

			if (health != null) {
				health.OnDeath += HandleOnDeath;
			}
		}

		void HandleOnDeath (Health health)
		{
			// Disabling the component stops Update, and with it any further firing.
			this.enabled = false;
		}
		
		void Start() {
		    if (gridObject != null && gridObject.unitDefinition != null && 
		    	gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange)) {
		        int level = 1;
		        if (mapObject != null) {
		          level = mapObject.level;
		        }
		        float attackRange = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
		        // All three axes take the attack range, so Update's distance check can use x
		        // alone.
		        targetTracker.range = new Vector3(attackRange, attackRange, attackRange);
		    }
		}

		void Update () {
			if (mapObject != null && mapObject.underConstruction) {
				return;
			}

			if (targetTracker != null && targetTracker.enabled) {
				if (target == null) {
		        	target = SelectTarget();
		      	} else if (Vector3.Distance(target.position, transform.position) > targetTracker.range.x) {
		        	target = SelectTarget();
		      	}

		      	if (target != null && ability != null && ability.IsReady) {
		        	ability.Activate();
		     	}
			}
		}

		public override void EnterAttackMode () {
		    targetTracker.perimeterLayer = gameObject.layer;
		    if (gameObject.layer == GameConfig.PlayerUnitLayer) {
		      targetTracker.targetLayers = 1 << GameConfig.EnemyUnitLayer;
		    } else {
		      targetTracker.targetLayers = 1 << GameConfig.PlayerUnitLayer;
		    }
		    targetTracker.enabled = true;
		}
}
}
