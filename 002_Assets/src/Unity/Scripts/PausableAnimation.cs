// Freezes the unit's animators while game time is stopped (hero skill cut-ins), and lets them run again after.
using UnityEngine;

namespace OBREZA
{
	public class PausableAnimation : MonoBehaviour
	{
		bool paused;

		void Update()
		{
			if (paused == (GameTime.scale == 0f)) return;
			paused = !paused;
			foreach (Animator animator in GetComponentsInChildren<Animator>())
				animator.speed = paused ? 0f : 1f;
		}
	}
}
