/*
 * Runs a spring trap that, in attack mode, lies hidden behind a trigger collider and launches
 * enemy characters toward a point behind it. Start creates that launch target as a child object.
 * It then restores the armed or disarmed sprite from trapState and sets the collider mode and
 * visibility from attackMode and the armed flag. It also reads the range. The first Character that
 * enters the trigger or collides with the trap reveals it, and 0.25 s later Trigger runs. Trigger
 * flings enemy characters within range, skipping heavy ones, until a capacity budget of 15 is used
 * up. Rearm charges gold first and lets the server reply confirm or roll back the change.
 */
using UnityEngine;
using Apex.Common;

using PathologicalGames;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace OBREZA
{
	public class SpringTrap : MapObjectController
	{	
		[SerializeField]
		GameObject mechanismGameObject = null;
		[SerializeField]
		GameObject triggeredGameObject = null;
		Transform detonatedEffect;
		
		/// <summary>
		/// Used as the overlap radius in Trigger. It stays 1 when the definition has no
		/// AttackRange.
		/// </summary>
		float range = 1;
		
		[AttributeProperty]
		public int exceptionsMask;

		bool attackMode;
		bool isTriggered;
		
		bool _isArmed = true;
		public bool isArmed
		{
			get { return _isArmed; }
			set { _isArmed = value;}
		}
		
		public float rearmCost
		{
			get
			{
				float cost = 0f;
				
				if(gridObject)
				{
					// Falls back to level 1 when there is no map object.
					int level = gridObject.mapObject ? gridObject.mapObject.level : 1;
					cost = gridObject.unitDefinition.GetProperty(UnitPropertyType.RearmCost, level);
				}
				
				return cost;
			}
		}
		
		/// <summary>
		/// Child object that every sprung character's Projectile flies toward.
		/// </summary>
		GameObject springToTarget;
		
		void Awake ()
		{
		}
		
		void Start ()
		{
			springToTarget = new GameObject("SpringTarget");
			springToTarget.transform.parent = transform;
			// The launch point sits 50 units along the trap's local negative z axis.
			springToTarget.transform.localPosition = new Vector3(0, 0, -50);
			
			if (mapObject) 
			{
				if (mapObject.trapState == "armed") 
				{
					isArmed = true;
					// Sprite variant 1 means armed and variant 2 means disarmed.
					gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level, 1, false);
				}
				else
				{
					isArmed = false;
					gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level, 2, false);
						
					if (detonatedEffect == null) 
					{
						detonatedEffect = PoolManager.Pools["main"].Spawn("Detonated_Trap", transform.position, Quaternion.identity);
						detonatedEffect.parent = transform;
					}
				}					
			}
			
			// Only an armed trap in attack mode becomes a hidden trigger. Any other trap stays
			// solid and visible, so OnCollisionEnter handles contact in that case.
			if (attackMode && isArmed) 
			{
				collider.isTrigger = true; 
				Hide (); 
			} 
			else 
			{
				collider.isTrigger = false;
				Reveal();
			}
			
			if (gridObject.unitDefinition.HasProperty(UnitPropertyType.AttackRange))
			{
				range = gridObject.unitDefinition.GetProperty(UnitPropertyType.AttackRange, gridObject.mapObject ? gridObject.mapObject.level : 1);
			}
		}
		
		/// <summary>
		/// Disables every Collider component on this object.
		/// </summary>
		void DisableColliders()
		{
			Collider[] colliders = GetComponents<Collider>();
			foreach (Collider collider in colliders) 
			{
				collider.enabled = false;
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
			
			// The show animation plays only in attack mode. Trigger later stops it and resets the
			// art root's pose.
			if (attackMode)
			{
				gridObject.PlayArtRootAnimation("SpringTrapShow");
			}
		}
		
		public void Rearm(){
			if(!isArmed){
				UnitDefinition unitDefinition = gridObject.unitDefinition;
				float reArmCost = 0f;
				// If the definition has no rearm cost, the method stops before any gold is
				// charged.
				if(!unitDefinition.TryGetProperty(UnitPropertyType.RearmCost, mapObject.level, out reArmCost)){		
					MasterAudio.PlaySoundAndForget("UI Error");
					UnityEngine.Debug.LogError("Unit Has NO REARM COST!");
					return;
					
				}
				if(Game.instance.ChargeResource(ResourceType.Gold,reArmCost))
				{		
					
					// The armed flag is set before the server answers. The error callback sets it
					// back to false and refunds the same reArmCost.
					isArmed = true;
					GSRequestData data = new GSRequestData();
					data.AddNumber("uniqueId", gridObject.mapObject.uniqueId);
					data.AddString("state","armed");
					GameClient.SendEventRequest("MAP_UPDATE_UNIT", "EVENT_DATA", data, (LogEventResponse response) => 
					{
						gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level,1,false);
						detonatedEffect.parent = null;
						PoolManager.Pools["main"].Despawn(detonatedEffect);
						PoolManager.Pools["main"].Spawn("Trap_Rearm", transform.position, Quaternion.identity);
						MasterAudio.PlaySoundAndForget("se_021");
					},
					(LogEventResponse errorResponse) =>
					{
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
				MasterAudio.PlaySoundAndForget("UI Error");
			}
		}
		
		public void Trigger()
		{
			// Switches to the disarmed sprite and fixes the art root at the origin with a 45/-45
			// degree rotation.
			gridObject.structureSprite.sprite = gridObject.unitDefinition.LoadStructureSprite(mapObject.level,2,false);
			gridObject.artRootAnimation.Stop();
			gridObject.artRootTransform.localPosition = Vector3.zero;
			gridObject.artRootTransform.localEulerAngles = new Vector3(45,-45,0);
			isArmed = false;
			
			// Every collider whose bounds touch the sphere of radius range around the trap is
			// collected. The loop below then filters them.
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, range);
			LayerMask layerMask = 0;
			
			if (gameObject.layer == GameConfig.PlayerUnitLayer) 
			{
				layerMask.value = (1<<GameConfig.EnemyUnitLayer);
			}
			else
			{
				layerMask.value = (1<<GameConfig.PlayerUnitLayer);
			}			
			
			// Characters are charged against this budget in the order OverlapSphere returns them.
			// For example, with costs 10, 8 and 5, the first is sprung (sum 10). The second is
			// skipped because 18 > 15. The third is sprung, bringing the sum to 15.
			float maxCost = 15;
			float costSum =0;
			
			MasterAudio.PlaySoundAndForget("se_080");
			
			foreach(Collider collider in hitColliders)
			{
				// Keeps only colliders on the opposing side's layer.
				if((1 << (collider.collider.gameObject.layer) & layerMask.value) != 0)
				{
					GameObject affectedObject = collider.collider.gameObject;
					
					// Bodies with mass of 10 or more are skipped before any cost is counted, so
					// they use none of the budget.
					if(affectedObject.rigidbody != null && affectedObject.rigidbody.mass >= 10)
						continue;
					
					Character character = collider.collider.gameObject.GetComponent<Character>();
					if(character != null && character.enabled)
					{							
						// The capacity cost is always read at level 1.
						float cost = character.unitDefinition.GetProperty(UnitPropertyType.CapacityCost ,1);
						if(costSum + cost > maxCost)
						{
							UnityEngine.Debug.Log("Not Springing "+character.name+" because woudl exceed max cost");
							continue;
						}
						costSum += cost;			
						UnityEngine.Debug.Log("Sprung "+character.name+" costSum = "+costSum);
												
						// Runs once for each character that is sprung.
						if(OnlineBattleController.instance != null && OnlineBattleController.instance.started){
							OnlineBattleController.instance.triggedTraps.Add(mapObject.uniqueId);
						}
						
						// Disable the character controller and 
						// deactivate the current state so that it 
						// doesn't add CC null reference to the FixedUpdate() calls
						character.enabled = false;
						
						// The Projectile is added to the character itself and aimed at
						// springToTarget, so the character is carried there.
						Projectile charToTarget = affectedObject.AddComponent<Projectile>();
						charToTarget.autoDespawn = true;
						charToTarget.speed = 3.0f;
						charToTarget.maxHeight = 25.0f;
						charToTarget.target = springToTarget.transform;
						charToTarget.faceTarget = false;
					}
				}	
			}
		}
		
		void OnTriggerEnter (Collider collider)
		{
			// isTriggered is shared with OnCollisionEnter, so only the first contact through
			// either path schedules Trigger.
			if (isTriggered || !attackMode)
				return;
			
			Character character = collider.gameObject.GetComponent<Character>();
			if (character != null)
			{
				isTriggered = true;
				Reveal();
				
				Invoke("Trigger", 0.25f);
			}
		}
		
		void OnCollisionEnter (Collision collision)
		{
			if (isTriggered || !attackMode)
				return;
			
			Character character = collision.gameObject.GetComponent<Character>();
			if (character != null)
			{
				isTriggered = true;
				Reveal();
				
				Invoke("Trigger", 0.25f);
			}
		}
		
		/// <summary>
		/// Only sets the flag. Start reads it once to choose hidden-trigger mode, while both
		/// contact handlers check it on every contact.
		/// </summary>
		void EnterAttackMode(){
			attackMode = true;
		}
	}
}
