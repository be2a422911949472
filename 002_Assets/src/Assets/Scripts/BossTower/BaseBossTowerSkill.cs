/*
 * Shared base for the boss tower's attacks: it derives attack power from the tower, finds an
 * Animator, animation event listener and target tracker, lets subclasses hook the listener's
 * attack and skill events, and runs range queries over Character.AllInstances. The boss skills
 * built on it pick targets in Run, call SubscribeToAnimator and set an animator trigger. The
 * listener's event then reaches their OnAttack or OnSkill override, which calls
 * UnSubscribeToAnimator before acting so the next Run can subscribe again. Range checks compare
 * squared distances, and an enemy is any character on a different layer from this object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseBossTowerSkill : SpawnPoolAbility {

    /// <summary>
    /// Scales the tower's attack power for this skill; e.g. tower power 40 with potency 1.5 gives
    /// attackPower 60.
    /// </summary>
    public float attackPotency = 1.0f;

    BossTower _bossTower;

    /// <summary>
    /// Looks up the BossTower on this same GameObject on first read and caches it; every range
    /// query in the skills reads tower values through it.
    /// </summary>
    public BossTower bossTower {
        get {
            if( _bossTower == null )
                _bossTower = GetComponent<BossTower>();
            return _bossTower;
        }
    }

    public virtual bool conditionsMet {
        get {
            return true;
        }
    }

    public float attackPower {
        get {
            return bossTower.attackPower * attackPotency;
        }
    }

    protected Animator _animator;
    protected PathologicalGames.TargetTracker _targetTracker;
    protected AnimationEventListener _animationListener;
    public bool canTargetFlying = true;
    public bool canTargetGround = true;
    /// <summary>
    /// True between SubscribeToAnimator and UnSubscribeToAnimator, so the listener cannot receive
    /// this skill's handlers twice.
    /// </summary>
    bool  subbed;

    /// <summary>
    /// Picks the animation source in priority order: the owning character, else the hero spawned at
    /// the tower's hero altar, else components on this object and its children. The first two
    /// branches need that character to have an animation listener; the last allows none and leaves
    /// _animator null, which the boss skills check before triggering an animation.
    /// </summary>
    public virtual void Start() {
        if( character != null ) {
            _animationListener = character.animationEventListener;
            _animator = character.animationEventListener.GetComponent<Animator>();
            _targetTracker = character.targetTracker;
        }
        else if( bossTower.heroAltar.spawnedHero != null ) {
            Character little_heroine = bossTower.heroAltar.spawnedHero.character;
            _animationListener = little_heroine.animationEventListener;
            _animator = little_heroine.animationEventListener.GetComponent<Animator>();
            _targetTracker = little_heroine.targetTracker;
        }
        else {
            _animationListener = GetComponentInChildren<AnimationEventListener>();
            if (_animationListener!= null) {
                _animator = _animationListener.GetComponent<Animator>();
            }
            else {
                _animator = null;
            }
            _targetTracker = GetComponent<PathologicalGames.TargetTracker>();
        }
    }

    public virtual void OnAttack() {

    }

    public virtual void OnSkill() {

    }

    /// <summary>
    /// Needs _animationListener from Start; a second call without an unsubscribe in between only
    /// logs an error and adds nothing.
    /// </summary>
    public void SubscribeToAnimator() {
        if( subbed ) {
            Debug.LogError( "Trying to sub twice!" );
            return;
        }
        subbed = true;
        _animationListener.OnAttack += OnAttack;
        _animationListener.OnSkill += OnSkill;
    }


    /// <summary>
    /// Removes both handlers, so one animation trigger leads to one hit; calling it while not
    /// subscribed only logs an error.
    /// </summary>
    public void UnSubscribeToAnimator() {
        if( !subbed ) {
            Debug.LogError( "Unsubbing when not subbed" ); 
            return;
        }
        subbed = false;
        _animationListener.OnAttack -= OnAttack;
        _animationListener.OnSkill -= OnSkill;
    }

    /// <summary>
    /// Skips characters on this object's layer and those whose flying state the skill cannot
    /// target. With maxDistance 5 the limit is 25, so a character 4 units away (16) counts and one
    /// 6 away (36) does not.
    /// </summary>
    public bool HasEnemyTargetWithinRange( float maxDistance ) {
        float maxDistanceSqr = maxDistance * maxDistance;
        List<Character> chrs = Character.AllInstances;
        foreach( Character chr in chrs ) {
            if( chr.gameObject.layer == gameObject.layer ) { continue; }
            if( chr.flying && !canTargetFlying )
                continue;
            if( !chr.flying && !canTargetGround )
                continue;

            float sqrDistance = Vector3.SqrMagnitude( chr.gameObject.transform.position - transform.position );
            if( sqrDistance <= maxDistanceSqr ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ring test with both ends inclusive; e.g. min 2 and max 5 accept distances from 2 to 5 and
    /// reject a character 1 unit away.
    /// </summary>
    public bool HasEnemyTargetWithinRange( float maxDistance, float minDistance) {
        float maxDistanceSqr = maxDistance * maxDistance;
        float minDistanceSqr = minDistance * minDistance;
        List<Character> chrs = Character.AllInstances;
        foreach( Character chr in chrs ) {
            if( chr.gameObject.layer == gameObject.layer ) { continue; }
            if( chr.flying && !canTargetFlying )
                continue;
            if( !chr.flying && !canTargetGround )
                continue;

            float sqrDistance = Vector3.SqrMagnitude( chr.gameObject.transform.position - transform.position );
            if( sqrDistance <= maxDistanceSqr && sqrDistance >= minDistanceSqr) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same filters, but every match goes into a new list in AllInstances order; an empty list
    /// means no target.
    /// </summary>
    public List<Character> EnemyTargetsWithinRange( float maxDistance ) {
        float maxDistanceSqr = maxDistance * maxDistance;
        List<Character> chrs = Character.AllInstances;
        List<Character> rangedChrs = new List<Character>();
        foreach( Character chr in chrs ) {
            if( chr.gameObject.layer == gameObject.layer ) { continue; }
            if( chr.flying && !canTargetFlying )
                continue;
            if( !chr.flying && !canTargetGround )
                continue;

            float sqrDistance = Vector3.SqrMagnitude( chr.gameObject.transform.position - transform.position );
            if( sqrDistance <= maxDistanceSqr ) {
                rangedChrs.Add( chr );
            }
        }
        return rangedChrs;
    }

    public List<Character> EnemyTargetsWithinRange( float maxDistance, float minDistance) {
        float maxDistanceSqr = maxDistance * maxDistance;
        float minDistanceSqr = minDistance * minDistance;
        List<Character> chrs = Character.AllInstances;
        List<Character> rangedChrs = new List<Character>();
        foreach( Character chr in chrs ) {
            if( chr.gameObject.layer == gameObject.layer ) { continue; }
            if( chr.flying && !canTargetFlying )
                continue;
            if( !chr.flying && !canTargetGround )
                continue;

            float sqrDistance = Vector3.SqrMagnitude( chr.gameObject.transform.position - transform.position );
            if( sqrDistance <= maxDistanceSqr && sqrDistance >= minDistanceSqr) {
                rangedChrs.Add( chr );
            }
        }
        return rangedChrs;
    }

    /// <summary>
    /// Reach is the single-target range plus halfSize; subclasses override HasTarget and
    /// FindTargets together so both use the same range.
    /// </summary>
    public virtual bool HasTarget() {
        return HasEnemyTargetWithinRange( bossTower.singleTargetAttackRange + bossTower.halfSize );
    }

    public virtual List<Character> FindTargets() {
        return EnemyTargetsWithinRange( bossTower.singleTargetAttackRange + bossTower.halfSize );
    }

    /// <summary>
    /// After sorting, index 0 is the nearest enemy; returns null when nothing is in range.
    /// </summary>
    public virtual Character FindSingleTarget() {
        List<Character> chrs = EnemyTargetsWithinRange( bossTower.singleTargetAttackRange + bossTower.halfSize );
        chrs.Sort( Compare );
        if( chrs.Count > 0 ) {
            return chrs[0];
        }
        return null;
    }

    /// <summary>
    /// Sorts ascending by squared distance from this object, which gives the same order as true
    /// distance without a square root.
    /// </summary>
    protected int Compare( Character characterA, Character characterB ) {
        Transform a = characterA.transform;
        Transform b = characterB.transform;
        float sqrDistanceA = (a.position - transform.position).sqrMagnitude;
        float sqrDistanceB = (b.position - transform.position).sqrMagnitude;

        return sqrDistanceA.CompareTo( sqrDistanceB );
    }
}
