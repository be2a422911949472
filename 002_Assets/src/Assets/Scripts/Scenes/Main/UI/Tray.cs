/*
 * Each time the tray is enabled, it fills a scrolling grid with one item per structure unit from
 * UnitDatabase. When disabled, it destroys the copies. The serialized firstItem takes the first
 * unit and is cloned for the rest, so it must stay under the grid as the template.
 */
using UnityEngine;
using Apex;

namespace OBREZA {
    // Tray controller.
    public class Tray : MonoBehaviour {
        [SerializeField]
        private UIGrid itemGrid = null;

        [SerializeField]
        private TrayItem firstItem = null;

        [SerializeField]
        private UIScrollView scrollView;

        void OnEnable() {
            PopulateItems();
        }

        void OnDisable() {
            // Destroys every child except the template, so the next enable starts again from a
            // single item.
            for (int c = itemGrid.transform.childCount - 1; c >= 0; c--) {
                Transform child = itemGrid.transform.GetChild(c);
                if (child != firstItem.transform) {
                    Destroy(child.gameObject);
                }
            }
        }

        private void PopulateItems() {
            // Add definitions to the tray.
            int i = 0;

            // Reset the spawn position.
            scrollView.ResetPosition();

            // Populate the item bar.
            string[] unitIds = UnitDatabase.instance.GetUnitIdsForType(UnitType.Structure);
            foreach (string unitId in unitIds) {
                UnitDefinition def = UnitDatabase.instance.GetUnitById(unitId);
                PopulateItem(i++, def);
            }

            // Reset the spawn position and drag.
            scrollView.ResetPosition();
        }

        private void PopulateItem(int itemIndex, UnitDefinition unitDefinition) {
            // Index 0 reuses the template. Later items clone it while it still holds unit 0, then
            // overwrite the clone's definition.
            if (itemIndex == 0) {
                // First item is already set.
                firstItem.definition = unitDefinition;
            }
            else {
                Transform newItemTransform = Instantiate(firstItem.transform) as Transform;
                newItemTransform.parent = itemGrid.transform;
                newItemTransform.localScale = Vector3.one;
                // Repositioning after each clone keeps the items laid out in order.
                itemGrid.Reposition();

                IUnitDefinitionDisplay newItemGO = newItemTransform.As<IUnitDefinitionDisplay>(false);
                newItemGO.definition = unitDefinition;
            }
        }
    }
}
