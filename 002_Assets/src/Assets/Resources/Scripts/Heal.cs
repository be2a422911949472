/*
 * Restores hitpoints to a Health it collides with, and optionally to each Health inside a splash
 * sphere around that target, then returns itself to its SpawnPool or is destroyed. Collisions and
 * the Health overload both route into HealDamage(Transform), which does the healing, the splash
 * and the despawn; OnHealDamage is raised afterwards on the collision path only.
 */
using UnityEngine;
using PathologicalGames;

public class Heal : MonoBehaviour
{	
	public float damage = 1;
	public float splashDamage;
	public float splashRadius;
	
	public bool onlyOnce = true;
	public bool despawnOnCollision = true;
	public bool despawnOnDealDamage = true;
	public bool perSecond = false;
	public bool splashHitsFlying = false;
	
	public LayerMask layerMask;
	
	public delegate void HealDelegate(Health health);
	public event HealDelegate OnHealDamage;
	
	private SpawnPool pool;

	void Start()
	{
	}
	
	public void OnSpawned(SpawnPool pool)
	{	
		this.pool = pool;
		enabled = true;
	}
	
	private void Despawn()
	{
		if (pool == null) Destroy(gameObject);
		else pool.Despawn(gameObject.transform);
	}
	
	void OnDrawGizmosSelected()
	{
		if (splashRadius == 0) return;
				
		Gizmos.color = new Color(1f, 0, 0, 0.5f);
		Gizmos.DrawSphere(transform.position, splashRadius);
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// Disabled after a first heal when onlyOnce is set, so later contacts are ignored until
		// OnSpawned re-enables it.
		if (!enabled) return;
		
		Health health = collision.gameObject.GetComponent<Health>();
		if (health == null) return;
		
		HealDamage(health);
		if (OnHealDamage != null) OnHealDamage(health);
		
		if (despawnOnCollision) Despawn();
	}

	public void HealDamage(Transform target)
	{
		Health targetHealth = target.GetComponent<Health>();
		
		if (onlyOnce) enabled = false;		
		
		float newDamage = damage;
		// Scales per frame: damage 10 at a deltaTime of 0.02 heals 0.2 this call.
		if (perSecond) newDamage *= GameTime.deltaTime;
		
		if (targetHealth != null && newDamage != 0) targetHealth.Heal(newDamage);
		
		// Do Splash damage
		if (splashRadius > 0 && splashDamage > 0)
		{
			newDamage = splashDamage;
			if (perSecond) newDamage *= GameTime.deltaTime;

			Collider[] hitColliders = Physics.OverlapSphere(target.position, splashRadius);
			
			foreach (Collider col in hitColliders)
			{
				// The primary target is inside the sphere too, so it can be healed a second time
				// here if its layer is in the mask.
				if ((layerMask.value & (1<<col.gameObject.layer)) == 0) continue;
				
				if (!splashHitsFlying)
				{
					Character character = col.GetComponent<Character>();
					if (character != null && character.flying) continue;	
				}
				
				Health health = col.GetComponent<Health>();
				if (health != null) health.Heal(newDamage);
			}
		}
		
		if (despawnOnDealDamage) Despawn();
	}
	
	public void HealDamage(Health health)
	{
		HealDamage(health.transform);
	}
}
