/*
 * Shows the map's "mapName" metadata in an input field, with "New Village" when the key is absent,
 * and writes each edit back. It refreshes on enable and whenever a Map is posted on the message
 * bus, which MapEditorController.LoadMap does.
 */
using UnityEngine;
using Apex.Services;

namespace OBREZA
{
    public class MapName : MonoBehaviour, IHandleMessage<Map>
    {
        //---------------------------------------------
        // Editor Properties
        //---------------------------------------------

        [SerializeField]
        private UIInput nameInput;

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

        private void Refresh() {
            // Returns early when enabled before the editor controller exists or has a map.
            if( MapEditorController.instance == null || MapEditorController.instance.map == null ) {
                return;
            }
            string mapName;
            bool hasMapName = MapEditorController.instance.map.metadata.TryGetValue ("mapName", out mapName);
            // Sets the placeholder defaultText rather than the input's value.
            nameInput.defaultText = (hasMapName) ? mapName : "New Village";
        }

        public void OnSubmit ()
        {
        }

        public void OnChange ()
        {
            string mapName = UIInput.current.value;
            // Every change is written at once, an empty string included, replacing any earlier
            // name.
            MapEditorController.instance.map.metadata ["mapName"] = mapName;
        }
    }
}
