/*
 * Drives a short spray effect aimed at one target: StartSpray shows the object, restarts the
 * particles and applies any Damage and Heal components once. Update keeps it facing the target and
 * stops it when the duration elapses or the target is missing or dead.
 */
using UnityEngine;


public class Spray : MonoBehaviour
{
    public float duration = 1.0f;

    private Transform _target;
    private Damage _damage;
    private Heal _heal;
    private Health _targetHealth;

    public ParticleSystem sprayParticle;

    private float time = 0.0f;
    private bool spray = false;

    public Transform target
    {
        get
        {
            return _target;
        }

        set
        {
            _target = value;
            // Clearing the cached Health makes targetHealth look it up again on the new target.
            _targetHealth = null;
        }
    }

    public Damage damage
    {
        get
        {
            if (_damage == null)
            {
                _damage = GetComponent<Damage>();
            }

            return _damage;
        }
    }

    public Heal heal
    {
        get
        {
            if (_heal == null)
            {
                _heal = GetComponent<Heal>();
            }

            return _heal;
        }
    }

    public Health targetHealth
    {
        get
        {
            if (_targetHealth == null && _target != null)
            {
                _targetHealth = _target.GetComponent<Health>();
            }

            return _targetHealth;
        }
    }
    
    void Start()
    {
        if (sprayParticle != null && sprayParticle.isPlaying)
        {
            sprayParticle.Stop();
        }
    }

    void Update()
    {
        if (_target != null && !targetHealth.dead)
        {
            transform.LookAt(_target);
        }
        else
        {
            // Stopping here does not hide the object; it only halts the particles and resets the
            // timer.
            StopSpray();
        }

        if (spray)
        {
            // The timer advances with GameTime rather than Unity's Time, and only while spraying.
            time += GameTime.deltaTime;

            if (time >= duration)
            {
                StopSpray();
            }
        }
    }




    public void OnDespawned()
    {
        
    }

    public void StartSpray()
    {
        spray = true;
        gameObject.SetActive(true);

        if (sprayParticle != null)
        {
            sprayParticle.Clear();
            sprayParticle.Play();
        }


        if (damage != null)
        {
            // Damage is dealt once per StartSpray, with 1.0 as its second argument, not
            // continuously while the particles play.
            damage.DealDamage(target, 1.0f);
        }

        if (heal != null)
        {
            heal.HealDamage(target);
        }
    }

    public void StopSpray()
    {
        spray = false;
        time = 0.0f;

        if (sprayParticle != null)
        {
            sprayParticle.Stop();
        }

    }

}
