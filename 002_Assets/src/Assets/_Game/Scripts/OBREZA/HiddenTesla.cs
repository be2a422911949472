/*
 * Drives a tesla that hides once it enters attack mode and reveals itself to fire. EnterAttackMode
 * aims the tracker at the opposing layer, enables it and hides the tower unless it is under
 * construction. Start also hides it if attack mode was already set. In Update the tower unhides
 * when the battle damage rate passes one half, or right before its first shot. Unhiding restores
 * the sprites and collider, plays the show animation and the appear effect, and calls
 * Character.ForceReplanning.
 */
using UnityEngine;
using PathologicalGames;
using Apex;
using Apex.Units;

namespace OBREZA {
	public class HiddenTesla : Targeter {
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

		/// <summary>
		/// Set only by EnterAttackMode, and Update does nothing until it is true.
		/// </summary>
		private bool attackMode = false;
		private bool hidden = false;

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
			this.enabled = false;
		}
		
		void Start() {
		    if (gridObject.unitDefinition && gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange)) {
		        int level = 1;
		        if (mapObject) {
		          level = mapObject.level;
		        }
		        float attackRange = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
		        targetTracker.range = new Vector3(attackRange, attackRange, attackRange);
		    }

		    Debug.Log("attackMode: " + attackMode);
		    if (attackMode && (mapObject == null || !mapObject.underConstruction)) {
		    	Hide ();
		    }
		}

		void Update () {
			if (attackMode) {
				// A damage rate above 0.5 reveals the tower even without a target: 0.6 unhides it,
				// while 0.5 does not.
				if (BattleControllerBase.instance && BattleControllerBase.instance.damageRate > .5f && hidden) {
				    Unhide();
				}

				if (targetTracker != null && (mapObject == null || !mapObject.underConstruction)) {
					if (target == null || Vector3.Distance(target.position, transform.position) > targetTracker.range.x) {
			          target = SelectTarget();
			        } 

			        if (target != null && ability != null && ability.IsReady) {
			          	// The tower reveals itself before the ability fires, so its sprites and
			          	// collider are back on for the shot.
			          	if (hidden) {
			          		Unhide();
			          	}
			          	ability.Activate();
			        }
				}
			}
		}

		private void Hide () {
			hidden = true;

			// Disable sprite renderer and colliders. 
			if (gridObject.baseSprite == null) {
				// This runs only when the base sprite is missing, before the sprites are switched
				// off.
				gridObject.UpdateBuildingView();
			}
			if (gridObject != null) {
				if (gridObject.baseSprite != null) {
					gridObject.baseSprite.enabled = false;
				}

				if (gridObject.structureSprite != null) {
					gridObject.structureSprite.enabled = false;
				}

				if (gridObject.collider != null) {
					gridObject.collider.enabled = false;
				}
			} else {
				Debug.Log ("Unable to hide Tesla Sprite");
			}

		}

		private void Unhide () {
			hidden = false;
			if (gridObject != null) {
				gridObject.PlayArtRootAnimation("TeslaShow");
				// The base sprite stays off for buildings marked noGrass.
				if (!gridObject.noGrass && gridObject.baseSprite != null) {
					gridObject.baseSprite.enabled = true;
				}

				if (gridObject.structureSprite != null) {
					gridObject.structureSprite.enabled = true;
				} else {
					Debug.LogError ("No Structure Sprite");
				}

				if (gridObject.collider != null) {
					gridObject.collider.enabled = true;
				} else {
					Debug.LogError ("No Collider");
				}

				PoolManager.Pools["main"].Spawn("Tesla_Appear", transform.position, Quaternion.identity);
			}
			// Called after the collider is re-enabled, whether or not a grid object was found.
			Character.ForceReplanning();
		}

		public override void EnterAttackMode () {
			attackMode = true;

		    targetTracker.perimeterLayer = gameObject.layer;
		    if (gameObject.layer == GameConfig.PlayerUnitLayer) {
		    	targetTracker.targetLayers = 1 << GameConfig.EnemyUnitLayer;
		    } else {
		    	targetTracker.targetLayers = 1 << GameConfig.PlayerUnitLayer;
		    }
		    targetTracker.enabled = true;

		    if (!mapObject.underConstruction) {
		    	Hide ();
		    }
		}
	}
}
