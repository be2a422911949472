/*
 * Boss single-shot skill: Run locks onto the nearest enemy within single-target range and triggers
 * the attack animation. When the attack event fires, it spawns a projectile at the muzzle, points
 * it at the target's transform, and copies the skill's damage settings onto it.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;

public class BossTowerShoot : BaseBossTowerSkill {
    public bool setSpeedToCooldown;
    public string soundGroup = string.Empty;

    public Transform source;

    public Character target;

    protected override IEnumerator Run() {

        // The target is fixed here, before the animation plays; if it is null by the time OnAttack
        // runs, only the sound plays.
        target = FindSingleTarget();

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

        Debug.Log("Do Attack: Boss Shoot ");
        UnSubscribeToAnimator();
        if( ! string.IsNullOrEmpty( soundGroup ) ) {
            MasterAudio.PlaySoundAndForget( soundGroup );
        }

        if( target != null ) {

            // The muzzle is the source transform, or failing that this object's position offset by
            // its BoxCollider center when there is one.
            Vector3 muzzlePoint = Vector3.zero;
            if( source != null ) {
                muzzlePoint = source.transform.position;
            }
            else {
                muzzlePoint = transform.position;
                BoxCollider collider = GetComponent<BoxCollider>();
                if( collider != null ) {
                    muzzlePoint += collider.center;
                }
            }

            Transform spawned = pool.Spawn( prefabName, muzzlePoint, Quaternion.identity );

            Projectile projectile = spawned.GetComponent<Projectile>();
            projectile.gameObject.layer = gameObject.layer;
            projectile.target = target.transform;
            // Direct and splash damage both equal attackPower, and the mask limits hits to the
            // player unit layer.
            if( projectile.damage != null ) {
                projectile.damage.damage = attackPower;
                projectile.damage.splashDamage = attackPower;
                projectile.damage.layerMask = (LayerMask)(1 << GameConfig.PlayerUnitLayer);
                projectile.damage.specialAttackFlags = specialAttackFlags;
                projectile.damage.specialMultiplier = this.specialAttackMultiplier;
            }

            if( projectile.knockback != null ) {
                projectile.knockback.layerMask = (LayerMask)(1 << GameConfig.PlayerUnitLayer);
                projectile.knockback.targetRadius = projectile.damage.splashRadius;
            }

            // When the flag is set, the cooldown value is reused as the projectile speed.
            if( setSpeedToCooldown ) projectile.speed = cooldown;
        }
    }



}
