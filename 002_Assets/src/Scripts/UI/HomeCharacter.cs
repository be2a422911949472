using UnityEngine;
using GameSparks.Core;

public class HomeCharacter : MonoBehaviour {
	private SpriteRenderer spriteRenderer;
	private UIPanel panel;

	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		panel = NGUITools.FindInParents<UIPanel>(transform);
		// Paired with the unsubscribe in OnDestroy so a destroyed object gets no leader events.
		GameClient.SubscribeEvent(HeroSetLeader, "HERO_SET_LEADER");
		SetSprite();
	}

	void OnDestroy() {
		GameClient.UnsubscribeEvent(HeroSetLeader, "HERO_SET_LEADER");
	}

	// Update is called once per frame
	void Update () {
		if (panel!=null) {
			var color = spriteRenderer.color;
			// Copies the parent panel's alpha so this SpriteRenderer fades along with the NGUI
			// panel.
			if (color.a != panel.alpha) {
				color.a=panel.alpha;
				spriteRenderer.color=color;
			}
		}
	}

	/// <summary>
	/// Plays the voice.
	/// </summary>
	public void PlayVoice() {
		HeroInstance hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
		// Without a secretary leader, neither the voice nor the animation plays.
		if (hero != null) {
			hero.definition.PlayVoice(2);
			GetComponent<Animation>().Play();
		}
	}

	/// <summary>
	/// Sets the sprite.
	/// </summary>
	void SetSprite() {
		HeroInstance hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
		if (hero != null) {
			spriteRenderer.sprite = hero.definition.LoadMainSprite();
		}
	}

	/// <summary>
	/// Refreshes the sprite when the leader changes.
	/// </summary>
	/// <param name="data">Data.</param>
	void HeroSetLeader(GSData data) {
		// The event data is ignored; the sprite is reloaded for whoever is leader now.
		SetSprite();
	}
}
