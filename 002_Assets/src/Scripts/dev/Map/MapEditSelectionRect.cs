/*
 * Caches the main camera and deactivates the rectangle's game object at Start.
 */
using UnityEngine;

public class MapEditSelectionRect : MonoBehaviour {
	public Transform rectTransform;
	
	private Camera gameCamera;

	void Start() {
		gameCamera = Camera.main;
		rectTransform.gameObject.SetActive(false);
	}

	void UpdateRect(Vector3 screenStartPt, Vector3 screenEndPt) {
	}
}
