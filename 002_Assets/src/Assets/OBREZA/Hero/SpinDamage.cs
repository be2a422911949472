/*
 * Hero spin attack that hits everything around the caster instead of aiming at a target. The sound
 * group comes from the skill definition's sfx. OnSkill, fired by the animation event or called
 * directly when there is no animator, damages each Health within 2.5 units on a layer other than
 * the caster's and spawns two dust puffs.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

using OBREZA;
using OBREZA.UI.Attack;

public class SpinDamage2 : BaseHeroSkill
{
    float range = 2.5f;
    string soundGroup = string.Empty;

    void Start()
    {
        if (character && character.animationEventListener)
        {
            character.animationEventListener.OnSkill += OnSkill;
        }
    }

	/// <summary>
	/// Calls the base first, so multiplier is set from potency before the sound group is stored.
	/// </summary>
	public override void SetDefinition (SkillDefinition skillDef)
	{
		base.SetDefinition (skillDef);
		soundGroup = skillDef.sfx;
	}

    protected override IEnumerator Run()
    {
        if (character && character.animator)
        {
            character.animator.SetTrigger("skill");
        }
        else
        {
            OnSkill();
        }

        yield return new WaitForSeconds(2f);
    }

    void OnSkill()
    {
        if (!string.IsNullOrEmpty(soundGroup))
        {
            MasterAudio.PlaySoundAndForget(soundGroup);
        }

        // Centred on the caster, so no targeter or target is needed; only colliders on layers
        // other than the caster's are damaged.
        Collider[] colliders = Physics.OverlapSphere(transform.position, range);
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

        // The puffs sit diagonally, one unit in x and z on either side of the caster.
        PoolManager.Pools["main"].Spawn("DashPuff_Left", transform.position + new Vector3(-1f, 0f, -1f), Quaternion.identity);
        PoolManager.Pools["main"].Spawn("DashPuff_Right", transform.position + new Vector3(1f, 0f, 1f), Quaternion.identity);
    }
}
