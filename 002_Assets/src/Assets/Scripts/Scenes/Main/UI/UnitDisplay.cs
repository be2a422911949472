/*
 * Shows a unit definition's name, icon, first-level cost and current troop level on whichever
 * optional widgets are assigned. All of this happens in the write-only definition setter, so the
 * display changes only when a definition is assigned.
 */
using UnityEngine;

namespace OBREZA {
    // Base Unit display - a simple class with no game logic.
    public class UnitDisplay : MonoBehaviour, IUnitDefinitionDisplay {

        [SerializeField]
        private UILabel nameLabel = null;
        
        [SerializeField]
        private UISprite iconSprite = null;
        
        [SerializeField]
        private CostView costView = null;

        [SerializeField]
        private UILabel levelLabel = null;

        // External API: get def.
		private UnitDefinition _definition;
        public UnitDefinition definition {
            set {
                _definition = value;
                if (nameLabel) {
                    nameLabel.text = _definition.name;
                }
                if (iconSprite) {
                    iconSprite.spriteName = _definition.iconName;
                }
                if (costView) {
                    // The cost always comes from levels[0], so when a costView is set the
                    // definition needs at least one level.
                    UnitLevel firstLevel = _definition.levels[0];
                    costView.SetCost(firstLevel.costType, firstLevel.cost, false);
                }
                if (levelLabel != null) {
                    // The level comes from BattleControllerBase.instance, which must exist
                    // whenever a levelLabel is assigned.
                    int troopLevel = BattleControllerBase.instance.GetTroopLevel(_definition);
                    levelLabel.text = "Lv. " + troopLevel;
                }
            }
        }
    }
}
