/*
 * Defensive tower that picks targets through its TargetTracker and fires its ability at them,
 * turning a wizard model, or a takenoko model when the map object says so, to face the target.
 * Awake disables the tracker and clears its target mask, so the tower stays idle until
 * EnterAttackMode moves it to the enemy layer aimed at player units and enables tracking. Start
 * sizes the range from the unit definition, and death disables both this component and the
 * tracker.
 */
using System;
using UnityEngine;

using PathologicalGames;
using Apex.Common;

namespace OBREZA
{
	public class WizardTower : Targeter
	{	
		public Transform wizard;
		public Transform takenoko;
		
		GridObject _gridObject;
		Health _health;
		
		public GridObject gridObject
		{
			get
			{
				if (_gridObject == null)
				{
					_gridObject = gameObject.GetComponent<GridObject>();
				}
				return _gridObject;
			}
		}
		
		public MapObject mapObject
		{
			get { return gridObject.mapObject; }	
		}
		
		public Health health
		{
			get
			{
				if (_health == null)
				{
					_health = GetComponent<Health>();
				}
				return _health;
			}

		}
		
		void Awake ()
		{
			if (targetTracker != null)
			{
				targetTracker.enabled = false;
				targetTracker.targetLayers = 0;
				// The tracker is sized in Start, since Awake only disables it.
				targetTracker.perimeterLayer = gameObject.layer;
			}
			
			if (health != null)
			{
				health.OnDeath += HandleOnDeath;
			}
		}
		
		
		void Start ()
		{
			if (gridObject.unitDefinition != null && gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange))
			{
				int level = 1;
				if(mapObject != null)
				{
					level = mapObject.level;
				}
				float attackRange = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, level);
				targetTracker.range = new Vector3(attackRange, attackRange, attackRange);
			}
		}
		
		void Update()
		{
			// The model is chosen again every frame, so a change to isTakenoko shows up at once.
			if (mapObject != null && mapObject.isTakenoko)
			{
				takenoko.gameObject.SetActive(true);
				wizard.gameObject.SetActive(false);
			}
			else
			{
				takenoko.gameObject.SetActive(false);
				wizard.gameObject.SetActive(true);
			}
			if (targetTracker != null && targetTracker.enabled && (mapObject == null || !mapObject.underConstruction))
			{
				if (target != null) {
					// Drops a target beyond range.x, measured as full 3D distance.
					if (Vector3.Distance(target.position, transform.position) > targetTracker.range.x) {
						target = null;
					}
				}
				
				if (target == null) 
				{			
					target = SelectTarget();
				}
				
				// The tower turns toward the target only when it actually fires.
				if (target != null && ability != null && ability.IsReady) 
				{
					FaceArcher(target);
					ability.Activate ();
				}
			}
		}
		
		void FaceArcher(Transform lookAtTarget)
		{	
			Vector3 relative = lookAtTarget.position - transform.position; 
			// Zeroing y keeps the models upright, so they turn only about the vertical axis.
			relative.y = 0;
			relative.Normalize();
			wizard.rotation = Quaternion.LookRotation (relative, Vector3.up);
			takenoko.rotation = wizard.rotation;
		}
		
		void InitForVillage()
		{
			gameObject.layer = LayerMask.NameToLayer("PlayerUnit");
			targetTracker.perimeterLayer = LayerMask.NameToLayer("PlayerUnit");
			// An empty mask means the tower targets nothing in the village.
			targetTracker.targetLayers = 0;
		}
		
		void InitForBattle()
		{
			gameObject.layer = LayerMask.NameToLayer("EnemyUnit");
			targetTracker.perimeterLayer = LayerMask.NameToLayer("EnemyUnit");
			targetTracker.targetLayers = (1 << LayerMask.NameToLayer("PlayerUnit"));
		}
		
		public override void EnterAttackMode()
		{
			InitForBattle();
			targetTracker.enabled = true;
		}
		
		void HandleOnDeath (Health health)
		{
			base.enabled = false;
			targetTracker.enabled = false;
		}
	}
}
