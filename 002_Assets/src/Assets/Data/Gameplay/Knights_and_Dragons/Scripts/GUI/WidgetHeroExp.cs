/*
 * Shows a hero's experience as current/needed text and fills the bar with levelProgress.
 */
using UnityEngine;

public class WidgetHeroExp : MonoBehaviour {

	[SerializeField] private UISprite fillSprite;
	[SerializeField] private UILabel expLabel;

	public void UpdateDisplay(HeroInstance hero) {
		expLabel.text = hero.experience.ToString() + "/" + hero.expForLevelUp;
		fillSprite.fillAmount = hero.levelProgress;
	}

}
