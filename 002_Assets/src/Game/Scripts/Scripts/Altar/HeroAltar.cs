// A hero altar: holds the hero set to it (by the scene's altar hero source, or by the map editor in its metadata), shown as a figure standing on it that defends in battle.
using System.Collections;
using GameSparks.Core;
using UnityEngine;

public class HeroAltar : MapObjectController
{
	[SerializeField]
	Hero heroPrefab;

	public HeroInstance heroInstance;
	public Hero spawnedHero;
	bool attackMode;

	IEnumerator Start()
	{
		while (!mapObject) yield return null;
		OnSelectedHero();
	}

	void EnterAttackMode()
	{
		attackMode = true;
	}

	void OnDestroy()
	{
		if (spawnedHero != null) Destroy(spawnedHero.gameObject);
	}

	// Reads the altar's hero again (it was changed) and replaces the figure; in battle a hero still reviving does not come out.
	// The scene's controller knows whose village this is (the player's, a visited one, the defender's in battle).
	public void OnSelectedHero()
	{
		IAltarHeroSource source = (IAltarHeroSource)FindObjectOfType<SceneController>() ?? Game.instance;
		heroInstance = MetadataHero(mapObject) ?? source.GetHeroForAltarId(mapObject.uniqueId);
		bool show = heroInstance != null && !(attackMode && heroInstance.timeTillRevive > 0);
		spawnedHero = ShowHero(spawnedHero, heroPrefab, show ? heroInstance : null, this, attackMode);
	}

	// A revive potion brings the fallen hero back at once.
	public void UseRevivePotion()
	{
		if (Game.instance.revivePotion <= 0) {
			MasterAudio.PlaySoundAndForget("UI Error");
			return;
		}
		Game.instance.revivePotion--;
		heroInstance.timeTillRevive = 0;
		heroInstance.FullHeal();
		GSRequestData data = new GSRequestData();
		data.AddNumber("hero_uniqueId", heroInstance.uniqueId);
		GameClient.SendEventRequest("HERO_REVIVE", "EVENT_DATA", data, false);
	}

	// The hero that the map editor set to a building (its "heroId" and "heroLevel" metadata), else null.
	public static HeroInstance MetadataHero(MapObject mapObject)
	{
		string heroId, heroLevel;
		int level;
		if (!mapObject.metadata.TryGetValue("heroId", out heroId)) return null;
		HeroInstance hero = new HeroInstance { characterId = heroId, isTakenoko = mapObject.isTakenoko };
		if (mapObject.metadata.TryGetValue("heroLevel", out heroLevel) && int.TryParse(heroLevel, out level)) hero.level = level;
		hero.FullHeal();
		return hero;
	}

	// Replaces a building's hero figure by one of the hero (none for null): it stands at the building, its home, and moves and fights only when active (in battle).
	public static Hero ShowHero(Hero figure, Hero prefab, HeroInstance hero, MapObjectController home, bool active)
	{
		if (figure != null) Destroy(figure.gameObject);
		if (hero == null || prefab == null) return null;
		figure = Instantiate(prefab, home.transform.position, Quaternion.identity) as Hero;
		NGUITools.SetLayer(figure.gameObject, home.gameObject.layer);
		figure.playVoice = active;
		figure.hero = hero;
		figure.character.homeTransform = home.transform;
		figure.character.enabled = active;
		return figure;
	}
}
