/*
 * Hero skill that restores the caster's health by maxHitpoints times multiplier (500 times 0.2
 * heals 100), through the animation event, or directly when there is no animator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealSelf : BaseHeroSkill {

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
        character.health.Heal( character.maxHitpoints * multiplier );
		PathologicalGames.PoolManager.Pools["main"].Spawn("TwoShieldHero_Skill",transform.position,Quaternion.identity);
    }
}
