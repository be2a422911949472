/*
 * Fills one unit-property row with its value at a level, an optional upgrade amount, and bars
 * scaled to the max-level value.
 */
using UnityEngine;

namespace OBREZA.UI.Main.Info
{
	public class Property : MonoBehaviour, PanelController.IItem<Property.Data> 
	{
		public class Data 
		{
			public UnitProperty unitProperty;
			public int level;
			public bool showUpgrade;
		}
	
		[SerializeField]
		private UILabel label;
		[SerializeField]
		private UIProgressBar currentLevelProgressBar;
		[SerializeField]
		private UIProgressBar nextLevelProgressBar;

		private Data _data;

		public Data data
		{
			set {
				_data = value;
				// Nothing is updated when the label is unassigned or the property is null.
				if (label) {
					var property = _data.unitProperty;
					if (property != null) {
						// Experience-gained rows hide themselves and skip the rest.
						if (property.type == UnitPropertyType.ExperienceGained) {
							gameObject.SetActive(false);
							return;
						}
						
						var level = _data.level;
						// With values 10, 20, 30, level 1 and upgrades shown: the max is 30, the
						// current value 20 and the next 30, so the label ends "20+10" and the bars
						// read 0.67 and 1.0.
						var maxLevel = property.values.Length - 1;
						var maxValue = property.GetValueForLevel(maxLevel);
						var levelValue = property.GetValueForLevel(level);
						var nextValue = property.GetValueForLevel(level + 1);
						var upgradeValue = nextValue - levelValue;
						// The "+" suffix is dropped for a zero gain, yet the next-level bar still
						// uses nextValue whenever showUpgrade is set.
						var showUpgrade = _data.showUpgrade && upgradeValue != 0;
						label.text = property.name + (int)levelValue + (showUpgrade ? "+" + (int)upgradeValue : string.Empty);
						if (currentLevelProgressBar) {
							currentLevelProgressBar.value = levelValue / maxValue;
						}
						if (nextLevelProgressBar) {
							if (_data.showUpgrade) {
								nextLevelProgressBar.value = nextValue / maxValue;
							} else {
								nextLevelProgressBar.value = 0;
							}
						}
					}
				}
			}
		}
	}
}
