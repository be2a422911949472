/*
 * Basic melee attack. Run records the target and triggers the attack animation. The OnAttack
 * animation event, or a direct call when there is no animator, plays the optional sound, deals
 * character.attackPower to the recorded target and spawns a hit effect beside the attacker.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using OBREZA;

public class Melee : BaseAbility
{
    Transform target;
    public bool doubleAgainstResourceContainers;

	public string soundGroup = string.Empty;
	public string effect = "Melee_Weapon";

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
	
	/// <summary>
	/// Takes the sound group from the definition's sfx; an empty value means OnAttack plays
	/// nothing.
	/// </summary>
	public override void UpdateWillSkillDef (SkillDefinition def)
	{
		base.UpdateWillSkillDef (def);
		soundGroup = def.sfx;
	}

    void OnAttack()
    {
        if (!string.IsNullOrEmpty(soundGroup))
        {
            MasterAudio.PlaySoundAndForget(soundGroup);
        }

        // Uses the target recorded in Run; if that target was destroyed before the event, no
        // damage or effect occurs.
        if (target)
        {
            Health health = target.GetComponent<Health>();

            if (health)
            {
                health.Damage(character.attackPower, specialAttackFlags, specialAttackMultiplier);

                Vector3 direction = (target.transform.position - transform.position).normalized;
                Vector3 hitPoint;

                if (character.hero != null)
                {
                    // Heroes get a jittered hit point, 0.9 to 1.1 units up and 1 to 1.5 units
                    // toward the target; for example, 1 up and 1.2 forward from the attacker.
                    hitPoint = transform.position + ((Vector3.up * UnityEngine.Random.Range(0.9f, 1.1f)) + (direction * UnityEngine.Random.Range(1f, 1.5f)));
                    PoolManager.Pools["main"].Spawn("MeleeHero_Hit", hitPoint, Quaternion.identity);
                }
                else
                {
                    // Other characters use a fixed point, 1 up and 1.5 toward the target, with the
                    // configurable effect.
                    hitPoint = transform.position + (Vector3.up + (direction * 1.5f));
                    PoolManager.Pools["main"].Spawn(effect, hitPoint, Quaternion.identity);
                }

            }
        }
    }
}
