/*
 * Fires pooled projectiles at the targeter's target, timed to an animation event where an animator
 * exists. Start hooks OnAttack to the character's AnimationEventListener, or to every child
 * listener when there is no character, and collects their animators. Run captures the target and
 * fires the "attack" trigger, so the animation calls OnAttack later; with no animator it calls
 * OnAttack at once. OnAttack picks a launch point, spawns the prefab named prefabName from the
 * pool, and copies this ability's target, layer, damage, heal and knockback settings onto the
 * Projectile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

public class Shoot : SpawnPoolAbility
{
	public bool setSpeedToCooldown;
	public Transform source;
	public bool retargetOnComplete;
	
	private Transform target;
	private Animator _animator;
	private TargetTracker _targetTracker;
	public Vector3 variance = Vector3.zero;
	public string soundGroup = string.Empty;
	public string animationName = string.Empty; 
	
	private List<Animator> animators = new List<Animator>();

	void Start()
	{
		if (character)
		{
			character.animationEventListener.OnAttack += OnAttack;
			_animator = character.animationEventListener.GetComponent<Animator>();
			_targetTracker = character.targetTracker;
		}
		else
		{
			// Without a character, every AnimationEventListener in the children feeds OnAttack,
			// and those that carry an Animator are triggered in Run.
			foreach (AnimationEventListener e in GetComponentsInChildren<AnimationEventListener>())
			{
				e.OnAttack += OnAttack;

				Animator animator = e.GetComponent<Animator>();
				if (animator != null)
				{
					animators.Add(animator);
				}
			}

			_targetTracker = GetComponent<TargetTracker>();
		}
	}
	
	protected override IEnumerator Run()
	{
		target = targeter.target;
		if (_animator != null)
		{
			_animator.SetTrigger("attack");
		}
		else if (animators.Count > 0)
		{
			int i = 0;
			while (i < animators.Count)
			{
				Animator animator = animators[i];
				// Animators on inactive objects are left untriggered.
				if (animator.gameObject.activeSelf)
				{
					animator.SetTrigger("attack");
				}
				
				++i;
			}
		}
		else
		{
			OnAttack();
		}
		
		if (retargetOnComplete)
		{
			// The target is cleared right after the trigger, before the animation event fires;
			// OnAttack still uses the copy captured in Run.
			targeter.target = null;
		}
		
		yield break;
	}

	public override void UpdateWillSkillDef( OBREZA.SkillDefinition def )
	{
		base.UpdateWillSkillDef(def);
		
		soundGroup = def.sfx;
	}

	public override void UpdateParameters( string param1, string param2 )
	{
		prefabName = param1;
		// Only the exact string "retarget" turns retargeting on; other values leave the flag as it
		// was, and a null param2 throws.
		if (param2.Equals("retarget"))
		{
			retargetOnComplete = true;
		}
	}

	private void OnAttack()
	{
		if (!string.IsNullOrEmpty(animationName))
		{
			gridObject.PlayArtRootAnimation(animationName);
		}
		
		if (!string.IsNullOrEmpty(soundGroup))
		{
			MasterAudio.PlaySoundAndForget(soundGroup);
		}
		
		if (target)
		{
			Vector3 s = Vector3.zero;
			if (source != null)
			{
				s = source.transform.position;
			}
			else
			{
				// Without an explicit source, the shot starts at this object's position plus its
				// BoxCollider center, if it has one.
				s = transform.position;
				BoxCollider boundsBox = GetComponent<BoxCollider>();
				if (boundsBox != null)
				{
					s += boundsBox.center;
				}
			}
			
			if (variance != Vector3.zero)
			{
				// Example: a variance of (0.5, 0, 0.5) moves the launch point by a random amount
				// between -0.5 and 0.5 on x and z.
				s.x += Random.Range(-variance.x, variance.x);
				s.y += Random.Range(-variance.y, variance.y);
				s.z += Random.Range(-variance.z, variance.z); 
			}
			
			Transform t = pool.Spawn(prefabName, s, Quaternion.identity);
			// Cannons and mortars also spawn a smoke effect at the same launch point.
			if (transform.GetComponent<Cannon>() != null || transform.GetComponent<OBREZA.Mortar>() != null )
			{
                pool.Spawn("Cannon_Smoke",s, Quaternion.identity);
			}

			// Apply targeter specific attributes.
			Projectile p = t.GetComponent<Projectile>();
			// The projectile takes the shooter's layer, and its damage and heal masks come from
			// the shooter's TargetTracker.
			p.gameObject.layer = gameObject.layer;
			p.target = target;
		
			if( p.damage != null ) {
				p.damage.damage = damage;
				p.damage.splashDamage = areaDamage;
				p.damage.layerMask = _targetTracker.targetLayers;
				p.damage.specialMultiplier = specialAttackMultiplier;
				p.damage.specialAttackFlags = specialAttackFlags;
			}
		
			if( p.knockback != null ) {
				p.knockback.layerMask = _targetTracker.targetLayers;
				p.knockback.targetRadius = p.damage.splashRadius;
			}
			
			if( p.heal != null ) {
				p.heal.damage = damage;
				p.heal.splashDamage = areaDamage;
				p.heal.layerMask.value = _targetTracker.targetLayers.value;
			}
		
			if (setSpeedToCooldown)
			{
				// When the flag is set, the cooldown value is reused as the projectile speed.
				p.speed = cooldown;
			}
		}
	}

}
