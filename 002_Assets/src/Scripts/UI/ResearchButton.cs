/*
 * Shows one troop's research entry: its name, current level, icon, the research cost read for its
 * level, a disabled overlay with its reason, and how many troops of its kind are in the scene. The
 * definition and laboratory are looked up lazily, from troopId and from the scene, and setting
 * either one redraws the entry at once.
 */
using UnityEngine;

namespace OBREZA
{
    public class ResearchButton : MonoBehaviour, IUnitDefinitionDisplay
    {
        [SerializeField]
        UILabel nameLabel;

        [SerializeField]
        UILabel levelLabel;

        [SerializeField]
        UISprite iconSprite;

        [SerializeField]
        CostView costView;

        [SerializeField] UISprite disabledSprite;
        [SerializeField] UILabel requirementLabel;

        [SerializeField] UILabel unitQuantity;

        [TroopIndex]
        public string troopId = string.Empty;

        UnitDefinition _definition;

        Laboratory _laboratory;

        public UnitDefinition definition
        {
            get
            {
                // The lookup is retried on every read while it returns null, so an unknown troopId
                // keeps UpdateDisplay returning early.
                if (_definition == null)
                {
                    _definition = UnitDatabase.instance.GetUnitById(troopId);
                }

                return _definition;
            }

            set
            {
                _definition = value;
                UpdateDisplay();
            }
        }

        public Laboratory laboratory
        {
            get
            {
                // Searches the scene for the first Laboratory. The result is cached only once one
                // is found.
                if (_laboratory == null)
                {
                    _laboratory = FindObjectOfType<Laboratory>();
                }

                return _laboratory;
            }

            set
            {
                _laboratory = value;
                UpdateDisplay();
            }
        }

        void Start()
        {
            UpdateDisplay();
        }

        public void UpdateDisplay()
        {
            if (definition == null)
            {
                return;
            }

            if (laboratory == null)
            {
                return;
            }

            int dataLevel = Game.instance.UnitLevel(definition);
            // Reads the lab requirement of the next level, dataLevel + 1. A troop at level 2
            // checks what level 3 needs.
            int labLv = definition.GetRequirementValue(UnitUpgradeRequirementType.LaboratoryLevel, dataLevel + 1);

            if (nameLabel != null)
            {
                nameLabel.text = definition.name;
            }

            if (levelLabel != null)
            {
                levelLabel.text = "Lv" + dataLevel;
            }

            if (iconSprite)
            {
                iconSprite.spriteName = definition.iconName;
            }

            if (costView != null)
            {
                var unitLevel = definition.GetLevel(dataLevel);
                float cost = unitLevel.researchCost;
                costView.SetCost(unitLevel.researchCostType, cost, false);
            }

            // Only the first matching case applies: quest lock, then lab too low, then already at
            // max level. Example: requirement 5 with lab level 4 shows the lab text. The
            // requirement label stays empty for a quest lock.
            if (definition.isLockedByQuest)
            {
                disabledSprite.gameObject.SetActive(true);

                if (requirementLabel != null)
                {
                    requirementLabel.text = string.Empty;
                }
            } 
            else if (labLv > laboratory.gridObject.level)
            {
                disabledSprite.gameObject.SetActive(true);

                if (requirementLabel != null)
                {
                    requirementLabel.text = string.Format("ラボの\nレベル{0}\nで解放", labLv);
                }
            }
            else if (definition.maxLevel == dataLevel)
            {
                disabledSprite.gameObject.SetActive(true);

                if (requirementLabel != null)
                {
                    requirementLabel.text = string.Format("MAX", labLv);
                }
            }
            else
            {
                disabledSprite.gameObject.SetActive(false);
            }

            if (unitQuantity != null)
            {
                // Scans every Troop in the scene on each refresh and counts those whose unitId
                // matches the definition's id.
                var trArray = GameObject.FindObjectsOfType<Troop>();
                int qty = 0;
                foreach (var tr in trArray)
                {
                    if (tr.unitId == definition.idString)
                    {
                        qty++;
                    }
                }
                unitQuantity.text = qty.ToString();
            }
        }
    }
}
