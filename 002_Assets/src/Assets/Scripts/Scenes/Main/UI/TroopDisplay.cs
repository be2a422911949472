using UnityEngine;

namespace OBREZA {
    // Simple controller for a single troop count.
    public class TroopDisplay : MonoBehaviour, ITroopResourceDisplay {
        [SerializeField]
        private UILabel resourceLabel = null;

		/// <summary>
		/// Cached count; Update redraws only when the source reports a different value.
		/// </summary>
		[HideInInspector]
		public int currentValue = -1;

        // External API: get def.
        private UnitDefinition _troopUnitDefinition;
        public UnitDefinition troopUnitDefinition {
            get {
                return _troopUnitDefinition;
            }
            set {
                _troopUnitDefinition = value;
                UpdateDisplay();
            }
        }
        
        // Keeps track of which source we're using.
        private ITroopSource troopSource = null;

        void Awake() {
            // A SceneController in the scene takes precedence; Game.instance is used only when
            // none exists.
            SceneController scene = FindObjectOfType<SceneController>();
            troopSource = scene;
            if (troopSource == null) {
                // Fallback to game.
                troopSource = Game.instance;
            }
        }

        void Start() {
            UpdateDisplay();
        }

        void Update() {
            if(troopSource != null && currentValue != troopSource.GetTroops(_troopUnitDefinition)) {
                UpdateDisplay();
            }
        }
		
        /// Updates current info based on all the source stuff.
        public void UpdateDisplay() {
            if (troopSource != null) {
				currentValue = troopSource.GetTroops(_troopUnitDefinition);
                // The count is cached even without a definition or label, so Update stops
                // retrying.
                if (_troopUnitDefinition && resourceLabel) {
				    resourceLabel.text = "x" + currentValue;
                }
            }
        }
    }
}
