/*
 * Shows one troop row for the building held by the grid cursor. It displays a unit's name and
 * count, read through the held MapObject's indexer keyed by the unit's idString, and lets a slider
 * set that count. The slider's 0 to 1 range maps onto 0 to 50 units. The row refreshes when its
 * definition is set or a Map is posted. It does nothing without a cursor, a held object, a map
 * object or a definition.
 */
using UnityEngine;
using Apex.Services;
using OBREZA;

namespace OBREZA
{
    /// <summary>
    /// Unit troop item.
    /// </summary>
    public class UnitTroopItem : MonoBehaviour, IUnitDefinitionDisplay, IHandleMessage<Map>
    {
        [SerializeField]
        private UILabel textLabel;
        
        [SerializeField]
        private UISlider valueSlider;
        
        //---------------------------------------------
        // Properties
        //---------------------------------------------
        
        private UnitDefinition _definition;

        //---------------------------------------------
        // Monobehaviour
        //---------------------------------------------        
        
        void OnEnable ()
        {
            // Subscribed only while enabled, so hidden rows skip refreshes on map posts.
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
            Refresh();
        }
        
        //---------------------------------------------
        // IUnitDefinitionDisplay
        //---------------------------------------------
        
        /// <summary>
        /// Sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public UnitDefinition definition {
            set {
                _definition = value;
                // Unlike the scouting override rows, the count comes from the held building rather
                // than from map metadata.
                Refresh ();
            }
        }
        
        //---------------------------------------------
        // Private Methods
        //---------------------------------------------  
        
        private void Refresh ()
        {
            if (GridCursor.instance) {
                var gridObject = GridCursor.instance.gridObject;
                if (gridObject) {
                    var mapObject = gridObject.mapObject;
                    if (mapObject && _definition) {
                        // The count is read as a float straight from the map object, with no
                        // string parsing.
                        float count = mapObject[_definition.idString];
                        if (textLabel) {
                            textLabel.text = _definition.name + "s: " + count;
                        }
                        if (valueSlider) {
                            // For example, a count of 20 sets the slider to 0.4.
                            valueSlider.value = count / 50.0f;
                        }
                    }
                }
            }
        }
        
        public void OnValueChange ()
        {
            if (GridCursor.instance) {
                var gridObject = GridCursor.instance.gridObject;
                if (gridObject) {
                    var mapObject = gridObject.mapObject;
                    if (mapObject && _definition) {
                        // The full slider gives 50; for example, 0.5 gives 25, and fractional
                        // steps are floored to whole units.
                        float count = Mathf.Floor(UIProgressBar.current.value * 50.0f);
                        
                        // The count goes directly into the held building's map object, which
                        // MapEditorController serialises when the map is saved.
                        mapObject[_definition.idString] = count;
                        
                        Refresh();
                    }
                }
            }
        }
    }
}
