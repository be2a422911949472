/*
 * Shakes the camera with this size and duration each time a pool spawns the object.
 */
using UnityEngine;

using PathologicalGames;

public class VfxShakeOnSpawn : MonoBehaviour {

	public float size = 1;
	public float duration = 0.25f;

	void OnSpawned (SpawnPool pool)
	{
		CameraShake.Shake(size,duration);
	}
}
