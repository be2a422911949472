/*
 * Treats a set of GameObjects as mutually exclusive variants. The getter returns the index of the
 * first active object, or -1 if none is active, and the setter deactivates them all before
 * activating the chosen one.
 */
using UnityEngine;

namespace OBREZA.UI {
	public class SimpleCustomizer : MonoBehaviour {
		[SerializeField] private GameObject[] gameObjects;
		
		public int index {
			get {
				for (int i = 0; i < gameObjects.Length; i++) {
					if (gameObjects[i].activeSelf) {
						return i;
					}
				}
				return -1;
			}
			set {
				for (int i = 0; i < gameObjects.Length; i++) {
					gameObjects[i].SetActive(false);
				}
				// An index at or above the array length leaves every object inactive.
				if (value < gameObjects.Length) {
					gameObjects[value].SetActive(true);
				}
			}
		}
	}
}
