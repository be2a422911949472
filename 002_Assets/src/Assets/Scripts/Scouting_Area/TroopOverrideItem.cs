/*
 * Shows one row of the troop override list: a unit's name and an override count kept in the map
 * metadata under the unit's idString, with a slider that sets it. The slider's 0 to 1 range maps
 * onto 0 to 50 units, and counts are stored as strings. Setting the definition or receiving a
 * posted Map refreshes the row.
 */
using Apex.Services;
using UnityEngine;
using OBREZA;

namespace OBREZA
{
	/// <summary>
	/// Troop override Item to scouting areas
	/// </summary>
	public class TroopOverrideItem : MonoBehaviour, IUnitDefinitionDisplay, IHandleMessage<Map>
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
                // Rows are built after the map exists, so assigning the definition shows the
                // stored count right away.
                Refresh ();
            }
        }
        
        //---------------------------------------------
        // Private Methods
        //---------------------------------------------  
        
        private void Refresh ()
        {
            // Nothing is shown until a definition has been assigned.
            if(_definition) {
                string value;
                bool hasOverride = MapEditorController.instance.map.metadata.TryGetValue (_definition.idString, out value);
                if (textLabel) {
                    // For example, a unit named Knight with stored value "12" reads "Knights: 12";
                    // a missing key shows 0.
                    textLabel.text = _definition.name + "s: " + (hasOverride ? value : "0");
                }
                if (valueSlider) {
                    valueSlider.value = hasOverride ? (float)System.Convert.ToDouble(value) / 50.0f : 0;
                }
            }
        }

		public void OnValueChange ()
        {
            if(_definition) {
                // Floor keeps whole units. For example, slider 0.37 gives floor(18.5) = 18, stored
                // as "18"; the full slider stores 50.
                float value = Mathf.Floor(UIProgressBar.current.value * 50.0f);
                MapEditorController.instance.map.metadata [_definition.idString] = value.ToString();
                // Refreshing right away shows the floored count and moves the slider to that step.
                Refresh ();
            }
        }
	}
}
