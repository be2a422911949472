/*
 * Hero skill that fires a projectile in a level straight line toward the target. Run records the
 * target and triggers the skill animation. OnSkill spawns the projectile, copies the skill's
 * damage settings onto it, and sends it to a point far beyond the target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

using OBREZA;
using OBREZA.UI.Attack;

public class StraightLine : BaseHeroSkill
{
    Transform target;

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

        yield return new WaitForSeconds(2f);
    }

    void OnSkill()
    {
        if (target == null)
        {
            target = targeter.target;
        }

        // The sound plays even when there is no target and no projectile is fired.
        MasterAudio.PlaySoundAndForget("se_120");

        if (target)
        {
            Transform t = PoolManager.Pools["main"].Spawn("Enoki_SkillWeapon", transform.position + Vector3.up, Quaternion.identity);
            Projectile p = t.transform.GetComponent<Projectile>();
            // Gives the projectile the caster's layer.
            p.gameObject.layer = gameObject.layer;
            // Direct damage and splash damage are both skillAttackPower × multiplier.
            p.damage.damage = character.skillAttackPower * multiplier;
            p.damage.splashDamage = character.skillAttackPower * multiplier;
            p.damage.specialAttackFlags = specialAttackFlags;
            p.damage.specialMultiplier = specialAttackMultiplier;

            Vector3 direction = target.position - transform.position;
            // Removing the height makes the shot travel level. Example: with the caster at the
            // origin and the target at (3, 5, 4), the direction becomes (0.6, 0, 0.8) and the
            // destination (60, 1, 80).
            direction.y = 0f;
            direction.Normalize();
            Vector3 destination = transform.position + (direction * 100f) + Vector3.up;
            p.SetDestination(destination);            
        }
    }
}
