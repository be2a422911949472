/*
 * Hero skill that strikes a small area around the targeter's target. Run records the target and
 * triggers the skill animation. OnSkill, fired by the animation event or called directly when
 * there is no animator, damages every Health within 1 unit on a layer other than the caster's,
 * then plays the impact effect, the camera shake and the sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

using OBREZA;
using OBREZA.UI.Attack;

public class SingleTargetSkill : BaseHeroSkill
{
    Transform target;

    void Start()
    {
        if (character && character.animationEventListener)
        {
            character.animationEventListener.OnSkill += OnSkill;
        }

        if (character.hero != null &&
            character.hero.hero.definition.type == CharacterType.Tank_Tate)
        {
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
        // There is no fallback to the targeter here: if the recorded target is gone, the whole
        // skill, effects included, is skipped.
        if (target)
        {
            Collider[] colliders = Physics.OverlapSphere(target.position, 1f);

            foreach (Collider hit in colliders)
            {
                if (hit.gameObject.layer != gameObject.layer)
                {
                    Health health = hit.gameObject.GetComponent<Health>();

                    if (health)
                    {
                        // Damage is skillAttackPower × multiplier; for example, 80 × 1.25 = 100.
                        health.Damage((character.skillAttackPower * multiplier) , specialAttackFlags, specialAttackMultiplier);
                    }
                }
            }

            PoolManager.Pools["main"].Spawn("GroundImpact", target.position, Quaternion.identity);
            CameraShake.Shake(0.15f, 0.5f);
            MasterAudio.PlaySoundAndForget("BombTrapExplosion");
        }
    }
}
