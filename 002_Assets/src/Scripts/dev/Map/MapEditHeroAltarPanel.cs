/*
 * Keeps a hero-selection grid and the first selected grid object's heroId and heroLevel metadata
 * in step, in both directions. UpdateSelection shows the stored hero on its toggle in the grid.
 * HeroToggled writes a newly switched-on hero back into the metadata and then calls OnSelectedHero
 * on the object's HeroAltar, or on its ClanCastle when there is no altar.
 */
using UnityEngine;
using OBREZA;

public class MapEditHeroAltarPanel : MonoBehaviour {
	public MapEditHeroGrid heroGrid;

	void Start() {
	}

	public void UpdateSelection() {
		if (heroGrid != null && GridObject.HasSelection) {
			var selection = GridObject.GetSelection()[0];
			if (selection.mapObject.metadata.ContainsKey("heroId")) {
				string heroId = selection.mapObject.metadata["heroId"];
				if (heroGrid.toggleDict.ContainsKey(heroId)) {
					var toggle = heroGrid.toggleDict[heroId];
					int heroLevel = 1;
					// When the key is missing, the condition short-circuits and the default of 1
					// stays. When the key is present but unparseable, TryParse has already set
					// heroLevel to 0, so it is put back to 1.
					if (selection.mapObject.metadata.ContainsKey("heroLevel") && !int.TryParse(selection.mapObject.metadata["heroLevel"], out heroLevel)) {
						heroLevel = 1;
					}
					toggle.level = heroLevel;
					toggle.toggle.value = true;
				}
			} else {
				// An object with no heroId clears every toggle, so the grid shows no hero as
				// chosen.
				foreach (var element in heroGrid.toggleDict) {
					element.Value.toggle.value = false;
				}
			}
		}
	}

	public void HeroToggled(UIToggle toggle) {
		var heroToggle = toggle.GetComponent<MapEditHeroToggle>();
		// Only a toggle turning on writes metadata; switching one off leaves the stored hero as it
		// is.
		if (toggle.value && heroToggle != null && GridObject.HasSelection) {
			GridObject o = GridObject.GetSelection()[0];
			o.mapObject.metadata["heroId"] = heroToggle.hero.characterId;
			o.mapObject.metadata["heroLevel"] = heroToggle.hero.level.ToString();
			if (o.GetComponent<HeroAltar>() != null) {
				var altar = o.GetComponent<HeroAltar>();
				altar.OnSelectedHero();
			} else {
				var altar = o.GetComponent<ClanCastle>();
				altar.OnSelectedHero();
			}
		}
	}
}
