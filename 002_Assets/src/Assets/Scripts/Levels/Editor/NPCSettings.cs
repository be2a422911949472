/*
 * Edits the NPC trophies and experience stored in the editor map's metadata under "trophies" and
 * "exp". The fields show "0" when a key is missing. They refresh on enable, whenever a Map is
 * posted on the bus, and each time the panel is about to show, so a newly loaded map replaces
 * stale text. Typed text goes straight into the metadata.
 */
using UnityEngine;
using Apex.Services;
using OBREZA;

namespace OBREZA
{
    /// <summary>
    /// NPC settings controller
    /// </summary>
    public class NPCSettings : PanelController, IHandleMessage<Map>
    {
        //---------------------------------------------
        // Editor Properties
        //---------------------------------------------

        [SerializeField]
        private UIInput trophiesInput;
        
        [SerializeField]
        private UIInput expInput;

        //---------------------------------------------
        // Monobehaviour
        //---------------------------------------------

        void OnEnable ()
        {
            Refresh();

            GameServices.messageBus.Subscribe<Map>(this);
        }

        void OnDisable ()
        {
            GameServices.messageBus.Unsubscribe<Map>(this);
        }

        //---------------------------------------------
        // IHandleMessage<Map> Interface
        //---------------------------------------------

        public void Handle (Map map)
        {
            Refresh();
        }

        //---------------------------------------------
        // PanelController
        //---------------------------------------------
        
        protected override void PanelWillShow ()
        {
            // Base panel handling runs before the fields are filled.
            base.PanelWillShow();
            Refresh();
        }

        //---------------------------------------------
        // Callbacks
        //---------------------------------------------

        /// <summary>
        /// Callback for trophy count change
        /// </summary>
        public void OnTrophyCountChange ()
        {
            string value = UIInput.current.value;
            // The raw input string is stored without parsing, so non-numeric text is kept as
            // typed.
            MapEditorController.instance.map.metadata ["trophies"] = value;
        }

        /// <summary>
        /// Callback for NPC EXP change
        /// </summary>
        public void OnEXPChange ()
        {
            string value = UIInput.current.value;
            MapEditorController.instance.map.metadata ["exp"] = value;
        }

        private void Refresh() {
            // Returns early when there is no controller or map yet, leaving the fields unchanged.
            if( MapEditorController.instance == null || MapEditorController.instance.map == null ) {
                return;
            }
            string trophies;
            bool hasTrophies = MapEditorController.instance.map.metadata.TryGetValue ("trophies", out trophies);
            // A missing key shows "0"; defaultText is the placeholder, not the input's value.
            trophiesInput.defaultText = (hasTrophies) ? trophies : "0";
            
            string exp;
            bool hasExperience = MapEditorController.instance.map.metadata.TryGetValue ("exp", out exp);
            // Experience follows the same rule, so a map without "exp" also shows "0".
            expInput.defaultText = (hasExperience) ? exp : "0";
        }
    }
}
