/*
 * Destroys this object's grid presence and every listed GameObject when its Health reports death,
 * through the handler that Start subscribes. Destruct runs the same path without a death event.
 * Health and GridObject are looked up on first use and then cached.
 */
using UnityEngine;

public class Destructable : MonoBehaviour {

	public GameObject[] destructableGameObjects;

	private Health _health;
	public Health health {
		get {
			if(_health == null) {
				_health = GetComponent<Health>();
			}
			return _health;
		}
	}

	private GridObject _gridObject;
	public GridObject gridObject {
		get {
			if(!_gridObject) {
				_gridObject = gameObject.GetComponent<GridObject>();
			}
			return _gridObject;
		}
	}

	private void Start() {
		if(health != null) {
			health.OnDeath += HandleOnDeath;
		}
	}

	private void HandleOnDeath(Health health) {
		if(gridObject != null) {
			gridObject.Destruct();
		}

		foreach(GameObject go in destructableGameObjects) {
			Destroy(go);
		}
	}

	public void Destruct() {
		HandleOnDeath(health);
	}

	private void EnterAttackMode() {
		NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("EnemyUnit"));
	}

}
