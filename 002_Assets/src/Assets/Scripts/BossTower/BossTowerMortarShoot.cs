/*
 * Boss mortar skill that hits a ring around the tower. After the attack animation event it
 * launches 16 projectiles outward to points on a circle, waits one second, and then damages the
 * enemies whose distance lies between the tower's minimum and maximum area ranges, each plus
 * halfSize. Damage comes from the range query made after that delay.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;

public class BossTowerMortarShoot : BaseBossTowerSkill {
    public bool setSpeedToCooldown;
    public string soundGroup = string.Empty;

    public Transform source;

    public List<Character> targets;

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
        StartCoroutine( _DoAttack() );
    }


    IEnumerator _DoAttack() {
        Debug.Log("Do Attack: Boss Mortar ");
        if( ! string.IsNullOrEmpty( soundGroup ) ) {
            MasterAudio.PlaySoundAndForget( soundGroup );
        }
        int bullets = 16;
        float slice = 360.0f/bullets;
        // The landing radius is the middle of the ring plus halfSize; e.g. min 2, max 6 and
        // halfSize 1 give 5.
        float magnitude = (bossTower.areaAttackRange + bossTower.areaMinAttackRange) * 0.5f + bossTower.halfSize;

        for( int i = 0; i < bullets; i ++ ) {
            float angle = slice * i;
            // Angles are 22.5 degrees apart (360 / 16), turned about the up axis and then by the
            // tower's own rotation, so the ring follows the tower's facing.
            Vector3 direction = transform.rotation * Quaternion.AngleAxis( angle, Vector3.up ) * Vector3.forward;

            Vector3 destinationPoint = transform.position + direction * magnitude;

            // Each projectile takes this tower's layer and is sent to a ground point rather than a
            // target.
            Transform spawned = pool.Spawn( prefabName, source.transform.position, Quaternion.identity );
            Projectile projectile = spawned.GetComponent<Projectile>();
            projectile.gameObject.layer = gameObject.layer;
            projectile.targetGround = true;
            projectile.SetDestination( destinationPoint );
        }

        // Damage lands one second after launch, on whoever is in the ring at that moment.
        yield return new WaitForSeconds( 1.0f );
        targets = FindTargets();
        foreach( Character target in targets ) {
            target.health.Damage( attackPower, specialAttackFlags, specialAttackMultiplier );
        }
        yield break;
    }


    public override bool HasTarget() {
        return HasEnemyTargetWithinRange( bossTower.areaAttackRange + bossTower.halfSize, bossTower.areaMinAttackRange + bossTower.halfSize );
    }

    public override List<Character> FindTargets() {
        return EnemyTargetsWithinRange( bossTower.areaAttackRange + bossTower.halfSize, bossTower.areaMinAttackRange + bossTower.halfSize );
    }

}
