/*
 * Builds and keeps one MapEditHeroToggle per character definition, taken from the takenoko
 * database when isLoadTakenoko is set and from the main one otherwise. The toggles are indexed by
 * character id in toggleDict so other panels can look them up. Populate runs at Start, on each
 * DidDeserializeMap message received while the component is enabled, and on UpdateDisplay. It
 * links each toggle to the map's existing HeroInstance with the same id, or to a fresh level 1
 * hero. The map's heroOverride metadata flag is mirrored on a separate toggle.
 */
using UnityEngine;
using System.Collections.Generic;
using Apex.Services;
using OBREZA;

public class MapEditHeroGrid : PanelController, IHandleMessage<MapMessage> {
	[SerializeField] private MapEditHeroToggle heroToggle;
	[SerializeField] private UIToggle overrideToggle;
	private UIGrid grid;
    public bool isLoadTakenoko = false;

	public Dictionary<string, MapEditHeroToggle> toggleDict = new Dictionary<string, MapEditHeroToggle>();
	public bool playerHeroes = true;
	/// <summary>
	/// Stays true until UpdateOverrideToggle first runs with both a map and the toggle present.
	/// Until then OnOverrideToggle ignores events, including any raised by the first value
	/// assignment there, which happens before the flag is cleared.
	/// </summary>
	private bool muteOverrideToggle = true;

	void OnEnable() {
		GameServices.messageBus.Subscribe<MapMessage>(this);
	}
	void OnDisable() {
		GameServices.messageBus.Unsubscribe<MapMessage>(this);
	}
	public void Handle(MapMessage mapMessage) {
		switch (mapMessage.type) {
		case MapMessage.Type.DidDeserializeMap:
			Populate();
			UpdateOverrideToggle();
			break;
		}
	}

	void Start() {
		grid = GetComponent<UIGrid>();
		Populate();
		UpdateOverrideToggle();
	}

	public void UpdateDisplay() {
		Populate();
		UpdateOverrideToggle();
	}

	void Populate() {
		
		MapEditHeroToggle toggle = null;
		List<MapEditHeroToggle> toggleList = new List<MapEditHeroToggle>(GetComponentsInChildren<MapEditHeroToggle>());

        List<CharacterDefinition> heroList;
        if (isLoadTakenoko) {
            heroList = CharacterDatabase.takenokoInstance.characters;
        } else {
            heroList = CharacterDatabase.instance.characters;
        }

		// Tops up the existing children with new instances until there is one toggle per
		// definition; children beyond the definition count are kept and left untouched.
		for (int i = toggleList.Count; i < heroList.Count; i++) {
			toggle = Instantiate(heroToggle) as MapEditHeroToggle;
			toggle.transform.parent = grid.transform;
			toggle.transform.localScale = Vector3.one;
			toggleList.Add(toggle);
		}


		for (int i = 0; i < heroList.Count; i++) {
			if (i < toggleList.Count) {
				toggle = toggleList[i];
			} else {
				toggle = Instantiate(heroToggle) as MapEditHeroToggle;
				toggle.transform.parent = grid.transform;
				toggle.transform.localScale = Vector3.one;
			}
			// Names start with a two-digit index, so index 7 gives "07 " followed by the
			// definition's idString.
			toggle.name = i.ToString("00")+" "+heroList[i].idString;

			
			HeroInstance hero = null;
			if (playerHeroes) {
				List<HeroInstance> currentHeroes = MapEditorController.instance.map.heroes;
				
				foreach (var hi in currentHeroes) {
					// A match reuses the map's own HeroInstance, so later level edits on the
					// toggle change the map's hero directly; its synthCount is also set to 4 here.
					if (hi.characterId.Equals(heroList[i].idString)) {
						hero = hi;
                        hero.synthCount = 4;
						toggle.toggle.value = true;
						break;
					}
				}
			}
			// Heroes not on the map get a placeholder at level 1 with its check mark hidden; the
			// toggle's own value is not reset in this branch.
			if (hero == null) {
				hero = new HeroInstance();
				hero.characterId = heroList[i].idString;
				hero.level = 1;
                hero.isTakenoko = isLoadTakenoko;
                hero.synthCount = 4;
                
                toggle.heroName = heroList[i].name;
                toggle.HideCheck();
			}
			hero.FullHeal();
			toggle.hero = hero;
			// A later entry with the same character id overwrites an earlier one, so the
			// dictionary holds at most one toggle per id.
			toggleDict[hero.characterId] = toggle;
		}
		grid.repositionNow = true;
	}

	void UpdateOverrideToggle() {
		var map = MapEditorController.instance.map;
		if (map && overrideToggle) {
			// A missing key means false. The value is read with bool.Parse, which accepts the
			// "True"/"False" strings that OnOverrideToggle writes.
			bool b = (map.metadata.ContainsKey("heroOverride") && bool.Parse(map.metadata["heroOverride"]));
			overrideToggle.value = b;
			muteOverrideToggle = false;
		}
	}
	public void OnOverrideToggle() {
		if (!muteOverrideToggle) {
			bool b = UIToggle.current.value;
			var map = MapEditorController.instance.map;
			if (map) {
				map.metadata["heroOverride"] = (b) ? true.ToString() : false.ToString();
			}
		}
	}
}
