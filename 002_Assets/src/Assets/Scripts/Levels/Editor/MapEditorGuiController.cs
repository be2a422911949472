/*
 * Shows and hides the editor's context buttons from the current grid selection every frame, and
 * forwards button actions to MapEditorController. Update hides every context button first and then
 * enables only those that fit the selection. Delete and the takenoko toggle appear for any
 * selection. The mode, altar, clan castle and status buttons appear only for a single building
 * with the matching component. When the selection count changes, or when a selection appears or
 * disappears, buttonGrid is flagged for repositioning. TestMap and Replay store the current map in
 * the static _testMap before loading another scene, so MapEditorController reuses it instead of
 * PlayerPrefs when the editor scene starts again.
 */
using UnityEngine;

namespace OBREZA
{
    public class MapEditorGuiController : MonoBehaviour
    {
        /// <summary>
        /// Static so it survives scene loads. This class only ever assigns it a map, never null, so
        /// after one test every later editor start takes this map.
        /// </summary>
        public static Map _testMap;
		
		//--------------------------------------
		// Editor Properties
		//--------------------------------------	
		
		public UIButton deleteSelectionButton;
		public UIButton heroAltarButton;
		public UIButton takenokoHeroAltarButton;
		public UIButton heroClanCastleButton;
		public UIButton enemyClanCastleButton;
		public UIButton changeXBowModeButton;
		public UIButton changeInfernoModeButton;
		public UIButton takenokoButton;
        public UIButton buildingStatusButton;
        
		public UIGrid buttonGrid;
		public UIInput mapName;
		
		//--------------------------------------
		// Properties
		//--------------------------------------	
		
		private int prevSelectionCount;
		/// <summary>
		/// Last frame's selection state, compared in Update to detect changes.
		/// </summary>
		private bool prevHadSelection;
		
		//--------------------------------------
		// Singleton
		//--------------------------------------	
        
        private static MapEditorGuiController _instance = null;
        public static MapEditorGuiController instance
        {
            get
            {
                if(_instance == null) {
                    // Comparing a UnityEngine.Object with null is also true for a destroyed
                    // object, so a stale instance is searched for again.
                    _instance = FindObjectOfType(typeof(MapEditorGuiController)) as MapEditorGuiController;
                }
                return _instance;
            }
        }
		
		//--------------------------------------
		// Public Accessors
		//--------------------------------------	
		
		public static Map testMap
		{
			get { return _testMap; }
		}
		
		//--------------------------------------
        // Monobehaviour
        //--------------------------------------	
		
		void Awake ()
		{
			// loading map editor gui in testing must redirect back to regular map editor
			if (Application.loadedLevelName == "MapEditorGui") {
				// The GUI scene is meant to be loaded on top of the editor, so opening it alone
				// switches to the MapEditor scene.
				Application.LoadLevel("MapEditor");
				Debug.ClearDeveloperConsole ();
			}
		}
		
		void Start ()
		{
			// Subscribed in Start rather than Awake so GridCursor.instance can be resolved first.
			GridCursor.instance.OnAttach += HandleOnAttach;
			GridCursor.instance.OnDetach += HandleOnDetach;
		}

		void HandleOnDetach ()
		{
		}

		void HandleOnAttach ()
		{
			// Attaching an object can change which buttons are shown, so the grid is laid out
			// again.
			buttonGrid.repositionNow = true;
		}
		
		void Update ()
		{
			// Every context button is hidden first, so each branch below only needs to enable what
			// fits the selection.
			takenokoButton.gameObject.SetActive (false);
			deleteSelectionButton.gameObject.SetActive (false);
			changeInfernoModeButton.gameObject.SetActive (false);
			changeXBowModeButton.gameObject.SetActive (false);
			heroAltarButton.gameObject.SetActive (false);
			takenokoHeroAltarButton.gameObject.SetActive (false);
			heroClanCastleButton.gameObject.SetActive (false);
            buildingStatusButton.gameObject.SetActive (false);
			enemyClanCastleButton.gameObject.SetActive (false);
			
			if( GridObject.HasSelection ) {
				if( takenokoButton != null ) {
					takenokoButton.gameObject.SetActive(true);
					GridObject[] selectedObjects = GridObject.GetSelection();
					var buttonLabel = takenokoButton.GetComponentInChildren<UILabel>();
					if( buttonLabel )
						buttonLabel.text = "IsTakenoko: " + selectedObjects[0].mapObject.isTakenoko;
					buttonGrid.repositionNow = true;
				}
				if( deleteSelectionButton != null ) {
					deleteSelectionButton.gameObject.SetActive(true);
				}
				if( changeXBowModeButton != null ) {
                    GridObject[] selectedObjects = GridObject.GetSelection();
					// Shown only for exactly one selected XBow; two selected XBows keep the button
					// hidden. The label shows one of two fixed texts according to the stored mode.
					if( selectedObjects.Length == 1 && selectedObjects[0].GetComponent<XBow>() != null ) {
						changeXBowModeButton.gameObject.SetActive(true);
						UILabel buttonLabel = changeXBowModeButton.GetComponentInChildren<UILabel>();
						if( buttonLabel ){
							if( selectedObjects[0].mapObject.XbowMode == XBow.Mode.Ground ){
								buttonLabel.text = "地上対象";
							} else {
								buttonLabel.text = "地上空中対象";
							}
						}
						
					}
				}
				if (changeInfernoModeButton != null){
					GridObject[] selectedObjects = GridObject.GetSelection();
					if (selectedObjects.Length == 1 && selectedObjects[0].GetComponent<InfernoTower>() != null){
						changeInfernoModeButton.gameObject.SetActive(true);
						UILabel buttonLabel = changeInfernoModeButton.GetComponentInChildren<UILabel>();
						if (buttonLabel){
							if(selectedObjects[0].mapObject.infernoMode == InfernoTower.Mode.SingleTarget){
								buttonLabel.text = "単体対象";
							}else{
								buttonLabel.text = "複数対象";
							}
						}
					}
				}
				if( heroAltarButton != null ) {
                    GridObject[] selectedObjects = GridObject.GetSelection();
					// A non-takenoko altar shows only heroAltarButton, while a takenoko altar
					// shows both altar buttons.
					if( selectedObjects.Length == 1 && selectedObjects[0].GetComponent<HeroAltar>() != null) {
						if ( !selectedObjects[0].GetComponent<HeroAltar>().mapObject.isTakenoko ) {
							heroAltarButton.gameObject.SetActive (true);
						}
					}
				}
				if( takenokoHeroAltarButton != null ) {
                    GridObject[] selectedObjects = GridObject.GetSelection();
					if( selectedObjects.Length == 1 && selectedObjects[0].GetComponent<HeroAltar>() != null) {
						if ( selectedObjects[0].GetComponent<HeroAltar>().mapObject.isTakenoko ) {
							takenokoHeroAltarButton.gameObject.SetActive (true);
							heroAltarButton.gameObject.SetActive (true);
						}
					}
				}
				if( heroClanCastleButton != null ) {
                    GridObject[] selectedObjects = GridObject.GetSelection();
					if( selectedObjects.Length == 1) {
						if(selectedObjects[0].GetComponent<ClanCastle>() != null) {
							heroClanCastleButton.gameObject.SetActive (true);
						}
						else
						{
							heroClanCastleButton.gameObject.SetActive (false);						
						}
					}
					else{
						heroClanCastleButton.gameObject.SetActive (false);						
					}
				}
				if( enemyClanCastleButton != null ) {
                    GridObject[] selectedObjects = GridObject.GetSelection();
					if( selectedObjects.Length == 1) {
						if(selectedObjects[0].GetComponent<EnemyClanCastle>() != null) {
							enemyClanCastleButton.gameObject.SetActive (true);
						}
						else
						{
							enemyClanCastleButton.gameObject.SetActive (false);						
						}
					}
					else{
						enemyClanCastleButton.gameObject.SetActive (false);						
					}
				}
                if ( buildingStatusButton != null && GridObject.HasSelection ) {
                    GridObject[] selectedObjects = GridObject.GetSelection();
                    if ( selectedObjects.Length == 1 && selectedObjects[0].GetComponent<BossTower>() != null ) {
                        buildingStatusButton.gameObject.SetActive (true);
                    }
                }
			}
			
			bool refresh = false;
			// Either change sets refresh, so the grid is repositioned at most once per frame.
			if( prevSelectionCount != GridObject.selectedObjects.Count ) {
				prevSelectionCount = GridObject.selectedObjects.Count;
				refresh = true;
			}
			if( prevHadSelection != GridObject.HasSelection ) {
				prevHadSelection = GridObject.HasSelection;
				refresh = true;
			}
			if( refresh == true ) {
				buttonGrid.repositionNow = true;
			}
		}

		/// <summary>
		/// Switches the selected tower's mode, copies the new mode into its map object so it is
		/// stored with the map, then shows the label for that mode.
		/// </summary>
		public void ChangeInfernoMode(){
			GridObject infernoTowerObject = new GridObject();
			if( GridObject.HasSelection ) {
				GridObject[] selectedObjects = GridObject.GetSelection();
				if( selectedObjects.Length == 1 && selectedObjects[0].GetComponent<InfernoTower>() != null ) {
					infernoTowerObject = selectedObjects[0];
				}	
			}
			InfernoTower infernoTower = infernoTowerObject.GetComponent<InfernoTower>();
			infernoTower.SwitchMode();
			infernoTowerObject.mapObject.infernoMode = infernoTower.mode;

			UILabel buttonLabel = changeInfernoModeButton.GetComponentInChildren<UILabel>();
			if (buttonLabel) {
				if (infernoTower.mode == InfernoTower.Mode.SingleTarget) {
					buttonLabel.text = "単体対象";
				} else {
					buttonLabel.text = "複数対象";
				}
			}
		}

		public void ChangeXBowMode ()
		{
			GridObject xBowTowerObject = new GridObject();
			if( GridObject.HasSelection ) {
				GridObject[] selectedObjects = GridObject.GetSelection();
				if( selectedObjects.Length == 1 && selectedObjects[0].GetComponent<XBow>() != null ) {
					xBowTowerObject = selectedObjects[0];
				}	
			}
			XBow xBowTower = xBowTowerObject.GetComponent<XBow>();
			xBowTower.SwitchMode();
			xBowTowerObject.mapObject.XbowMode = xBowTower.mode;

			UILabel buttonLabel = changeXBowModeButton.GetComponentInChildren<UILabel> ();
			if (buttonLabel) {
				if (xBowTower.mode == XBow.Mode.Ground) {
					buttonLabel.text = "地上対象";
				} else {
					buttonLabel.text = "地上空中対象";
				}
			}
		}
		
		/// <summary>
		/// Each selected object is flipped on its own. For example, two objects with true and false
		/// become false and true; they are not set to one shared value.
		/// </summary>
		public void ChangeTakenoko ()
		{
			if( GridObject.HasSelection ) {
				GridObject[] selectedObjects = GridObject.GetSelection();
				foreach( GridObject selectedObject in selectedObjects ) {
					selectedObject.mapObject.isTakenoko = !selectedObject.mapObject.isTakenoko;
					selectedObject.UpdateBuildingView();
				}
			}
		}
		
		/// <summary>
		/// The parameter hides the buttonGrid field; only counters under the passed object are
		/// refreshed.
		/// </summary>
		public void OnShowSetTroopForEnemyArmyHouse (GameObject buttonGrid){
			MapEditTroopCounter[] troopCounters = buttonGrid.GetComponentsInChildren<MapEditTroopCounter>();
			foreach( MapEditTroopCounter troopCounter in troopCounters ) {
				troopCounter.RefreshCount();
				troopCounter.UpdateLabel();
			}
		}

        /// <summary>
        /// Changes building status
        /// </summary>
        public void ChangeBuildingStatus()
        {
            
        }
        
		//--------------------------------------
		// Public
		//--------------------------------------	
		
		public void ShowPanel (UIPanel panel)
		{
			// Any object held by the cursor is force-detached before the panel is shown. Panels
			// are shown and hidden only through alpha and stay active.
			if( GridCursor.instance != null) {
				GridCursor.instance.ForceDetach();
			}
			panel.alpha = 1;
		}
		
		public void HidePanel (UIPanel panel)
		{
			panel.alpha = 0;
		}
		
		public void DeleteSelection()
		{
            // The selection is copied before ClearSelection so that every object can still be
            // removed from the grid and the map and then destroyed.
            GridObject[] selectedObjects = GridObject.GetSelection();
			GridObject.ClearSelection ();
			foreach (GridObject gridObject in selectedObjects) {
				if (MapEditorController.instance != null) {
					MapEditorController.instance.RemoveGridObject (gridObject);
				}
			}
		}

		public void SaveMap ()
		{
		}
		
		public void OpenMap ()
		{
		}
		
		public void TestMap ()
		{
			Debug.Log ("Test Map");
			
			Game.editorMode = true;
			// Stores the live map, not a copy, so changes made during the test carry back to the
			// editor.
			_testMap = MapEditorController.instance.map;
			LevelLoader.LoadLevel("SingleplayerAttack", true, true);
		}
		
		public void Replay ()
		{
			Game.editorMode = true;
			_testMap = MapEditorController.instance.map;
			LevelLoader.LoadLevel("BattleReplay", true);
		}
		
		public void NewMap ()
		{
			// Order matters. The cursor is released and the grid and counters are cleared before
			// the map is replaced; spawning then runs on the new, empty map.
			GridCursor.instance.Detach();
			MapEditorController.instance.ClearMapObjects ();
			MapEditorController.instance.ClearTroopsCount ();
			MapEditorController.instance.NewMap ();
			MapEditorController.instance.SpawnMapObjects ();
		}
		
		//--------------------------------------
		// Event Handlers
		//--------------------------------------	
		
		private void OpenFile (string path)
		{
			// A null or empty path does nothing.
			if (!string.IsNullOrEmpty (path)) {
				MapEditorController.instance.LoadMap (path);
			}
		}
		
		private void SaveFile (string path)
		{
			if (!string.IsNullOrEmpty (path)) {
				MapEditorController.instance.SaveMap (path);
			}
		}
	}
}
