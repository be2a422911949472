// Stand-in for PathologicalGames' TargetPRO: Targetables register themselves, TargetTrackers list those in range on their
// target layers each frame, FireControllers fire at a tracker's first target every interval (through their delegates).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public struct HitEffect
    {
        public string name;
        public float value;
    }

    public class HitEffectList : List<HitEffect> { }

    public struct Target
    {
        public Transform transform;
        public GameObject gameObject;
        public Targetable targetable;

        public Target(Transform transform)
        {
            this.transform = transform;
            gameObject = transform ? transform.gameObject : null;
            targetable = transform ? transform.GetComponent<Targetable>() : null;
        }

        public bool isSpawned => gameObject && gameObject.activeInHierarchy;
        public static implicit operator Target(Transform t) => new Target(t);
    }

    public class TargetList : List<Target> { }

    public class Targetable : MonoBehaviour
    {
        internal static readonly List<Targetable> active = new List<Targetable>();
        public bool isTargetable = true;

        public delegate void OnHitDelegate(HitEffectList effects, Target target);
        OnHitDelegate onHit;
        public void AddOnHitDelegate(OnHitDelegate del) => onHit += del;
        public void RemoveOnHitDelegate(OnHitDelegate del) => onHit -= del;

        // What a projectile calls on the targets it hits.
        public void OnHit(HitEffectList effects, Target target) => onHit?.Invoke(effects, target);

        void OnEnable() => active.Add(this);
        void OnDisable() => active.Remove(this);
    }

    public class TargetTracker : MonoBehaviour
    {
        public Vector3 range = new Vector3(10, 10, 10);
        public LayerMask targetLayers;
        public int perimeterLayer;
        public TargetList targets = new TargetList();

        public delegate void OnPostSortDelegate(TargetList targets);
        OnPostSortDelegate onPostSort;
        public void AddOnPostSortDelegate(OnPostSortDelegate del) => onPostSort += del;
        public void RemoveOnPostSortDelegate(OnPostSortDelegate del) => onPostSort -= del;

        // Targetables on the target layers within range (flat distance against range.x), nearest first.
        void Update()
        {
            targets.Clear();
            Vector3 p = transform.position;
            foreach (var t in Targetable.active)
            {
                if (!t || !t.isTargetable || !t.gameObject.activeInHierarchy || (targetLayers.value & (1 << t.gameObject.layer)) == 0) continue;
                Vector3 d = t.transform.position - p;
                d.y = 0;
                // Only range.x is read, as a flat radius with height ignored, and perimeterLayer
                // is never used; TargetPRO's tracker detects targets with a trigger perimeter on
                // perimeterLayer, sized by the whole range vector.
                if (d.magnitude <= range.x) targets.Add(new Target(t.transform));
            }
            targets.Sort((a, b) => (a.transform.position - p).sqrMagnitude.CompareTo((b.transform.position - p).sqrMagnitude));
            onPostSort?.Invoke(targets);
        }

        void OnDisable() => targets.Clear();
    }

    public class FireController : MonoBehaviour
    {
        public float interval = 1f;
        TargetTracker targetTracker;
        float countdown;

        public delegate void OnFireDelegate(TargetList targets);
        OnFireDelegate onPreFire, onFire;
        public void AddOnPreFireDelegate(OnFireDelegate del) => onPreFire += del;
        public void RemoveOnPreFireDelegate(OnFireDelegate del) => onPreFire -= del;
        public void AddOnFireDelegate(OnFireDelegate del) => onFire += del;
        public void RemoveOnFireDelegate(OnFireDelegate del) => onFire -= del;

        // Every interval, while its tracker has a target: pre-fire (listeners may clear the list), then fire if any remain.
        void Update()
        {
            if (targetTracker == null) targetTracker = GetComponent<TargetTracker>();
            countdown -= Time.deltaTime;
            if (countdown > 0 || targetTracker == null || !targetTracker.enabled || targetTracker.targets.Count == 0) return;
            countdown = interval;
            var shot = new TargetList { targetTracker.targets[0] };
            onPreFire?.Invoke(shot);
            if (shot.Count > 0) onFire?.Invoke(shot);
        }
    }

    public class SmoothLookAtConstraint : MonoBehaviour
    {
        public Transform target;
        public float speed = 5f;

        // Turns towards the target a little each frame.
        void LateUpdate()
        {
            if (!target) return;
            Vector3 d = target.position - transform.position;
            if (d != Vector3.zero) transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(d), Time.deltaTime * speed);
        }
    }
}
