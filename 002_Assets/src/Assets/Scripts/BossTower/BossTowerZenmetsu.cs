/*
 * Boss ultimate skill that becomes available once the tower's health percent falls to
 * skillRequirementMultiplier or below, and fires only once. Run marks it used, stops GameTime,
 * shows the altar hero's cut-in for two seconds if a hero instance exists, then holds Unity's
 * timeScale at zero for half a real second. After that it restores both clocks and triggers the
 * skill animation. The animator's skill event sends out three widening rings of lightning and
 * damages each enemy in skill range by a share of that enemy's own max hitpoints.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class BossTowerZenmetsu : BaseBossTowerSkill {

    public string soundGroup = string.Empty;

    public List<Character> targets;

    public override bool conditionsMet {
        get {
            // Health percent is compared directly with skillRequirementMultiplier, so the two must
            // be on the same scale; activated blocks any repeat after the first Run.
            if( bossTower.health.percent <= bossTower.skillRequirementMultiplier && !activated ) {
                return true;
            }

            return false;
        }
    }

    bool activated;

    public override void Start() {
        base.Start();
        activated = false;
    }

    protected override IEnumerator Run() {
        activated = true;

        targets = FindTargets();

        // The WaitForSeconds below counts in Unity's scaled time, not GameTime, so the cut-in
        // delay still passes.
        GameTime.scale = 0;

        if( bossTower.heroAltar.heroInstance != null ) {
            MasterAudio.PlaySoundAndForget("se_087");
            if(bossTower.heroAltar.heroInstance.isTakenoko){
                bossTower.heroAltar.heroInstance.definition.PlayVoice( 2 );
            }
            OBREZA.UI.Attack.Cutin.DisplayHero( bossTower.heroAltar.heroInstance,false );
            yield return new WaitForSeconds( 2.0f );
        }

        // Yielding on the started coroutine waits for the real-time pause to finish before
        // GameTime is restored.
        yield return StartCoroutine( SkillPause( 0.5f ) );

        GameTime.scale = 1.0f;


        if( _animator != null ) {
            SubscribeToAnimator();
            _animator.SetTrigger("skill");
        }
        else {
            Debug.LogError("No Animator");
        }
        yield break;
    }

    /// <summary>
    /// Measures with realtimeSinceStartup because a scaled wait would never end with timeScale at
    /// zero; WaitForEndOfFrame still fires each rendered frame during the pause.
    /// </summary>
    IEnumerator SkillPause( float duration ) {
        Time.timeScale = 0;
        float realTime = Time.realtimeSinceStartup;
        MasterAudio.PlaySoundAndForget("se_088");

        while( (Time.realtimeSinceStartup - realTime) < duration ) {
            yield return new WaitForEndOfFrame();
        }
        Time.timeScale = 1;
    }

    public override void OnSkill() {
        UnSubscribeToAnimator();
        StartCoroutine( _DoAttack() );
    }

    IEnumerator _DoAttack() {
        int bullets = 16;
        float slice = 360.0f/bullets;
        // The rings sit at a quarter, a half and three quarters of skillAttackRange beyond
        // halfSize, 0.15 s apart; e.g. range 8 and halfSize 1 give radii 3, 5 and 7.
        float magnitude = bossTower.skillAttackRange * 0.25f + bossTower.halfSize;

        // First Waves strikes
        MasterAudio.PlaySoundAndForget("se_074");
        for( int i = 0; i < bullets; i ++ ) {
            float angle = slice * i;
            Vector3 direction = transform.rotation * Quaternion.AngleAxis( angle, Vector3.up ) * Vector3.forward;

            Vector3 destinationPoint = transform.position + direction * magnitude;

            Transform spawned = pool.Spawn( "LightningStrike", destinationPoint, Quaternion.identity );
        }

        yield return new WaitForSeconds( 0.15f );

        magnitude = bossTower.skillAttackRange * 0.5f + bossTower.halfSize;
        MasterAudio.PlaySoundAndForget("se_077");
        for( int i = 0; i < bullets; i ++ ) {
            float angle = slice * i;
            Vector3 direction = transform.rotation * Quaternion.AngleAxis( angle, Vector3.up ) * Vector3.forward;

            Vector3 destinationPoint = transform.position + direction * magnitude;

            Transform spawned = pool.Spawn( "LightningStrike", destinationPoint, Quaternion.identity );
            Transform spawnEffect = pool.Spawn( "Mortar_Explosion",destinationPoint, Quaternion.Euler(90,0,0));

        }

        yield return new WaitForSeconds( 0.15f );

        magnitude = bossTower.skillAttackRange * 0.75f + bossTower.halfSize;
        MasterAudio.PlaySoundAndForget("se_074");
        for( int i = 0; i < bullets; i ++ ) {
            float angle = slice * i;
            Vector3 direction = transform.rotation * Quaternion.AngleAxis( angle, Vector3.up ) * Vector3.forward;

            Vector3 destinationPoint = transform.position + direction * magnitude;

            Transform spawned = pool.Spawn( "LightningStrike", destinationPoint, Quaternion.identity );
        }

        targets = FindTargets();
        foreach( Character target in targets ) {
            // Damage scales with the target's own max hitpoints; e.g. multiplier 0.5 on a 400 hp
            // unit passes 200 to Damage together with the special flags.
            target.health.Damage(target.health.maxHitpoints *bossTower.skillAttackMultiplier, specialAttackFlags, specialAttackMultiplier );
        }
        yield return null;
    }

    public override bool HasTarget() {
        return HasEnemyTargetWithinRange( bossTower.skillAttackRange + bossTower.halfSize );
    }

    public override List<Character> FindTargets() {
        return EnemyTargetsWithinRange( bossTower.skillAttackRange + bossTower.halfSize );
    }

}
