/*
 * Hides the first child's renderer unless a map editor controller instance exists.
 */
using UnityEngine;

namespace OBREZA
{
	public class Obstacle : MonoBehaviour
	{
		
		private void Awake ()
		{
			if (!MapEditorController.instance) {
				Transform t = transform.GetChild(0);
				t.renderer.enabled = false;
			}
		}
	}
}
