/*
 * Drives a single pooled Spray per unit. Start spawns it once, parents it to source, to a named
 * child or to this object, and aims its damage at the opposing unit layer. Run skips a dead
 * target; otherwise it fires the attack trigger, or calls OnAttack directly when there is no
 * animator. OnAttack reloads damage, heal and layer settings from the unit definition at the
 * character's level and starts the spray. When this unit's Health reports death, the spray is
 * stopped and returned to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;
using UnityEngine;

public class SprayAttack : BaseAbility 
{
	public string poolName = "main";
	public string prefabName = "spray";
	public string sourceByName = string.Empty;
	public string soundGroup = string.Empty;
	
	[HideInInspector]
	public Spray spray;
	
	public Transform source;
	
	private SpawnPool pool;
	private Transform target;
	
	void Start()
	{
		pool = PoolManager.Pools[poolName];
		Transform xform = pool.Spawn(prefabName);
		
		spray = xform.GetComponent<Spray>();
		
		// The parent is chosen in this order: the inspector source, then a child named
		// sourceByName, then this transform.
		if (source == null)
		{	
			if (!string.IsNullOrEmpty(sourceByName))
			{
				source = transform.Find(sourceByName);
			}
			
			if (source == null)
			{
				spray.transform.parent = transform;
			}
			else
			{
				spray.transform.parent = source;
			}
		}
		else
		{
			spray.transform.parent = source;
		}
		
		// This mask is only the starting value; OnAttack replaces it with the character's
		// targetTracker layers.
		if (gameObject.layer == GameConfig.PlayerUnitLayer)
		{
			spray.damage.layerMask = 1 << GameConfig.EnemyUnitLayer;
		}
		else
		{
			spray.damage.layerMask = 1 << GameConfig.PlayerUnitLayer;
		}
		
		
		spray.transform.localScale = Vector3.one;
		// The spray sits one unit along the parent's local z axis, at unit scale.
		spray.transform.localPosition = new Vector3(0, 0, 1);
		
		if (character)
		{
			character.animationEventListener.OnAttack += OnAttack;
		}
		
		Health health = GetComponent<Health>();
		health.OnDeath += HandleOnDeath;
	}

	void HandleOnDeath (Health health)
	{
		Despawn();
	}
	
	void OnDestroy()
	{
		
	}
	
	void Despawn()
	{	
		// Setting spray to null makes any later call do nothing; the spray is unparented before it
		// goes back to the pool.
		if (spray != null)
		{
			spray.transform.parent = null;
			spray.StopSpray();
			pool.Despawn(spray.transform);
			spray = null;
		}
	}
	
	protected override IEnumerator Run()
	{
		target = targeter.target;
		Health health = target.GetComponent<Health>();
		if (health != null && health.dead)
		{
			yield break;
		}
		
		if (character && character.animator)
		{
			character.animator.SetTrigger("attack");
		}
		else
		{
			OnAttack();
		}
		
		yield break;
	}
	
	private void OnAttack()
	{
		// Without a character there are no unit stats to read, so no spray is started.
		if (target == null || character == null)
		{
			return;
		}
		
		// Example: a cooldown of 2 makes each spray last 1.
		spray.duration = cooldown * 0.5f;
		spray.target = target;
		spray.gameObject.layer = gameObject.layer;
		
		float areaDamage = character.unitDefinition.GetProperty(UnitPropertyType.AreaDamage, character.level);
		float damage = character.unitDefinition.GetProperty(UnitPropertyType.Damage, character.level);
		
		if( spray.damage != null ) {
			spray.damage.damage = damage;
			spray.damage.splashDamage = areaDamage;
			// Example: a DamageArea property of 15 gives a splash radius of 1.5.
			spray.damage.splashRadius = character.unitDefinition.GetProperty(UnitPropertyType.DamageArea, character.level) * 0.1f;
			spray.damage.layerMask = character.targetTracker.targetLayers;
			spray.damage.splashAroundTarget = true;
			spray.damage.damageOnCollision = false;
		}
		
		if( spray.heal != null ) {
			spray.heal.damage = damage;
			spray.heal.splashDamage = areaDamage;
			spray.heal.layerMask = character.targetTracker.targetLayers;
		}
		
		spray.StartSpray();
		
		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySoundAndForget(soundGroup);
		}
	}
}
