/*
 * Loads the "Main" scene when the go-home action fires.
 */
using UnityEngine;

namespace OBREZA.UI {

	public class OtherVillageGui : MonoBehaviour {
		public void OnGoHome() {
			LevelLoader.LoadLevel("Main", true);
		}
	}
}
