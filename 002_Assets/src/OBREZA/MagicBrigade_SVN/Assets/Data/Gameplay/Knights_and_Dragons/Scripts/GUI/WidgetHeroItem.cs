/*
 * Displays a hero's icon and redraws it on every assignment to hero.
 */
using UnityEngine;

public class WidgetHeroItem : MonoBehaviour {

	[SerializeField] private UILabel level;
	[SerializeField] private UI2DSprite sprite;
	[SerializeField] private UISprite shade;

	private HeroInstance _hero;

	public HeroInstance hero {
		get {
			return _hero;
		}
		set {
			_hero = value;
			SetHeroDisplay();
		}
	}

	// Use this for initialization
	void Start () {
	
	}

	void SetHeroDisplay()
	{
		// With no hero the icon is hidden and the shade is shown. With a hero, the shade covers
		// every hero except the Secretary leader.
		if(_hero == null) {
			if(shade != null) {
				shade.gameObject.SetActive(true);		
			}
			sprite.gameObject.SetActive(false);
		} else {
			sprite.gameObject.SetActive (true);
			sprite.sprite2D = hero.definition.LoadIconSprite ();

			if(shade != null) {
				if(hero.leaderType != LeaderType.Secretary)
					shade.gameObject.SetActive(true);
				else
					shade.gameObject.SetActive(false);
			}

		}
		
	}

}
