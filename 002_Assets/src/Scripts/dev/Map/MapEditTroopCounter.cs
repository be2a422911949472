/*
 * Edits how many of one unit a map should hold and at what level, with the count kept in 0..999
 * and the level in 1..the unit's maxLevel. Both numbers are stored as strings in a metadata
 * dictionary under the keys unitId and unitId + "_level". That is normally the map's own metadata,
 * or the first selected grid object's when isSetTroopForEnemyArmyHouse is set. RefreshCount loads
 * the stored values into the fields. Each edit handler changes a field, redraws the labels, then
 * calls UpdateCount to write both keys back, so the stored values follow every click.
 */
using UnityEngine;
using OBREZA;

namespace OBREZA {
	public class MapEditTroopCounter : MonoBehaviour {
		[TroopIndexAttribute]
		public string unitId;
		private UnitDefinition _unit;
		[SerializeField] UILabel numberLabel;
		[SerializeField] UILabel levelLabel;
		[SerializeField] UISprite icon;
    	[SerializeField] private UILabel nameLabel;
    	[SerializeField] private UIInput quantityInput;
        public bool isSetTroopForEnemyArmyHouse = false;

    	public int count = 0;
		public int levelCount = 1;
		/// <summary>
		/// Looked up in UnitDatabase on every read rather than cached.
		/// </summary>
		public UnitDefinition unit { get{
				return UnitDatabase.instance.GetUnitById(unitId);
			} 
		}
		
		void Start() {
			RefreshCount();
			UpdateLabel();
			icon.spriteName = unit.iconName;
            if (nameLabel && isSetTroopForEnemyArmyHouse) {
                nameLabel.text = unitId;
            }
		}

        public void LevelUp() {
            levelCount = levelCount + 1;

            // Clamped to the definition's maxLevel, so further clicks at the top leave the level
            // there.
            if (levelCount > unit.maxLevel) {
                levelCount = unit.maxLevel;
            }
            UpdateLabel();
            UpdateCount();
        }
        public void LevelDown()
        {
            levelCount = levelCount - 1;
            if (levelCount < 1)
            {
                levelCount = 1;
            }
            UpdateLabel();
            UpdateCount();
        }

        public void Up() {
			count++;
			// Capped at 999, matching the three-digit label; the input box is also rewritten so it
			// stays in step with the buttons.
			if (count > 999 ) {
				count = 999;
			}
			quantityInput.value = count.ToString();
			UpdateLabel();			
			UpdateCount();
		}
		public void Down() {
			count--;
			if (count < 0) {
				count = 0;
			}
            quantityInput.value = count.ToString();
            UpdateLabel();
			UpdateCount();
		}

		public void UpdateLabel() {
			// Zero-padded, so a count of 7 at level 3 shows as "007" and "03".
			numberLabel.text = count.ToString("000");
			levelLabel.text = levelCount.ToString("00");
		}

	    public void UpdateCountInput()
	    {
	        quantityInput.value = count.ToString("000");
	    }

		public void RefreshCount() {
			var map = MapEditorController.instance.map;
			if (map == null) return;
            // With this flag set but no selection, the fields keep their current values.
            if (isSetTroopForEnemyArmyHouse) {
                if (GridObject.HasSelection) {
                    var selection = GridObject.GetSelection()[0];
                    // A missing key, or text that int.Parse rejects, falls back to 0 for the count
                    // and 1 for the level.
                    if (!selection.mapObject.metadata.ContainsKey(unitId)) {
                        count = 0;
                    } else {
                        try {
                            count = int.Parse(selection.mapObject.metadata[unitId]);
                        }
                        catch { count = 0; }
                    }
                    if (!selection.mapObject.metadata.ContainsKey(unitId + "_level")) {
                        levelCount = 1;
                    } else {
                        try {
                            levelCount = int.Parse(selection.mapObject.metadata[unitId + "_level"]);
                        }
                        catch { levelCount = 1; }
                    }
                }
            } else {
                if (!map.metadata.ContainsKey(unitId)) {
                    count = 0;
                } else {
                    try {
                        count = int.Parse(map.metadata[unitId]);
                    }
                    catch { count = 0; }
                }
                if (!map.metadata.ContainsKey(unitId + "_level")) {
                    levelCount = 1;
                } else {
                    try {
                        levelCount = int.Parse(map.metadata[unitId + "_level"]);
                    }
                    catch { levelCount = 1; }
                }
            }
        }

	    public void UpdateCount() {
			var map = MapEditorController.instance.map;
			if (map == null) return;
            if (isSetTroopForEnemyArmyHouse) {
                if (GridObject.HasSelection) {
                    var selection = GridObject.GetSelection()[0];
                    // Writes both keys every time, so saving a count also stores the current
                    // level; for example, count 12 at level 3 gives "12" and "3".
                    selection.mapObject.metadata[unitId] = count.ToString();
                    selection.mapObject.metadata[unitId + "_level"] = levelCount.ToString();
                }
            } else {
			    map.metadata[unitId] = count.ToString();
			    map.metadata[unitId+"_level"] = levelCount.ToString();
            }
		}

        public void OnQuantityChange() {
            // The typed value is clamped to 0..999 before it is stored, so -5 becomes 0 and 1200
            // becomes 999.
            int number = int.Parse(quantityInput.value);
	        if (number < 0) {
		        number = 0;
            }
            if (number > 999) {
                number = 999;
            }
            count = number;
            UpdateLabel();
            UpdateCount();
        }
	}
}
