/*
 * Casts a spell at the targeter's current target, hitting either an area or a single target. Run
 * records the target and starts the skill animation. Its OnSkill event, or a direct call when
 * there is no animator, spawns an air or ground effect and deals skillAttackPower × multiplier.
 * UpdateParameters switches the skill to single-target mode.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

using OBREZA;
using OBREZA.UI.Attack;

public class LongDistanceAreaSkill : BaseHeroSkill
{
    Transform target;
	bool singleTarget;
	
    void Start()
    {
        if (character && character.animationEventListener)
        {
            character.animationEventListener.OnSkill += OnSkill;
        }

    }

    protected override IEnumerator Run()
    {
        target = targeter.target;

        if (character && character.animator)
        {
            character.animator.SetTrigger("skill");
        }
        else
        {
            OnSkill();
        }

        // The 2 s wait keeps the coroutine running after the trigger; the damage itself comes from
        // OnSkill.
        yield return new WaitForSeconds(2f);
    }
	
	/// <summary>
	/// Only the exact string "single" changes anything, and nothing here switches single mode back
	/// off.
	/// </summary>
	public override void UpdateParameters (string param1, string param2)
	{
		if (param1.Equals("single"))
		{
			Debug.Log ("singleTargetLightning");
			singleTarget=true;
		}
	}

    void OnSkill()
    {
        // Falls back to the targeter if the recorded target is gone when the event fires.
        if (target == null)
        {
            target = targeter.target;
        }
		
        if (target)
        {
            if (character.flying)
            {
                PoolManager.Pools["main"].Spawn("AirMagicHero_Skill", target.position, Quaternion.identity);
            }
            else
            {
                PoolManager.Pools["main"].Spawn("GroundMagicHero_Skill", target.position, Quaternion.identity);
            }

            if (singleTarget)
            {
                Health health = target.GetComponent<Health>();

                if (health)
                {
                    health.Damage((character.skillAttackPower * multiplier) , specialAttackFlags, specialAttackMultiplier);
                }
            }
            else
            {
                // In area mode, every collider within 2 units of the target that is on a layer
                // other than the caster's and has Health takes damage.
                Collider[] colliders = Physics.OverlapSphere(target.position, 2f);
                foreach (Collider hit in colliders)
                {
                    if (hit.gameObject.layer != gameObject.layer)
                    {
                        Health health = hit.gameObject.GetComponent<Health>();

                        if (health)
                        {
                            health.Damage((character.skillAttackPower * multiplier) , specialAttackFlags, specialAttackMultiplier);
                        }
                    }
                }
            }
        }
        else
        {
            Debug.Log("No Spell Target...");
        }
    }
}
