/*
 * One cell of the hero grid. It wraps a HeroInstance, shows its level and either its portrait or
 * its name, lets the editor change the level, and adds the hero to or removes it from the game's
 * hero source when toggled. Assigning hero refreshes every display element at once. The name and
 * portrait updates look up the parent MapEditHeroGrid, so hero must be assigned only after the
 * toggle sits under that grid.
 */
using UnityEngine;

public class MapEditHeroToggle : MonoBehaviour {
	[SerializeField] private UI2DSprite icon;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UIInput levelInput;
    private MapEditHeroGrid heroGrid;
    [HideInInspector]
    public string heroName;

	/// <summary>
	/// Makes the active check sprite fully transparent; the toggle's value itself is not changed.
	/// </summary>
	public void HideCheck()
    {
        var toggleHide = toggle;
        toggleHide.activeSprite.alpha = 0f;
    }

	public HeroInstance hero {
		get {
			return _hero;
		}
		set {
			_hero = value;
			UpdateLevelLabel();
			UpdateLevelInput();
			UpdatePortrait();
            UpdateNameLabel();
		}
	} HeroInstance _hero;

	/// <summary>
	/// Reads and writes go straight to the wrapped hero, so this must not be used before hero is
	/// assigned.
	/// </summary>
	public int level {
		get {
			return _hero.level;
		}
		set {
			_hero.level = value;
			UpdateLevelLabel();
			UpdateLevelInput();
		}
	}

	public UIToggle toggle {
		get {
			if (_toggle == null) {
				_toggle = GetComponent<UIToggle>();
			}
			return _toggle;
		}
	} UIToggle _toggle;

	public void OnLevelChange() {
        if (hero != null) {
			try {
				int i = int.Parse(levelInput.value);
				// Clamps into 1..maxLevel; for example, with maxLevel 30, an entry of 0 becomes 1
				// and 45 becomes 30. Only the label is refreshed, not the input text.
				if (i < 1) {
					i = 1;
				}
				if (i > hero.maxLevel) {
					i = hero.maxLevel;
				}
				hero.level = i;
				UpdateLevelLabel();
			}
			catch {
				// Unparseable text is replaced by the current level, and the hero is left
				// unchanged.
				levelInput.value = hero.level.ToString();
			}
			
		}
	}
	public void LevelUp() {
		if (hero != null && hero.level < hero.maxLevel) {
			hero.level++;
			UpdateLevelLabel();
		}
	}
	public void LevelDown() {
		if (hero != null && hero.level > 1) {
			hero.level--;
			UpdateLevelLabel();
		}
	}
	public void Toggle(UIToggle toggle) {
		if (toggle.value) {
			AddHeroToMap();
		}
		else {
			RemoveHeroFromMap();
		}
	}

	void UpdateLevelInput() {
		// Formats with two digits, so level 7 shows as "Lv 07".
		levelInput.value = (hero == null) ? "Lv --" : "Lv "+hero.level.ToString("00");
	}

	void UpdateLevelLabel() {
		levelLabel.text = (hero == null) ? "Lv --" : "Lv " + hero.level.ToString("00");
	}

	void UpdateNameLabel() {
		heroGrid = GetComponentInParent<MapEditHeroGrid>();
		if (heroGrid.isLoadTakenoko && nameLabel != null) {
			nameLabel.text = (hero == null) ? "Name --" : heroName;
		}
    }

	void UpdatePortrait() {
		heroGrid = GetComponentInParent<MapEditHeroGrid>();
		if (icon && hero != null && !heroGrid.isLoadTakenoko) {
			icon.sprite2D = hero.definition.LoadIconSprite();
		}
	}
	void AddHeroToMap() {
		if (hero != null) {
			Game.instance.heroSource.AddHero(hero);
			// altarId is copied from uniqueId only after AddHero has run.
			hero.altarId = hero.uniqueId;
		}
	}
	void RemoveHeroFromMap() {
		// A uniqueId of 0 is treated as not added, so nothing is removed.
		if (hero != null && hero.uniqueId != 0) {
			Game.instance.heroSource.RemoveHero(hero.uniqueId);
			hero.altarId = 0;
		}
	}
}
