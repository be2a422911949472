/*
 * After a pool spawns the object, plays its particle system and checks twice a second whether the
 * effect has finished. When it has, the object goes back to its pool, or is destroyed if it has no
 * pool.
 */
using UnityEngine;
using System.Collections;

using PathologicalGames;

public class VfxAutoDespawn : MonoBehaviour {

    private SpawnPool pool;
	private ParticleSystem _particleSystem;

	/// <summary>
	/// The particle system on this object is used first, then the first one among its children. The
	/// result is null if there is none.
	/// </summary>
	public ParticleSystem myParticleSystem {
		get {
			if (_particleSystem == null) {
				_particleSystem = GetComponent<ParticleSystem>();
				if (_particleSystem == null) {
					ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
					if (systems.Length > 0) {
						_particleSystem = systems[0];
					}
				}
			}
			return _particleSystem;	
		}
	}

	// Use this for initialization
	void Start () {
	
	}

	void OnEnable()
	{
	}
		
	void OnSpawned(SpawnPool pool)
	{
        this.pool = pool;
		if (myParticleSystem != null) {
			myParticleSystem.Play();
        }
		StartCoroutine("CheckIfAlive");
    }

	IEnumerator CheckIfAlive () 
	{
		// The loop ends at once if no particle system can be found.
		while (myParticleSystem != null) {
			yield return new WaitForSeconds(0.5f);
			if ((myParticleSystem != null) && !myParticleSystem.IsAlive(true)) {
				if (pool == null) {
					Destroy(gameObject);
				} else {
					pool.Despawn(transform);
					yield break;
				}
				break;
			}
		}
	}
}
