/*
 * Shows the Secretary leader's icon, set at start and refreshed whenever a HERO_SET_LEADER event
 * arrives. The subscription is removed on destroy. With no leader the sprite stays unchanged.
 */
using UnityEngine;
using GameSparks.Core;

public class WidgetLeaderButton : MonoBehaviour {

	public UI2DSprite sprite;

	// Use this for initialization
	void Start () {
	
		GameClient.SubscribeEvent(HeroSetLeader, "HERO_SET_LEADER");

		SetSprite();
	}

	void OnDestroy() {
		
		GameClient.UnsubscribeEvent(HeroSetLeader, "HERO_SET_LEADER");
	}

	private void SetSprite() {
		HeroInstance leader = Game.instance.GetHeroLeader(LeaderType.Secretary);
		if(leader != null) {
			sprite.sprite2D = leader.definition.LoadIconSprite();
		}
	}

	private void HeroSetLeader(GSData data) {
		SetSprite();
	}
}
