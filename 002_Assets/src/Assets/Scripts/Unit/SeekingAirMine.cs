/*
 * Runs a hidden air trap that waits for a target and then fires one pooled projectile at it. Start
 * sets the target tracker's range from the attack range. It also restores the armed flag from the
 * map object's trapState and then either hides the sprites and enables the tracker or disables it.
 * Start reads attackMode only once, so calling EnterAttackMode after Start does not change the
 * tracker state that Start set. Update then polls SelectTarget until a target is found. Rearm
 * charges gold first and lets the server reply confirm or roll back the change.
 */
using System;
using UnityEngine;
using PathologicalGames;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace OBREZA
{
	public class SeekingAirMine : Targeter
	{
		public string poolName = "main";
		/// <summary>
		/// Name of the prefab that Trigger spawns from the poolName pool. Trigger expects the
		/// spawned instance to carry a Projectile component.
		/// </summary>
		public string spawnPrefab = string.Empty;
		
		Transform detonatedEffect;
		bool attackMode;
		bool isTriggered;
		/// <summary>
		/// Starts out true. Start overwrites it from trapState, but only for map objects whose
		/// construction is finished.
		/// </summary>
		bool _isArmed = true;
		GridObject _gridObject;
		
		public bool isArmed
		{
			get { return _isArmed; }
			set { _isArmed = value;}
		}
		
		/// <summary>
		/// Returns 0 when there is no GridObject. Otherwise the cost depends on the current level.
		/// </summary>
		public float rearmCost
		{
			get
			{
				float cost = 0;	
				if (gridObject)
				{
					cost = gridObject.unitDefinition.GetProperty(UnitPropertyType.RearmCost, level);	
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
		
		public MapObject mapObject
		{
			get
			{
				if (gridObject == null)
					return null;
				
				return gridObject.mapObject;
			}
		}
		
		public int level 
		{
			get 
			{
				// Falls back to level 1 when the grid object has no map object.
				int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
				return level;
			}
		}
		
		void Awake ()
		{
		}
		
		void Start ()
		{
			if (gridObject)
			{
				float attackRange = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
				targetTracker.range = new Vector3(attackRange, attackRange, attackRange);
			}
			
			// A trap still under construction keeps its default armed state and gets no detonated
			// effect.
			if (mapObject && !mapObject.underConstruction)
			{
				if (mapObject.trapState == "armed") 
				{
					isArmed = true;
				}
				else
				{
					isArmed = false;
						
					if (detonatedEffect == null) 
					{
						// Parenting the effect keeps it with the mine. Rearm's success callback
						// later unparents it and despawns it.
						detonatedEffect = PoolManager.Pools["main"].Spawn("Detonated_Trap", transform.position, Quaternion.identity);
						detonatedEffect.parent = transform;
					} 
				}					
			}
			
			// A missing map object counts as finished here, so the mine still hides and tracks.
			if (attackMode && (mapObject == null || !mapObject.underConstruction)) 
			{
				Hide (); 
				EnableTracker();
			} 
			else 
			{
				DisableTracker();
			}
		}
		
		void Update ()
		{
			// isTriggered latches after the first target is found, so each mine fires at most
			// once.
			if (attackMode && !isTriggered) 
			{
				target = SelectTarget(); 
				
				if (target != null) 
				{
					Reveal();
					isTriggered = true;
					// Trigger runs 0.25 s after the reveal and fires at the target stored in the
					// target field.
					Invoke("Trigger", 0.25f);
				}
			}
		}
		
		void Hide()
		{
			if (gridObject.baseSprite == null)
				gridObject.UpdateBuildingView();
			
			if (gridObject.baseSprite) 
			{
				gridObject.baseSprite.enabled = false;
			}
			
			if (gridObject.structureSprite) 
			{
				gridObject.structureSprite.enabled = false;
			}
		}
		
		void Reveal()
		{
			if (gridObject.baseSprite) 
			{
				gridObject.baseSprite.enabled = true;
			}
			
			if (gridObject.structureSprite) 
			{
				gridObject.structureSprite.enabled = true;
			}
		}
		
		public void Trigger()
		{
			if (gridObject.structureSprite) 
			{
				gridObject.structureSprite.enabled = false;
			}
			
			SpawnPool pool 		= PoolManager.Pools[poolName];
			// The local named transform shadows the component property, so the spawn position has
			// to be read through this.transform.
			Transform transform = pool.Spawn (spawnPrefab, this.transform.position, Quaternion.identity);			
			Projectile projectile = transform.GetComponent<Projectile>();			
			projectile.damage.damage = gridObject.unitDefinition.GetProperty(UnitPropertyType.Damage, level);
			projectile.damage.splashDamage = gridObject.unitDefinition.GetProperty(UnitPropertyType.AreaDamage, level);
			
			// For this id, the splash radius is set to 3. Other ids keep whatever radius the
			// prefab's Projectile already has.
			if(gridObject.mapObject.idString.Equals("air_bomb"))
				projectile.damage.splashRadius = 3;
			
			projectile.gameObject.layer = gameObject.layer;
			projectile.target = target;
			
			// The projectile damages only the opposing side's layer, based on which side this
			// mine's layer belongs to.
			if (gameObject.layer == GameConfig.PlayerUnitLayer) 
			{
				projectile.damage.layerMask = (1 << GameConfig.EnemyUnitLayer);
			} 
			else 
			{
				projectile.damage.layerMask = (1 << GameConfig.PlayerUnitLayer);
			}
			
			if(OnlineBattleController.instance != null && OnlineBattleController.instance.started){
				OnlineBattleController.instance.triggedTraps.Add(mapObject.uniqueId);
			}
		}
		
		public void EnableTracker()
		{
			// The tracker takes the mine's own layer and watches the opposing layer, using the
			// same side choice as Trigger.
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
			targetTracker.enabled = false;
		}
		
		void OnDestroy ()
		{
			// Nothing to cleanup yet :D
		}
		
		public void Rearm()
		{
			if (!isArmed)
			{
				UnitDefinition unitDefinition = gridObject.unitDefinition;		
				
				float reArmCost = 0f;		
				// If the definition has no rearm cost, the method stops before any gold is
				// charged.
				if(!unitDefinition.TryGetProperty(UnitPropertyType.RearmCost, mapObject.level, out reArmCost)){
					MasterAudio.PlaySoundAndForget("UI Error");
					UnityEngine.Debug.LogError("Unit Has NO REARM COST!");
					return;
					
				}
				
				if (Game.instance.ChargeResource(ResourceType.Gold, reArmCost))
				{				
					// The armed flag is set before the server answers. The error callback sets it
					// back to false and refunds the same reArmCost.
					isArmed = true;
					GSRequestData data = new GSRequestData();
					data.AddNumber("uniqueId", gridObject.mapObject.uniqueId);
					data.AddString("state", "armed");
					GameClient.SendEventRequest("MAP_UPDATE_UNIT", "EVENT_DATA", data, (LogEventResponse response) => {
						// Sprite variant 1 is the armed appearance.
						gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level, 1, false);
						detonatedEffect.parent = null;
						PoolManager.Pools["main"].Despawn(detonatedEffect);
						PoolManager.Pools["main"].Spawn("Trap_Rearm", transform.position, Quaternion.identity);
						MasterAudio.PlaySoundAndForget("se_021");
					}, (LogEventResponse errorResponse) => {
						isArmed = false;
						Game.instance.AddResource(ResourceType.Gold, reArmCost);
						ContextWidget.UpdateDisplay();
						MasterAudio.PlaySoundAndForget("UI Error");
					});
				}	
				else
				{	
					AlertPanel.LocalizedShow("rearmError", "rearmErrorText", null);
					MasterAudio.PlaySoundAndForget("UI Error");
				}	
				
				
			}
			else 
			{
				Debug.Log ("The spring trap is already armed.");
				MasterAudio.PlaySoundAndForget("UI Error");
			}
		}
		
		/// <summary>
		/// Only sets the flag. Its effect on hiding and tracking depends on Start running
		/// afterwards.
		/// </summary>
		public override void EnterAttackMode(){
			attackMode = true;
		}
	}
}
