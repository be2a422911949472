// Stops the unit's path steering while game time is stopped (hero skill cut-ins), and resumes it after.
using UnityEngine;
using Apex.Steering.Components;

namespace OBREZA
{
	public class PausableSteering : MonoBehaviour
	{
		bool paused;

		void Update()
		{
			SteerForPathComponent steering = GetComponent<SteerForPathComponent>();
			if (steering == null) return;
			if (GameTime.scale == 0f && !paused && steering.enabled) {
				steering.enabled = false;
				paused = true;
			} else if (GameTime.scale != 0f && paused) {
				steering.enabled = true;
				paused = false;
			}
		}
	}
}
