/*
 * Fills an icon and a text label from either a placed MapObject or a UnitDefinition, through two
 * write-only properties. The icon name is the unit's id plus "_1". The label shows the object's id
 * and level, or the definition's name with Level 1.
 */
using System;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace OBREZA {
	public class InfoDisplay : MonoBehaviour, IUnitDefinitionDisplay, IMapObjectDisplay {
		[SerializeField] UISprite iconSprite;
		[SerializeField] UILabel infoLabel;
		
		public MapObject mapObject {
			set {
				_mapObject = value;
				if (iconSprite) {
					iconSprite.spriteName = _mapObject.unit.idString+"_1";
				}
				if (infoLabel) {
					// A level 3 object, for example, shows its id, a blank line, then "Level 3".
					string s = string.Empty;
					s += _mapObject.idString + "\n\n";
					s += "Level " + _mapObject.level;
					infoLabel.text = s;
				}
			}
		} MapObject _mapObject;


		public UnitDefinition definition {
			set {
				_definition = value;
				if (iconSprite) {
					iconSprite.spriteName = _definition.idString + "_1";
				}
				if (infoLabel) {
					string s = string.Empty;
					s += _definition.name + "\n\n";
					s += "Level 1";
					infoLabel.text = s;
				}
			}
		} UnitDefinition _definition;
	}
}
