/*
 * Hero skill that strikes everything in a 90-degree fan in front of the character. Run triggers
 * the skill animation, or calls OnSkill directly when there is no animator. OnSkill casts one ray
 * per degree, gathers each distinct object hit, damages those with Health on another layer, and
 * spawns the skill effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FanAreaAttack : BaseHeroSkill {
    private float range = 3.0f;
    private float angle = 90;

    public string soundGroup = "se_091";

    /// <summary>
    /// The handler stays attached to the listener, so each later skill animation event runs
    /// OnSkill.
    /// </summary>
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


    /// <summary>
    /// Sound and damage multiplier come from the definition; range and fan angle stay fixed.
    /// </summary>
    public override void SetDefinition( OBREZA.SkillDefinition skillDef ) {

        soundGroup = skillDef.sfx;
        multiplier = skillDef.potency;
    }

    void OnSkill(){
        List<GameObject> hitColliders = new List<GameObject>();

        float rotationOffset = character.transform.localEulerAngles.y;
        Vector3 origin = transform.position;
        origin.y += 0.02f;

        if( ! string.IsNullOrEmpty( soundGroup ) ) {
            MasterAudio.PlaySoundAndForget( soundGroup );
        }

        for( int i = 0; i < angle; i++ ) {
            // Sweeps from facing minus 45 degrees to facing plus 44 degrees in 1-degree steps;
            // neighbouring rays often hit the same collider, hence the Contains check.
            Vector3 direction = Quaternion.AngleAxis( rotationOffset - angle * 0.5f + i, Vector3.up ) * Vector3.forward;
            RaycastHit[] hits = Physics.RaycastAll( origin, direction, range );

            foreach( RaycastHit hit in hits ) {
                hit.collider.gameObject.name = "I was hit";
                if( !hitColliders.Contains( hit.collider.gameObject ) )
                    hitColliders.Add( hit.collider.gameObject );
            }

            Debug.DrawLine( origin, origin + direction * range, Color.red, 60.0f );
        }
        foreach( GameObject go in hitColliders ) {
            if( go.layer != gameObject.layer ) {

                Health health = go.GetComponent<Health>();
                if( health != null ) {
                    // Damage is the caster's skill attack power times the definition's potency.
                    health.Damage( character.skillAttackPower * multiplier, specialAttackFlags, specialAttackMultiplier );
                }
            }
        }

        // spawn vfx
		PathologicalGames.PoolManager.Pools["main"].Spawn("LanceHero_Skill", (transform.position + transform.forward * (range * 0.5f)), Quaternion.Euler(-90, 0, 0));
    }

}
