/*
 * Hero skill that heals every active Hero on this object's layer by the caster's skillAttackPower
 * times multiplier and spawns a recovery effect on each one. Run reaches OnSkill through the skill
 * animation event, or calls it directly when there is no animator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealAll : BaseHeroSkill {
    void Start() {
        if( character && character.animationEventListener ) {
            character.animationEventListener.OnSkill += OnSkill;
        }
    }

    protected override IEnumerator Run() {
        if( character && character.animator ) {
            character.animator.SetTrigger( "skill" );
        }
        else {
            OnSkill();
        }
        yield return new WaitForSeconds( 2.0f );
    }


    void OnSkill() {
        // Scans the scene on every cast; the heal amount is worked out once and shared by all
        // allies.
        Hero[] heroes = FindObjectsOfType<Hero>();

		MasterAudio.PlaySoundAndForget("se_057");
        float healPower = character.skillAttackPower * multiplier;

        foreach( Hero hero in heroes ) {
            if( hero.gameObject.layer == gameObject.layer ) {
                hero.character.health.Heal( healPower );
				PathologicalGames.PoolManager.Pools["main"].Spawn("RecoveryHero_SkillVfx",hero.transform.position,Quaternion.identity);
            }
            else {
                Debug.Log( "Not healing because layer wrong" );
            }
        }

    }
}
