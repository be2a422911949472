/*
 * Each time the object is despawned to its pool, spawns prefabName from poolName at its position
 * plus the offset. An empty prefabName spawns nothing.
 */
using UnityEngine;

using PathologicalGames;

public class VfxSpawnOnDestroy : MonoBehaviour {

	public string poolName = "main";
	public string prefabName = string.Empty;
	public Vector3 spawnOffset = Vector3.zero;
	public Vector3 spawnRotation = Vector3.zero;
	
	void OnDestroy () {
		
	}

	void OnDespawned()
	{
		Spawn();
	}

	void Spawn()
	{
		SpawnPool pool = PoolManager.Pools[poolName];
		if (pool != null && !string.IsNullOrEmpty(prefabName)) {
			pool.Spawn(prefabName,transform.position + spawnOffset,Quaternion.Euler(spawnRotation));
		}
	}
}
