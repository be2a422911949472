/*
 * Drives an inferno tower that fires a beam at one or several targets from a limited ammo count.
 * Start restores the mode and rounds from the map object and loads range and damage from the unit
 * definition at the current level. It enables the tracker only if attack mode is already set. Each
 * Update fills the beam's free slots from SelectTarget, fires when ready and spends one round per
 * activation. Reload buys the spent share back with dark elixir.
 */
using UnityEngine;
using PathologicalGames;
using Apex.Units;

namespace OBREZA {
	public class InfernoTower : Targeter {
		public enum Mode {
			SingleTarget,
			MultiTarget,
		}

		public Mode mode {
			get { return _mode; }
			set {
				_mode = value; 
				// Keeps the beam's single-target flag in step with the mode; without a BeamAttack
				// only the field changes.
				if (beamAttack) {
					beamAttack.isSingleTargetMode = (_mode == Mode.SingleTarget); 
				}
			}
		}
		private Mode _mode;

		public float maxRounds = 1500f;
		public float rounds = 1500f;

		public bool attackMode = false;

		public float reloadCost {
			get {
				float cost = 0f;
				if (gridObject) {
					// Charges the spent fraction of the rearm cost, rounded up: with 1000 of 1500
					// rounds left and a cost of 200, this gives ceil(1/3 × 200) = 67.
					cost = Mathf.Ceil((1 - (rounds / maxRounds)) * gridObject.unitDefinition.GetProperty(UnitPropertyType.RearmCost, level));
				} 
				return cost;
			}
		}

		private GridObject _gridObject;
		public GridObject gridObject {
			get {
				if (_gridObject == null) {
					_gridObject = GetComponent<GridObject>();
				}
				return _gridObject;
			}
		}

		public int level {
			get { 
				int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
				return level;
			}
		}

		private Damage _damage;
		public Damage damage {
			get { 
				if (_damage == null) {
					_damage = GetComponent<Damage>();
				}
				return _damage;
			}
		}

		private BeamAttack beamAttack;
		private Health health;

		void Awake () {
	    	health = GetComponent<Health>();
	    	beamAttack  = GetComponent<BeamAttack>();
			if (OnlineBattleController.instance != null) {
				OnlineBattleController.instance.listInfernoTowers.Add(this);
			}
	    }

		void Start () {
		    health.OnDeath += HandleOnDeath;

		    if (gridObject.mapObject != null) {
		    	mode = gridObject.mapObject.infernoMode;
		    	rounds = gridObject.mapObject.ammoLeft;
		    } else {
		    	mode = Mode.SingleTarget;
		    }

		    if (gridObject) {
				float attackRange = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
				targetTracker.range = new Vector3(attackRange, attackRange, attackRange);

				if (damage != null) {
					damage.damage = gridObject.unitDefinition.GetProperty(UnitPropertyType.Damage, level);
					damage.splashDamage = gridObject.unitDefinition.GetProperty(UnitPropertyType.AreaDamage, level);
				}
			}

			// The tracker is turned on only here, so attackMode must already be true when Start
			// runs for the tower to track targets.
			if (attackMode && (gridObject.mapObject == null || !gridObject.mapObject.underConstruction)) {
				EnableTracker();
			}
		}

		void HandleOnDeath (Health health)
		{
			this.enabled = false;

			// Prevent the tower from shooting pending beams.
			beamAttack.StopBeam();
			beamAttack.enabled = false;
		}


		void Update () {
			if (!attackMode || rounds <= 0) {
				return;
			}

			if (beamAttack.canAcceptTarget) {
				Transform target = null;

				ClearIgnoreTargets();				
		      	do {
			      	target = SelectTarget();

			      	if (target != null) {
						if (beamAttack.ContainsTarget(target)) {
						    // A target the beam already holds is ignored so that the next
						    // SelectTarget can return another; the loop ends when the beam is full
						    // or no target remains.
						    IgnoreTarget(target);
						} else {
							beamAttack.AddTarget(target);
						}
					}
		      	} while (beamAttack.canAcceptTarget && target != null);
			}

			if (beamAttack.targetCount > 0 && beamAttack.IsReady) {
				beamAttack.Activate();
				// Each activation costs one round, so a full 1500 gives 1500 activations before
				// Update stops at zero.
				rounds -= 1;
			}
		}

		private void EnableTracker () {
		    targetTracker.perimeterLayer = gameObject.layer;
		    if (gameObject.layer == GameConfig.PlayerUnitLayer) {
		    	targetTracker.targetLayers = 1 << GameConfig.EnemyUnitLayer;
		    } else {
		    	targetTracker.targetLayers = 1 << GameConfig.PlayerUnitLayer;
		    }
		    targetTracker.enabled = true;
		}

		public void DisableTracker () {
			targetTracker.enabled = false;
		}

		public void SwitchMode () {
			mode = (mode == Mode.SingleTarget ? Mode.MultiTarget : Mode.SingleTarget);
			Debug.Log("Switched inferno tower to " + mode + " mode.");
			MasterAudio.PlaySoundAndForget("UI Buy");
		}

		public void Reload () {
			if (Game.instance.ChargeResource (ResourceType.DarkElixir, reloadCost)) {
				rounds = maxRounds;
				Debug.Log("Recharged inferno tower for " + reloadCost + " elixir.");
				MasterAudio.PlaySoundAndForget("UI Buy");
			} else {
				Debug.Log("Recharging inferno tower requires " + reloadCost + " dark elixir.");
				MasterAudio.PlaySoundAndForget("UI Error");
			}
		}

		public override void EnterAttackMode () {
		    attackMode = true;
		}

	}
}
