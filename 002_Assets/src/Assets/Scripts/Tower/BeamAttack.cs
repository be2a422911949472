/*
 * Tower beam attack that holds up to one target per LineRenderer in beams. AddTarget queues
 * targets. Each frame Update drops targets that are gone or out of range, draws a beam and a
 * pooled hit effect for each remaining target, and hides the spare slots. Run deals damage to
 * every current target. In single-target mode Activate starts a beam timer, and damage is scaled
 * by damageScalingCurve at the time the beam has been on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// 充填してから、targetの座標に照射させ, ダメージを与える.
/// </summary>
public class BeamAttack : BaseAbility {
    public float range = 9.0f;

    //target
    List<Transform> targets = new List<Transform>();

    // beam graphics
    public LineRenderer[] beams;
    public Transform source;

    private bool  beamIsOn;
    private float beamTime;

	/// <summary>
	/// Slot i pairs with beams[i], so the beams array can hold at most five entries.
	/// </summary>
	Transform[] effect = new Transform[5];

    public AnimationCurve damageScalingCurve;

    private Damage _damage;
    public int maxTargets {
        get {
            return beams.Length;
        }
    }

    public int targetCount {
        get {
            return targets.Count;
        }
    }


    /// <summary>
    /// Single-target mode caps the list at one, however many beams exist.
    /// </summary>
    public bool canAcceptTarget {
        get {
            if( isSingleTargetMode ) {
                return targetCount < 1;
            }
            else
                return targetCount < maxTargets;
        }
    }

    public bool isSingleTargetMode {
        get;set;
    }

    public Vector3 sourcePt {
        get {
            Vector3 result = Vector3.zero;
            if( source != null ) {
                result = source.position;
            }
            return result;
        }
    }

    public Damage damage {
        get {
            if( !_damage )
                _damage = GetComponent<Damage>();
            return _damage;
        }
    }

    private Camera _beamCamera;

    /// <summary>
    /// Resets the beam timer and prunes stale targets first so freed slots can be reused, then
    /// appends only if a beam is free; duplicates are not checked here, and ContainsTarget is there
    /// for callers.
    /// </summary>
    public void AddTarget( Transform target ) {
        beamTime = 0;
        UpdateTargets();
        if( targetCount < maxTargets )
            targets.Add( target );
    }

    public bool ContainsTarget( Transform target ) {
        return targets.Contains( target );
    }

    /// <summary>
    /// The timer starts only when the beam turns on, so further activations keep advancing along
    /// the damage curve.
    /// </summary>
    public override bool Activate() {
        bool result = base.Activate();
        if( result ) {
            if( isSingleTargetMode ) {
                if( !beamIsOn ) {
					beamIsOn = true;
					beamTime = 0.0f;
                }
            }

        }
        return result;
    }

    protected override void Update(){
        base.Update();
		if( _beamCamera == null ){
			_beamCamera = NGUITools.FindCameraForLayer( gameObject.layer );
		}

        if( beamIsOn )
            beamTime += GameTime.deltaTime;

        if( targets.Count > 0 ){
            UpdateTargets();

            // there may be no targets after update
            if( targets.Count <= 0 ) {
                DisableBeams();
                return;
            }

            for( int i = 0; i < targets.Count; i++ ){
                Transform target = targets[ i ];
                beams[ i ].gameObject.SetActive( true );
                Vector3 colliderOffset = Vector3.zero;
                BoxCollider collider = target.GetComponent<BoxCollider>();
                if( collider != null ) {
                    colliderOffset = collider.center;
                }

				//Spawn the Effect and track this Effect
				if (effect[i] == null){
					effect[i] =  PoolManager.Pools["main"].Spawn("InfernoTower_BeamHit",target.position, Quaternion.Euler(-90, 0, 0));
				}

                Vector3 targetPt = target.position + colliderOffset;
                Vector3 direction = new Vector3(-0.5f, -0.7f, 0.5f).normalized;
                Vector3 inverseDirection = direction * -1.0f;
                // Projects the target to the screen and back along a camera ray, then takes the
                // point at the same distance from the camera as the source, so the beam end lines
                // up with the target on screen at the source's depth.
                Ray targetCameraRay = _beamCamera.ScreenPointToRay( _beamCamera.WorldToScreenPoint( targetPt ) );
                Ray sourceCameraRay = _beamCamera.ScreenPointToRay( _beamCamera.WorldToScreenPoint( sourcePt ) );
                float dist1 = Vector3.Distance( sourceCameraRay.origin, sourcePt );
                Vector3 worldTargetPt = targetCameraRay.GetPoint( dist1 );
                // The hit effect sits half a unit nearer the camera than the beam end.
                Vector3 worldTargetPtForEffect = targetCameraRay.GetPoint( dist1 - 0.5f );
                float dist2 = ( targetPt.y - sourcePt.y ) / direction.y;
                targetPt = targetPt + inverseDirection * dist2;
                float visualLength = 25.0f;
                beams[ i ].SetPosition( 0, sourcePt );
				beams[ i ].SetPosition( 1, worldTargetPt );
				effect[i].position = worldTargetPtForEffect;

				if( !beams[ i ].gameObject.activeSelf ){
					beams[ i ].gameObject.SetActive( true );
				}
				if( !effect[i].gameObject.activeSelf ){
					effect[i].gameObject.SetActive( true );
				}
                // Texture tiling is dist1 / 25, so a dist1 of 50 repeats the texture twice.
                beams[ i ].GetComponent<Renderer>().material.mainTextureScale = new Vector2( dist1 / visualLength, 1.0f );
            }
            // Slots beyond the current target count are hidden.
            for( int i = targets.Count; i < beams.Length; i++ ) {
                beams[ i ].gameObject.SetActive( false );
				if( effect[ i ] != null ) {
					effect[ i ].gameObject.SetActive( false );
				}
            }
        }
        else
        {
            beamIsOn = false;
            DisableBeams();
        }


    }

	void OnDisable(){
		for (int i = 0; i < effect.Length; i++) {
			if (effect [i] != null) {
				Destroy (effect [i].transform.gameObject);
			}
		}
	}

    public void StopBeam() {
        beamIsOn = false;
        targets.Clear();
        DisableBeams();
    }

    /// <summary>
    /// Keeps targets that still exist and are in range; in any infernoMode other than MultiTarget
    /// only the first of them survives.
    /// </summary>
    void UpdateTargets(){
        List<Transform> newTargets = new List<Transform>();
        foreach( Transform target in targets ){
            if( target != null && InAttackRange( target ) ) {
                if( gridObject.mapObject.infernoMode == OBREZA.InfernoTower.Mode.MultiTarget ) {
                    newTargets.Add( target );
                }
                else {
                    if( newTargets.Count < 1 )
                        newTargets.Add( target );
                }
            }
        }
        targets = newTargets;
    }

    /// <summary>
    /// Range is measured on the ground plane with heights zeroed, so a target high above still
    /// counts if it is within range horizontally.
    /// </summary>
    bool InAttackRange( Transform target ){
        Vector3 sourcePt = transform.position;
        Vector3 targetPt = target.position;
        sourcePt.y = 0;
        targetPt.y = 0;
        return Vector3.Distance( sourcePt, targetPt ) <= range;
    }

    void DisableBeams(){
        foreach( LineRenderer beam in beams ) {
            beam.gameObject.SetActive( false );
        }

		for (int i = 0; i < effect.Length; i++) {
			if (effect[i] != null) {
				effect[i].gameObject.SetActive(false);
			}
		}
    }

    /// <summary>
    /// A target takes full damage unless single-target mode has the beam on, in which case the
    /// curve at beamTime sets the factor; e.g. a curve value of 2 at 3 s doubles the hit. The sound
    /// plays once per target.
    /// </summary>
    protected override IEnumerator Run() {
        UpdateTargets();

        for( int i = 0; i < targets.Count; i++ ) {
            Transform target = targets[ i ];
            if( isSingleTargetMode && beamIsOn ) {
                float scaleFactor = damageScalingCurve.Evaluate( beamTime );
                damage.DealDamage( target, scaleFactor );
            }
            else {
                damage.DealDamage( target, 1f );
            }
			MasterAudio.PlaySoundAndForget("se_070");
        }

        yield break;
    }
}
