// Turns the unit to face the way it moves.
using UnityEngine;

public class TurnableUnitComponent : MonoBehaviour
{
	Vector3 lastPosition;

	void Start() { lastPosition = transform.position; }

	void LateUpdate()
	{
		Vector3 moved = transform.position - lastPosition;
		moved.y = 0f;
		if (moved.sqrMagnitude > 0.0001f) transform.rotation = Quaternion.LookRotation(moved);
		lastPosition = transform.position;
	}
}
