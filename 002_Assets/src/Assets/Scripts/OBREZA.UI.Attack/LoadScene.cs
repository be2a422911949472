/*
 * At start, loads the named scene unless the name is empty or that scene is already loaded.
 */
using UnityEngine;

namespace OBREZA.UI.Attack
{
	public class LoadScene : MonoBehaviour {
		public string levelName;

		void Start () {
			if(!string.IsNullOrEmpty(levelName) && Application.loadedLevelName != levelName)
			{
				Application.LoadLevel(levelName);
			}
		}
	}
}
