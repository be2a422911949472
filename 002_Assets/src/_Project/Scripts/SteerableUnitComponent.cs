// Marks a unit that path steering moves; disabling it (the unit is removed) stops its current movement.
using UnityEngine;
using Apex.Steering.Components;

public class SteerableUnitComponent : MonoBehaviour
{
	void OnDisable()
	{
		SteerForPathComponent steering = GetComponent<SteerForPathComponent>();
		if (steering != null) steering.Stop();
	}
}
