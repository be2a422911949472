/*
 * Runs UpdateDisplay each time the component becomes enabled.
 */
using UnityEngine;

public class Widget_BattleResult : MonoBehaviour {

	public UISprite[] stars;
	public UILabel damagePercent;

	void OnEnable () {
		UpdateDisplay();
	}

	public void UpdateDisplay() {
		
	}
}
