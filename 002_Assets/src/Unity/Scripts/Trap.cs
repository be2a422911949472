/*
 * A map trap that stays hidden until attack mode, then detonates when its Damage component deals
 * damage, spawning a pooled explosion and a sound and hiding its sprites. Start picks the
 * explosion prefab from trapType, restores the armed or detonated state from the saved map object,
 * scales damage by level from the unit definition and subscribes to the Damage events. Rearm
 * charges gold, clears the triggered flag at once and reports the armed state to the server,
 * refunding the gold and restoring the flag if the request fails.
 */
using UnityEngine;
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using PathologicalGames;
using Apex;

public class Trap: MapObjectController
{
	/// <summary>
	/// Marker spawned in Start when the saved trap is already detonated; a successful rearm
	/// despawns it.
	/// </summary>
	private Transform detonatedEffect;
	private Apex.WorldGeometry.DynamicObstacle obstacle;
	[HideInInspector]
	public bool isTriggered = false;
	public bool air = false;

	private bool attackMode = false;

	private Damage _damage;
	public Damage damage {
		get {
			if (_damage == null) {
				_damage = GetComponent<Damage>();
			}
			return _damage;
		}
	}

	public enum TrapType {
		Bomb,
		GiantBomb,
		AirBomb
	};
	public TrapType trapType;

	public string sfx = "se_077";

	public string triggerEffectPool = "main";

	public string triggerEffectPrefab = "BombTrap_Explosion";

	public string animationName = string.Empty;

	void Start ()
	{
		// Overwrites any inspector value, so the serialized triggerEffectPrefab only survives for
		// a trap type outside these cases.
		switch (trapType) {
		case TrapType.Bomb:
			triggerEffectPrefab = "BombTrap_Explosion";
			break;
		case TrapType.GiantBomb:
			triggerEffectPrefab = "GiantBomb_Explosion";
			break;
		case TrapType.AirBomb:
			triggerEffectPrefab = "Air_Bomb_Explosion";
			break;
		}

		obstacle = GetComponent<Apex.WorldGeometry.DynamicObstacle>();

		if (gridObject.mapObject != null && !mapObject.underConstruction) {
			// Any saved state other than "armed" is treated as detonated.
			if (gridObject.mapObject.trapState.Equals("armed")) {
				isTriggered = false;
			} else {
				isTriggered = true;
				if (detonatedEffect == null) {
					detonatedEffect = PoolManager.Pools["main"].Spawn("Detonated_Trap",transform.position,Quaternion.identity);
					detonatedEffect.parent = transform;
				}
			}
			// Set damage
			damage.damage = gridObject.unitDefinition.GetProperty(UnitPropertyType.Damage, gridObject.mapObject.level);
			damage.splashDamage = gridObject.unitDefinition.GetProperty(UnitPropertyType.AreaDamage, gridObject.mapObject.level);

			// Targets only the opposing layer; for example, an EnemyUnitLayer of 9 gives a mask of
			// 1 << 9 = 512.
			if (gameObject.layer == GameConfig.PlayerUnitLayer) {
				damage.layerMask = 1 << GameConfig.EnemyUnitLayer;
			} else {
				damage.layerMask = 1 << GameConfig.PlayerUnitLayer;
			}
		}

		// Outside attack mode the Damage component is disabled, so the trap cannot hit anything or
		// detonate there.
		if (attackMode && !isTriggered && (mapObject == null || !mapObject.underConstruction)) {
			Arm();
		} else if (!attackMode) {
			damage.enabled = false;
		}
		// Damage dealt calls Trigger, which detonates the trap. The OnTriggered event calls
		// Reveal, which shows the trap's sprites.
		damage.OnDealDamage += HandleOnDealDamage;
		damage.OnTriggered += HandleOnTriggered;
	}

	void HandleOnTriggered ()
	{
		Reveal();
	}

	void HandleOnDealDamage (Health health)
	{
		Trigger();
	}

	/// <summary>
	/// Arm hides the sprites so the trap is invisible to the attacker until Reveal.
	/// </summary>
	void Arm()
	{
		isTriggered = false;

		if (gridObject.baseSprite == null) {
			gridObject.UpdateBuildingView();
		}
		
		if (attackMode) {
			if (gridObject.baseSprite) {
				gridObject.baseSprite.enabled = false;
			}
			if (gridObject.structureSprite) {
				gridObject.structureSprite.enabled = false;
			}
		}

		// Raising the collider centre by 2.5 also lifts the explosion, because Trigger adds the
		// collider centre to the spawn position.
		if (air) {
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			boxCollider.center = new Vector3(0, 2.5f, 0);
		}
	}

	void Reveal()
	{		
		if (gridObject.baseSprite) {
			gridObject.baseSprite.enabled = true;
		}
		if (gridObject.structureSprite) {
			gridObject.structureSprite.enabled = true;
		}

		if (air) {
			collider.enabled = false;
		}

		if (!string.IsNullOrEmpty(animationName)) {
			gridObject.PlayArtRootAnimation(animationName);
		}
	}

	void Hide()
	{		
		if (gridObject.baseSprite) {
			gridObject.baseSprite.enabled = false;
		}
		if (gridObject.structureSprite) {
			gridObject.structureSprite.enabled = false;
		}
	}

	public bool canTrigger {
		get {
			// Blocks a second detonation once isTriggered is set. It also blocks any detonation
			// outside attack mode or while the trap is under construction.
			return (!isTriggered && attackMode && !mapObject.underConstruction);
		}
	}

	public void Trigger()
	{
		if (!canTrigger) {
			return;
		}
		Vector3 pos = transform.position;
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider != null) {
			pos = pos + boxCollider.center;
		}
		PoolManager.Pools[triggerEffectPool].Spawn(triggerEffectPrefab,pos,Quaternion.Euler(new Vector3(90,0,0)));
		if (!string.IsNullOrEmpty(sfx)) {
			MasterAudio.PlaySoundAndForget(sfx);
		}

		Hide();
		isTriggered = true;

		// The trap's id is recorded during a started online battle.
		if ((OnlineBattleController.instance != null) && OnlineBattleController.instance.started) {
			OnlineBattleController.instance.triggedTraps.Add(mapObject.uniqueId);
		}
	}

	/// <summary>
	/// Only checks that a rearm cost exists for this level, not that the player can afford it.
	/// </summary>
	public bool canRearm {
		get {
			bool can = false;

			if (isTriggered) {
				IUnitInstance unitInstance = this.As<IUnitInstance>();
				if (unitInstance != null) {
					float cost = 0;
					if (unitInstance.unitDefinition.TryGetProperty(UnitPropertyType.RearmCost, unitInstance.level, out cost)) {
						can = true;
					}
				}	
			}			

			return can;
		}
	}

	public void Rearm()
	{
		if (isTriggered) {
			IUnitInstance unitInstance = this.As<IUnitInstance>();
			if (unitInstance != null) {
				float cost = 0;
				if (unitInstance.unitDefinition.TryGetProperty(UnitPropertyType.RearmCost, unitInstance.level, out cost)) {

					if (Game.instance.ChargeResource(ResourceType.Gold,cost)) {
						// The flag is cleared before the server replies, so a repeated call cannot
						// charge gold twice. The error callback undoes this and refunds the gold.
						isTriggered = false;
						GSRequestData requestData = new GSRequestData();
						requestData.AddNumber("uniqueId",gridObject.mapObject.uniqueId);
						requestData.AddString("state","armed");
	
						GameClient.SendEventRequest("MAP_UPDATE_UNIT","EVENT_DATA",requestData,response => {
							detonatedEffect.parent = null;
							PoolManager.Pools["main"].Despawn(detonatedEffect);
	
							PoolManager.Pools["main"].Spawn("Trap_Rearm",transform.position,Quaternion.identity);
							MasterAudio.PlaySoundAndForget("se_021");
						},
						errorResponse => { // didn't submit
							isTriggered = true;
							Game.instance.AddResource(ResourceType.Gold, cost);
							ContextWidget.UpdateDisplay();
							AlertPanel.LocalizedShow("alertServerError","alertServerErrorText", null);
					});
					} else {
						MasterAudio.PlaySoundAndForget("UI Error");
						Debug.Log("Rearming " + unitInstance.unitDefinition.name + " level " + unitInstance.level + " requires " + cost + " gold.");
					}
				}
			}	
		}
		
	}  

	/// <summary>
	/// Calls Rearm on every trap under the grid, and each trap is charged separately. Untriggered
	/// traps do nothing, and once gold runs out each remaining trap plays the error sound.
	/// </summary>
	public static void RearmAll()
	{
		Grid grid = GameController.instance.grid;
		Trap[] traps = grid.GetComponentsInChildren<Trap>();
		foreach (Trap trap in traps) {
			trap.Rearm();
		}
	}

	void EnterAttackMode()
	{
		attackMode = true;
	}
}
