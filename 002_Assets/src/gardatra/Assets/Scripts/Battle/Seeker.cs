/*
 * Makes a projectile home on its target: on launch it pushes the body forward at a fixed speed and
 * aims a smooth look-at constraint at the target. Every launched update then re-applies that speed
 * along the current facing, so the constraint's turning steers it, and the projectile detonates
 * once the target is despawned or untargetable.
 */
using UnityEngine;
using PathologicalGames;

namespace OBREZA
{
    public class Seeker : MonoBehaviour
    {

        [SerializeField] private float speed;

        private Projectile projectile;
        private SmoothLookAtConstraint constraint;
        
        void Awake()
        {
            projectile = GetComponent<Projectile>();
            constraint = GetComponent<SmoothLookAtConstraint>();
         }

        void OnEnable()
        {
            // Without a Projectile component nothing is hooked, and the seeker does nothing.
            if (projectile)
            {
                projectile.AddOnLaunchedDelegate( new Projectile.OnLaunched(OnLaunched));
                projectile.AddOnLaunchedUpdateDelegate(new Projectile.OnLaunchedUpdate(OnLaunchedUpdate));
                projectile.AddOnDetonationDelegate( new Projectile.OnDetonation( OnDetonation ) );
            }
         }
    
        void OnDisable()
        {
            if ( projectile )
            {
                
                projectile.RemoveOnLaunchedDelegate(new Projectile.OnLaunched(OnLaunched));
                projectile.RemoveOnLaunchedUpdateDelegate(new Projectile.OnLaunchedUpdate(OnLaunchedUpdate));
            }
        }

        private void OnLaunched()
        {
            // Initial velocity along the launch facing; speed is set in the inspector.
            rigidbody.velocity = speed * transform.forward;

            if (constraint && projectile)
            {
                Transform targetObject = projectile.target.transform;
                if (targetObject)
                {
                    // Aims at a child named "Bulls Eye" when the target has one, otherwise at the
                    // target's own transform.
                    Transform eye = targetObject.Find("Bulls Eye");
                    constraint.target = eye ? eye : targetObject;
                }
                else
                {
                    Debug.LogError("Projectile " + name + " does not have a target specified. Please check the fire controller settings.");
                }
            }
        }

        private void OnLaunchedUpdate()
        {
            // A despawned target, or one that stops being targetable, ends the flight by
            // detonating at once instead of steering on.
            if(projectile.target.isSpawned)
            {
                if(projectile.target.targetable.isTargetable)
                {
                    rigidbody.velocity = speed * transform.forward;
                }
                else
                {
                    projectile.DetonateProjectile();
                }
            }
            else
            {
                projectile.DetonateProjectile();
            }
        }

        void OnDetonation( TargetList targets )
        {
        }
    }
}
