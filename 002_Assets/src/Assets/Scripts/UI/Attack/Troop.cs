/*
 * Displays one troop entry (icon, count and level) whenever a troop/count pair is assigned through
 * its write-only data property.
 */
using UnityEngine;
using OBREZA.UI;
using OBREZA.UI.Attack;

namespace OBREZA.UI.Attack
{
	public class Troop : MonoBehaviour, PanelController.IItem<TroopValuePair> 
	{
		[SerializeField]
		private UISprite iconSprite;
		[SerializeField]
		private UILabel countLabel;
		[SerializeField]
		private UILabel levelLabel;

		private UnitDefinition unitDefinition;
		private int count;
		
		public TroopValuePair data {
			set {
				unitDefinition = value.troopUnitDefinition;
				if (iconSprite) {
					iconSprite.spriteName = unitDefinition.iconName;
				}
				// The count gets an "x" prefix, so 12 reads "x12"; the level text asks
				// Game.instance.UnitLevel for this definition.
				count = value.count;
				if (countLabel) {
					countLabel.text = "x" + count;
				}
				if (levelLabel) {
					levelLabel.text = "Lv" + Game.instance.UnitLevel(unitDefinition);
				}
			}
		}
	}
}
