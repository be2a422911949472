/*
 * Applies damage from this object to Health components, either to one target or to every collider
 * in a splash sphere that passes layerMask. Hits arrive through OnCollisionEnter or
 * OnTriggerEnter, which start a coroutine that may wait collisionDamageDelay before calling
 * DealDamage; other code can also call DealDamage directly. With onlyOnce, the first hit disables
 * the component, and every damage entry point ignores calls while it is disabled, until OnSpawned
 * re-enables it. After damaging, it can push knockback and then return itself to its SpawnPool or
 * destroy itself.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class Damage : MonoBehaviour {

	public float damage = 1.0f;
	public float splashDamage = 0.0f;
	public float splashRadius = 0.0f;
	/// <summary>
	/// When true, DealDamage disables this component on its first call, so later collisions and
	/// DealDamage calls do nothing until OnSpawned runs again.
	/// </summary>
	public bool onlyOnce = true;
	/// <summary>
	/// Multiplies each hit by GameTime.deltaTime, so calling DealDamage every frame gives a rate;
	/// damage 10 with deltaTime 0.02 deals 0.2 per call.
	/// </summary>
	public bool perSecond = false;
	public bool damageOnCollision = false;
	public bool despawnOnCollision = false;
	public bool despawnOnDealDamage = false;
	public float collisionDamageDelay = 0.0f;
	public bool applyKnockback = false;
	/// <summary>
	/// Used only when the damaged Health has a non-null hero, in both the splash path and the
	/// single-target path.
	/// </summary>
	public float heroDamageMultiplier = 1.0f;
	[BitMaskAttribute(typeof(SpecialAttackType))]
	public SpecialAttackType specialAttackFlags;

    /// <summary>
    /// Filters splash victims by layer and is copied into the knockback component; the
    /// single-target path does not test it.
    /// </summary>
    public LayerMask layerMask = 0;

    public bool splashAroundTarget = true;
    public bool ignoreFlying = false;
	public float specialMultiplier = 1f;

    public delegate void DamageDelegate(Health health);
    /// <summary>
    /// Raised with the target's Health (which may be null) after a single-target hit, and with null
    /// after a splash hit or when no target was given.
    /// </summary>
    public event DamageDelegate OnDealDamage;

    public delegate void TriggerDelegate();
    public event TriggerDelegate OnTriggered;

	private OBREZA.Knockback _knockback;
	/// <summary>
	/// Looks up the Knockback component on first use and caches it.
	/// </summary>
	public OBREZA.Knockback knockback {
		get {
			if (_knockback == null) {
				_knockback = GetComponent<OBREZA.Knockback>();
			}
			return _knockback;
		}
	}

	private PathologicalGames.SpawnPool pool;
	/// <summary>
	/// Remembering the pool lets Despawn return the object to it instead of destroying it, and
	/// re-enabling undoes the disable done by onlyOnce.
	/// </summary>
	public void OnSpawned(PathologicalGames.SpawnPool pool) {
		this.pool = pool;
		this.enabled = true;
	}
	private void Despawn() {
		if (pool == null) {
			Destroy (this.gameObject);
		} else {
			pool.Despawn(this.transform);
		}
	}

    /// <summary>
    /// Draws the splash sphere around this object in the editor; it does not show a sphere centered
    /// on a target.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (splashRadius != 0f)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawSphere(transform.position, splashRadius);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (enabled)
        {
            StartCoroutine(HandleOnCollisionOrTriggerEnter(collision.collider));
        }
    }
    void OnTriggerEnter(Collider collider)
    {
        if (enabled)
        {
            StartCoroutine(HandleOnCollisionOrTriggerEnter(collider));
        }
    }
    /// <summary>
    /// Checks damageOnCollision here because the Unity callbacks only test enabled. OnTriggered
    /// fires before any delay and the target is captured before waiting; DealDamage tests enabled
    /// again after the wait.
    /// </summary>
    IEnumerator HandleOnCollisionOrTriggerEnter(Collider collider)
    {
        if (enabled && damageOnCollision)
        {
            // A collider without a Character is never treated as flying.
            if (ignoreFlying)
            {
                var targetCharacter = collider.GetComponent<Character>();
                if (targetCharacter != null && targetCharacter.flying)
                {
                    yield break;
                }
            }
			if (OnTriggered != null) {
				OnTriggered();
			}
            // When this object also has a Trap, damage is skipped if isTriggered is true once the
            // delay ends; despawnOnCollision still applies in that case.
            Trap trap = transform.GetComponent<Trap>();
            Transform targetTransform = null;
            if(collider != null) {
                targetTransform = collider.transform;
            }            if (collisionDamageDelay > 0)
            {
                yield return new WaitForSeconds(collisionDamageDelay);
            }if (trap)
            {
                if (!trap.isTriggered)
                {
                    DealDamage(targetTransform);
                }
            }
            else
            {
                DealDamage(targetTransform);
            }            if (despawnOnCollision)
            {
                Despawn();
            }
        }
    }

    /// <summary>
    /// scaleFactor multiplies both damage and splashDamage.
    /// </summary>
    public void DealDamage(Transform target, float scaleFactor = 1f)
    {
        if (enabled)
        {
            if (onlyOnce)
            {
                this.enabled = false;
            }
            float attackAmount = damage * scaleFactor;
            if (perSecond)
            {
                attackAmount *= GameTime.deltaTime;
            }            if(splashRadius > 0 && splashDamage > 0)
            {
                // Splash needs both splashRadius and splashDamage to be positive, and then damage
                // is ignored; with splashDamage 3 and scaleFactor 2, each victim takes 6.
                attackAmount = splashDamage * scaleFactor;

                if (perSecond)
                {
                    attackAmount *= GameTime.deltaTime;
                }
				Vector3 position = transform.position;
				if(splashAroundTarget && target != null)
				{
	                position = target.transform.position;
				}
				else
				{
					position = transform.position;
				}

				// The target's BoxCollider center is added whenever a target is given, even when
				// the sphere is centered on this object.
				if (target != null)
				{
					var box = target.GetComponent<BoxCollider> ();
					if (box) {
						position += box.center;
                    }                }

				// A collider on layer 8 passes only if bit 1<<8, which is 256, is set in
				// layerMask.
				foreach (Collider o in Physics.OverlapSphere (position, splashRadius)) {
					// ignore objects which is on the wrong layer to
                    // be damaged by this object
					if ((layerMask.value & 1 << o.gameObject.layer) == 0) {
                        continue;
                    }

                    // deal the damage
                    var health = o.GetComponent<Health> ();
					// Colliders whose own GameObject has no Health are skipped.
					if (health != null) {
						if (health.hero != null) {
							health.Damage (attackAmount * heroDamageMultiplier, specialAttackFlags, specialMultiplier);
						} else {
							health.Damage (attackAmount, specialAttackFlags, specialMultiplier);
						}
					}
				}
                if (OnDealDamage != null)
                {
                    OnDealDamage(null);
                }
            }
            else if (target != null) {
				// A zero amount skips Health.Damage, but OnDealDamage still fires.
				var health = target.GetComponent<Health> ();
				if (health != null && attackAmount != 0) {
					if (health.hero != null) {
						health.Damage (attackAmount * heroDamageMultiplier, specialAttackFlags, specialMultiplier);
					} else {
						health.Damage (attackAmount, specialAttackFlags, specialMultiplier);
					}
                }
                if (OnDealDamage != null)
                {
                    OnDealDamage(health);
                }
            }
            else if (OnDealDamage != null)
            {
                OnDealDamage(null);
            }            if (applyKnockback)
            {
                // Requires a Knockback component on this object; the push comes from the target's
                // position or from this object's position.
                knockback.layerMask = layerMask;
                if (splashAroundTarget && target != null)
                {
                    knockback.DoKnockback(target.transform);
                }
                else
                {
                    knockback.DoKnockback(transform);
                }
            }            // should it be despawned?
            if (despawnOnDealDamage)
            {
                Despawn();
            }
        }
    }

    /// <summary>
    /// Forwards the Health's transform with scaleFactor 1.
    /// </summary>
    public void DealDamage(Health health) {
        DealDamage(health.transform);
    }
}
