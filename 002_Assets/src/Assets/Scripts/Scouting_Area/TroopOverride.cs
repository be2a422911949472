/*
 * Edits the map-wide troop override. A header toggle is stored in metadata as "troopOverride", and
 * a grid holds one TroopOverrideItem row per unit definition in the configured categories. Rows
 * are built once, on the first enable: the existing first item is filled and cloned for each
 * further unit. After that each row manages its own metadata key. The header toggle is refreshed
 * on enable and whenever a Map is posted on the bus.
 */
using UnityEngine;
using Apex;
using Apex.Services;
using OBREZA;

namespace OBREZA
{
    /// <summary>
    /// Controller for dynamic troops for scouting areas
    /// </summary>
    public class TroopOverride : MonoBehaviour, IHandleMessage<Map>
    {
        /// <summary>
        /// Category order here sets the order of rows in the grid.
        /// </summary>
        [SerializeField]
        private UnitCategory[] unitCategories;

        //---------------------------------------------
        // Editor Properties
        //---------------------------------------------
        
        [SerializeField]
        private UIToggle overrideToggle;
        
        [SerializeField]
        private UIGrid itemGrid;
        
        [SerializeField]
        private TroopOverrideItem firstItem;

        /// <summary>
        /// Keeps rows from being built again when the object is re-enabled.
        /// </summary>
        private bool itemsPopulated;

        //---------------------------------------------
        // Monobehaviour
        //---------------------------------------------        
        
        void OnEnable ()
        {
            RefreshHeader();
            if (!itemsPopulated) {
                PopulateItems ();
                itemsPopulated = true;
            }
            
            // Subscribed after the header is filled, so a later LoadMap post re-reads the new
            // map's flag.
            GameServices.messageBus.Subscribe<Map>(this);
        }
        
        void OnDisable ()
        {
            GameServices.messageBus.Unsubscribe<Map>(this);
        }
        
        //---------------------------------------------
        // IHandleMessage<Map> Interface
        //---------------------------------------------
        
        /// <summary>
        /// Handle the specified map.
        /// </summary>
        /// <param name="map">Map.</param>
        public void Handle (Map map)
        {
            RefreshHeader();
        }

        //---------------------------------------------
        // Callbacks
        //---------------------------------------------        
        
        /// <summary>
        /// Callback for toggling value
        /// </summary>
        public void OnToggle ()
        {
            bool value = UIToggle.current.value;
            // bool.ToString stores "True" or "False".
            MapEditorController.instance.map.metadata ["troopOverride"] = value.ToString();
        }

        //---------------------------------------------
        // Private Methods
        //---------------------------------------------        
        
        private void RefreshHeader ()
        {
            string troopOverride;
            bool hasTroopOverride = MapEditorController.instance.map.metadata.TryGetValue ("troopOverride", out troopOverride);
            if (overrideToggle) {
                // Convert.ToBoolean reads "True" or "False" in any case; other text throws a
                // FormatException. A missing key leaves the toggle off.
                overrideToggle.value = hasTroopOverride ? System.Convert.ToBoolean(troopOverride) : false;
            }
        }
        
        private void PopulateItems ()
        {
            // One running index spans all categories, so only the very first definition uses
            // firstItem. For example, categories with 3 and 2 units give indices 0 to 4, and items
            // 1 to 4 are clones.
            int itemIndex = 0;
            
            foreach (var unitCategory in unitCategories) {
                var categoryList = UnitDatabase.instance.GetCategory(unitCategory);
                foreach (var unitDefinition in categoryList) {
                    PopulateItem(itemIndex++, unitDefinition);
                }
            }
        }
        
        private void PopulateItem (int itemIndex, UnitDefinition unitDefinition)
        {
            if (itemIndex == 0) {
                firstItem.definition = unitDefinition;
            } else {
                // The clone copies firstItem in its current state, and the definition is replaced
                // below.
                var item = Instantiate(firstItem.transform) as Transform;
                item.parent = itemGrid.transform;
                // Reparenting keeps the world scale, so the local scale is reset to one to match
                // the grid.
                item.localScale = Vector3.one;
                itemGrid.Reposition();
                
                var itemDisplay = item.As<IUnitDefinitionDisplay>(false);
                // Assigning the definition makes the row read its count from the metadata.
                itemDisplay.definition = unitDefinition;
            }
        }
    }
}
