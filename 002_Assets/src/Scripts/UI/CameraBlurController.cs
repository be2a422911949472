/*
 * Turns off the assigned blur behaviour when the scene starts.
 */
using UnityEngine;

public class CameraBlurController : MonoBehaviour {
	public MonoBehaviour blurBehavior;
	// Use this for initialization
	void Start () {
		if (blurBehavior != null) {
			blurBehavior.enabled=false;
		}
	}
}
