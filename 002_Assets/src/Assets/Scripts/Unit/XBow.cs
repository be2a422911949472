/*
 * Turret with a finite ammo count that, in attack mode, keeps a target within a flat range and
 * fires its ability whenever it is ready, spending one round per shot. The mode decides whether
 * air targets are allowed and sets the range: 11 for air and ground, 14 for ground only. Start
 * restores mode and ammo from the map object, and Reload charges elixir in proportion to the
 * rounds spent.
 */
using UnityEngine;
using PathologicalGames;

using Apex.Common;

namespace OBREZA
{
	public class XBow : Targeter
	{
		public enum Mode 
		{
			Ground = 0,
			AirAndGround = 1
		}
		
		Mode _mode;
		GridObject _gridObject;
		bool attackMode;
		Transform myTarget;
		Health health;
		
		public float maxRounds = 1500;
		public float rounds = 1500;
		
		public Mode mode
		{
			get { return _mode; }
			set 
			{ 
				// Setting mode through the property also updates air targeting and the tracker
				// range; Start writes _mode directly and repeats that switch itself.
				_mode = value; 
				
				switch(_mode)
				{
				case Mode.AirAndGround:
					CanTargetAir = true;
					CanTargetGround = true;
					break;
				case Mode.Ground:
					CanTargetAir = false;
					CanTargetGround = true;
					break;
				}
				
				targetTracker.range = new Vector3(attackRange, attackRange, attackRange);				
			}
		}
		
		public float reloadCost
		{
			get
			{
				float cost = 0;	
				if (gridObject)
				{
					int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
					// Cost scales with the fraction of ammo used: with 1500 max, 750 left and a
					// rearm cost of 100, (1 - 0.5) * 100 = 50, and Ceil rounds any fraction up.
					cost = Mathf.Ceil((1 - (rounds/maxRounds)) * gridObject.unitDefinition.GetProperty(UnitPropertyType.RearmCost, level));	
				}
				
				return cost;
			}
		}
		
		public GridObject gridObject
		{
			get
			{
				if (_gridObject == null)
				{
					_gridObject = GetComponent<GridObject>();
				}
				return _gridObject;
			}
		}
		
		public int level
		{
			get 
			{ 
				int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
				return level;
			}
		}
		
		float attackRange 
		{
			get
			{ 
				switch(_mode)
				{
				case Mode.AirAndGround:
					return 11;
				case Mode.Ground:
					return 14; // hard coding for now
				}
				return 11;
			}
		}
		
		void Awake ()
		{
			health = GetComponent<Health>();
			
			if( OnlineBattleController.instance != null)
			{
				// Registers only if a battle controller already exists at Awake.
				OnlineBattleController.instance.listXBows.Add(this);
			}
		}
		
		void Start ()
		{
			// mode is the way i've chosen to control initial settings
			if (gridObject.mapObject != null)
			{
				_mode = gridObject.mapObject.XbowMode;
				rounds = gridObject.mapObject.ammoLeft;
			}
			else
			{
				_mode = Mode.AirAndGround;
			}
			
			targetTracker.range = new Vector3(attackRange, attackRange, attackRange);

			health.OnDeath += HandleOnDeath;

			switch(_mode)
			{
			case Mode.AirAndGround:
				CanTargetAir = true;
				CanTargetGround = true;
				break;
			case Mode.Ground:
				CanTargetAir = false;
				CanTargetGround = true;
				break;
			}
			
			// attackMode is read only here, so the tracker is enabled only if EnterAttackMode came
			// before Start.
			if (attackMode)
			{
				if(gridObject.mapObject == null || !gridObject.mapObject.underConstruction)
				{
					EnableTracker();
				}
			}
			else
			{
				DisableTracker();
			}
		}
		
		void HandleOnDeath (Health health)
		{
			base.enabled = false;
			
			DisableTracker();
			ability.enabled = false;
		}
				
		void Update ()
		{
			// Firing stops once rounds reach zero, until Reload refills them.
			if(!attackMode || rounds <= 0)
				return;
			
			// if we don't have a target or our target is out of range, find a new target
			if (myTarget == null || !InAttackRange(myTarget)) 
			{			
				myTarget = SelectTarget();
			}

			if (myTarget != null && ability.IsReady) 
			{
				ability.targeter.target = myTarget;
				ability.Activate();
				// One round is spent for each activation, not for each hit.
				rounds --;
			}
		}
		
		bool InAttackRange (Transform attackTarget)
		{
			if (attackTarget == null)
				return false;
			
			Vector3 thisTransform = transform.position;
			Vector3 targetTransform = attackTarget.position;
			
			// Heights are zeroed so that air targets are measured by ground distance alone.
			thisTransform.y = 0; targetTransform.y = 0;
			
			if (Vector3.Distance(thisTransform, targetTransform) > attackRange)
			{
				return false;
			}
			return true;
		}
		
		public void EnableTracker()
		{
			targetTracker.perimeterLayer = gameObject.layer;
			
			if (gameObject.layer == GameConfig.PlayerUnitLayer) 
			{
				targetTracker.targetLayers = (1 << GameConfig.EnemyUnitLayer);
			} 
			else 
			{
				targetTracker.targetLayers = (1 << GameConfig.PlayerUnitLayer);
			}
			
			targetTracker.enabled = true;
		}
		
		public void DisableTracker()
		{
			// Also brings the range back in line with the current mode.
			targetTracker.range = new Vector3(attackRange, attackRange, attackRange);
			
			targetTracker.enabled = false;
		}
		
		public void SwitchMode()
		{
			Mode newMode;
			
			switch(mode)
			{
			case Mode.AirAndGround:
				newMode = Mode.Ground;
				break;
			default:
				newMode = Mode.AirAndGround;
				break;
			}
			
			mode = newMode;
			
			Debug.Log("Switched X-Bow to " + mode + " mode.");
			MasterAudio.PlaySoundAndForget("UI Buy");
		}
		
		public void Reload()
		{			
			// Refills to maxRounds only if the elixir charge succeeds; a full x-bow has a reload
			// cost of 0.
			if(Game.instance.ChargeResource(ResourceType.Elixir, reloadCost))
			{
				rounds = maxRounds;	
				
				Debug.Log ("Recharged x-bow for " + reloadCost + " elixir.");
				MasterAudio.PlaySoundAndForget("UI Buy");
			}	
			else
			{
				Debug.Log("Recharging x-bow requires " + reloadCost + " elixir.");
				MasterAudio.PlaySoundAndForget("UI Error");
			}
		}
		
		public override void EnterAttackMode(){
			attackMode = true;
		}
	}
}
