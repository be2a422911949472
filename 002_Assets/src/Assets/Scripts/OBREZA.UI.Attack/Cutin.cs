// The cut-in of a hero using a skill: the hero's picture and name on the player's or the enemy's side for a moment, timed in real time since the battle pauses meanwhile.
using UnityEngine;

namespace OBREZA.UI.Attack
{
	public class Cutin : MonoBehaviour
	{
		private static Cutin instance;

		[SerializeField] private GameObject contents;
		[SerializeField] private GameObject playerSide;
		[SerializeField] private GameObject enemySide;
		[SerializeField] private UI2DSprite heroSprite;
		[SerializeField] private UILabel nameLabel;
		public float duration = 1f;

		private float hideTime;

		void Awake()
		{
			instance = this;
			contents.SetActive(false);
		}

		void Update()
		{
			if (contents.activeSelf && Time.realtimeSinceStartup >= hideTime)
				contents.SetActive(false);
		}

		public static void DisplayHero(HeroInstance hero, bool isPlayer)
		{
			if (instance != null)
				instance.Display(hero, isPlayer);
		}

		private void Display(HeroInstance hero, bool isPlayer)
		{
			heroSprite.sprite2D = hero.definition.LoadMainSprite();
			nameLabel.text = hero.definition.name;
			playerSide.SetActive(isPlayer);
			enemySide.SetActive(!isPlayer);
			contents.SetActive(true);
			hideTime = Time.realtimeSinceStartup + duration;
		}
	}
}
