/*
 * Sets the object's local rotation to a fixed 45, -45, 0 tilt on its first Update, then disables
 * itself unless updateEveryFrame is set.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {
	
	public bool updateEveryFrame;

	public bool NeedsUpdate {
		set {
			enabled = value;
		}
	}

	void Start() {
	}


	void Update() {
		LookAtCamera();
		
		if(!updateEveryFrame) {
			enabled = false;
		}
	}

	[ContextMenu("FaceCamera")]
	public void LookAtCamera() {
		transform.localRotation = Quaternion.Euler(45, -45,0);
	}

}
