/*
 * A one-shot self-destroying attack. On the attack animation event, or at once when there is no
 * animator, every Health within splashRadius on a different layer takes the unit's AreaDamage. The
 * unit then damages itself by its hitpoints, spawns an explosion effect and plays its sound.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;
using UnityEngine;

public class WallBreak : BaseAbility
{
	private Transform target;
	public float splashRadius = 1.2f;
	public string soundGroup = string.Empty;
	
	void Start()
	{
		if (character && character.animationEventListener)
		{
			character.animationEventListener.OnAttack += OnAttack;
		}
	}
	
	protected override IEnumerator Run()
	{
		target = targeter.target;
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
		if (target)
		{
			Collider[] cols = Physics.OverlapSphere(transform.position, splashRadius);
			float areaDamage = character.unitDefinition.GetProperty(UnitPropertyType.AreaDamage, character.level);
			
			foreach (Collider col in cols)
			{
				// Colliders on this object's own layer, including its own, are skipped.
				if (col.gameObject.layer == gameObject.layer)
				{
					continue;
				}
				
				Health health = col.GetComponent<Health>();
				GridObject gridObject = col.GetComponent<GridObject>();
				if (health != null)
				{
					health.Damage(areaDamage, specialAttackFlags, specialAttackMultiplier);
				}
			}
		}
		
		// This self-damage equal to current hitpoints runs whether or not a target was set.
		character.health.Damage(character.health.hitpoints, specialAttackFlags, specialAttackMultiplier);
		PoolManager.Pools["main"].Spawn("Wallbreaker_Explosion", transform.position, Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f)));
		
		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySoundAndForget(soundGroup);
		}
	}
}
