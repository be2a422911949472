using UnityEngine;

public class CameraFollowCamera : MonoBehaviour {
	public Camera target;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the target's zoom every frame. The target must be assigned, or this throws each
		// frame.
		camera.orthographicSize=target.orthographicSize;
	}
}
