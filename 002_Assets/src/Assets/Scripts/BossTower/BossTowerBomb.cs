/*
 * Boss area-blast skill: Run triggers the attack animation and subscribes, and the animator's
 * attack event plays the optional sound, spawns the prefab named by UpdateParameters at the tower,
 * and damages every enemy within zone range plus halfSize.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;

public class BossTowerBomb : BaseBossTowerSkill {
    public bool setSpeedToCooldown;
    public string soundGroup = string.Empty;

    public Transform source;

    public List<Character> targets;

    /// <summary>
    /// Without an Animator nothing subscribes and no attack follows; this target list is replaced
    /// when the hit lands.
    /// </summary>
    protected override IEnumerator Run() {

        targets = FindTargets();


        if( _animator != null ) {
            SubscribeToAnimator();
            _animator.SetTrigger("attack");
        }
        yield break;
    }

    public override void UpdateParameters( string param1, string param2 ) {
        prefabName = param1;
    }

    public override void OnAttack() {
        UnSubscribeToAnimator();
        StartCoroutine(_DoAttack());
    }


    IEnumerator _DoAttack() {
        Debug.Log("Do Attack: Boss Bomb ");
        if( ! string.IsNullOrEmpty( soundGroup ) ) {
            MasterAudio.PlaySoundAndForget( soundGroup );
        }
        Transform spawned = pool.Spawn( prefabName, transform.position, Quaternion.Euler( new Vector3( 90, 0, 0 ) ) );

        // Targets are found again at impact, so damage uses where enemies are now rather than
        // where they were when the animation started.
        targets = FindTargets();
        foreach( Character target in targets ) {
            target.health.Damage( attackPower, specialAttackFlags, specialAttackMultiplier );
        }


        yield return null;
    }

    public override bool HasTarget() {
        return HasEnemyTargetWithinRange( bossTower.zoneAreaAttackRange + bossTower.halfSize );
    }

    public override List<Character> FindTargets() {
        return EnemyTargetsWithinRange( bossTower.zoneAreaAttackRange + bossTower.halfSize );
    }

}
