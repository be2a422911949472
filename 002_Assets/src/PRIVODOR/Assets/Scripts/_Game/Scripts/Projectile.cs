// TargetPRO's Projectile as this game modified it (it carries the game's Damage, Knockback and Heal): flies from where it
// was spawned to its target (or a set destination) at speed, arcing up to maxHeight, then detonates: deals its damage/heal
// at the target, tells its detonation listeners, and despawns (unless its Damage or Heal already did).
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// The delegates below are held privately and only reachable through these Add/Remove methods;
    /// detonation listeners can be added but not removed here.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public Target target;
        public float speed = 10f;
        public float maxHeight;
        public bool autoDespawn = true;
        public bool faceTarget = true;
        public bool targetGround;

        public delegate void OnLaunched();
        public delegate void OnLaunchedUpdate();
        public delegate void OnDetonation(TargetList targets);
        OnLaunched onLaunched;
        OnLaunchedUpdate onLaunchedUpdate;
        OnDetonation onDetonation;
        public void AddOnLaunchedDelegate(OnLaunched del) => onLaunched += del;
        public void RemoveOnLaunchedDelegate(OnLaunched del) => onLaunched -= del;
        public void AddOnLaunchedUpdateDelegate(OnLaunchedUpdate del) => onLaunchedUpdate += del;
        public void RemoveOnLaunchedUpdateDelegate(OnLaunchedUpdate del) => onLaunchedUpdate -= del;
        public void AddOnDetonationDelegate(OnDetonation del) => onDetonation += del;

        public Damage damage => GetComponent<Damage>();
        public OBREZA.Knockback knockback => GetComponent<OBREZA.Knockback>();
        public Heal heal => GetComponent<Heal>();

        /// <summary>
        /// Set by OnSpawned when the projectile comes from a SpawnPool; when it is null the
        /// projectile is destroyed instead of despawned.
        /// </summary>
        SpawnPool pool;
        Vector3 start, destination;
        bool hasDestination, launched, done;
        float travelled;

        void OnSpawned(SpawnPool pool) => this.pool = pool;
        /// <summary>
        /// Pooled projectiles are reused, so each enable resets the flight; without this a reused
        /// one would stay done and never move.
        /// </summary>
        void OnEnable() { launched = done = hasDestination = false; travelled = 0; }

        public void SetDestination(Vector3 point) { destination = point; hasDestination = true; }

        void Update()
        {
            if (done) return;
            // With no fixed destination and a target already gone, the projectile detonates where
            // it is, with no target to hit.
            if (!hasDestination && !target.isSpawned) { DetonateProjectile(); return; }
            // The start point is taken on the first Update rather than at spawn, so any position
            // set just after spawning counts.
            if (!launched) { launched = true; start = transform.position; onLaunched?.Invoke(); }
            Vector3 end = hasDestination ? destination : target.transform.position;
            Vector3 flat = end - start; flat.y = 0;
            // Only the horizontal distance counts, floored at 0.001 so a target straight below
            // gives no division by zero; a moving target changes this length each frame.
            float length = Mathf.Max(flat.magnitude, 0.001f);
            travelled += speed * Time.deltaTime;
            // Example: speed 10 with a flat length of 20 gives t = 0.5 after one second.
            float t = Mathf.Clamp01(travelled / length);
            Vector3 p = Vector3.Lerp(start, end, t);
            // 4t(1-t) is 0 at both ends and 1 at t = 0.5, so the arc peaks maxHeight above the
            // straight line; with maxHeight 2 and t 0.25 it adds 1.5.
            p.y += maxHeight * 4f * t * (1f - t);
            if (faceTarget && p != transform.position) transform.LookAt(p);
            transform.position = p;
            onLaunchedUpdate?.Invoke();
            if (t >= 1f) DetonateProjectile();
        }

        public void DetonateProjectile()
        {
            // Detonation runs once only, whether Update or outside code calls it.
            if (done) return;
            done = true;
            // A projectile sent to a set destination never hits its target transform, so
            // DealDamage gets null and no heal or target is reported.
            var hit = target.isSpawned && !hasDestination ? target.transform : null;
            if (damage != null && damage.enabled) damage.DealDamage(hit);
            if (heal != null && hit != null) heal.HealDamage(hit);
            var targets = new TargetList();
            if (hit != null) targets.Add(target);
            onDetonation?.Invoke(targets);
            if (!autoDespawn || !gameObject.activeSelf) return;
            if (pool != null) pool.Despawn(transform); else Destroy(gameObject);
        }
    }
}
