/*
 * Runs the map editor scene. Start waits for the level loader, then takes the map from one of
 * three sources: the test map held by MapEditorGuiController, JSON saved in PlayerPrefs under
 * "MapEditorMap", or a fresh 40 by 40 map. It then spawns a pooled building on the grid for each
 * map object and loads the GUI scene after pointing Game.instance.heroSource at the map. Each grid
 * object is linked to its MapObject, so removing, committing and saving keep grid and map in step.
 * The map is written back to PlayerPrefs when the controller is destroyed or the application
 * quits.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Apex.Services;
using SimpleJSON;

namespace OBREZA
{
    public class MapEditorController : SceneController
    {
        /// <summary>
        /// Cached singleton, set in Awake and otherwise found by a scene search on first access.
        /// </summary>
        private static MapEditorController _instance;
		private Grid _grid;
		private Map _map;
		
		//--------------------------------------
		// Singleton
		//--------------------------------------	
		
		public static MapEditorController instance
        {
			get
			{
				// The Unity object truth test is also false for a destroyed controller, so a stale
				// reference triggers a new search; the result is null when no controller exists.
				if(!_instance)
				{
					_instance = FindObjectOfType(typeof(MapEditorController)) as MapEditorController;
				}
				return _instance;
			}
		}
		
		//--------------------------------------
		// Public Accessors
		//--------------------------------------	
		
		public Grid grid
        {
			get
			{
				// Looked up lazily by a scene search and cached; a destroyed grid is searched for
				// again.
				if(!_grid) {_grid = FindObjectOfType(typeof(Grid)) as Grid;}
				return _grid;
			}
		}
		
		public Map map
        {
			// Null until Start has loaded or created a map, so GUI code enabled early must check
			// it.
			get { return _map; }
		}
        
        //--------------------------------------
        // MonoBehaviour
        //--------------------------------------	
        
		private void Awake()
        {
			// Registering in Awake lets other objects reach instance in their own Start without a
			// scene search.
			Game.editorMode = true;
			_instance = this;
		}

		private IEnumerator Start ()
        {
			// Time.timeScale is global, so a value left paused or scaled by a previous scene is
			// reset for the editor.
			Time.timeScale = 1;
			
			// Unit and building lookups below depend on the loader, so the map is only built after
			// this coroutine finishes.
			yield return StartCoroutine(LevelLoader.LoadLevelLoader());
			
			// A non-null test map means the editor is returning from a test or replay; that map is
			// reused instead of the copy saved in PlayerPrefs.
			if (MapEditorGuiController.testMap == null)
            {
				string mapJson = PlayerPrefs.GetString ("MapEditorMap");
				
				// A missing or empty preference gives an empty new map, and nothing is spawned for
				// it.
				if (!string.IsNullOrEmpty (mapJson))
                {
					JSONNode json = JSON.Parse (mapJson);
					_map = new Map (json);
					SpawnMapObjects ();
				} 
                else
                {
					NewMap ();
				}
			}
            else
            {
				_map = MapEditorGuiController.testMap;
				SpawnMapObjects ();
			}
			
			// Set before the GUI scene loads so hero lookups in the editor read from this map.
			Game.instance.heroSource = map;
			
			yield return LevelLoader.LoadGui("MapEditorGui");
		}
		

        void OnDestroy()
        {
			if (_map != null)
            {
				// Persisting on destroy lets the next editor session restore the last map from
				// PlayerPrefs.
				string jsonString = _map.ToJSON().ToString ();
				PlayerPrefs.SetString ("MapEditorMap", jsonString);
			}	
            Game.instance.heroSource = null;
		}
		
		void OnApplicationQuit()
        {
			if (_map != null) {
				string jsonString = _map.ToJSON().ToString ();
				PlayerPrefs.SetString ("MapEditorMap", jsonString);
			}
		}
		
		//--------------------------------------
		// Public
		//--------------------------------------	
		
		public void NewMap ()
        {
			// Replaces only the map data. Grid objects already spawned stay in place, so callers
			// clear the grid first and spawn afterwards.
			_map = new Map (2);
			_map.width = 40;
			_map.height = 40;
		}
		
		public void LoadMap (string filename)
        {
			// File.ReadAllText throws if the file cannot be read, and in that case the current map
			// and grid are left unchanged.
			JSONNode json = JSON.Parse (File.ReadAllText (filename));
			_map = new Map (json);
			
			// Old grid objects are cleared only after the new map parsed; posting the map last
			// lets bus subscribers refresh their fields from its metadata.
			ClearMapObjects ();
			SpawnMapObjects ();
			UpdateTroopsCount();
			
			GameServices.messageBus.Post(_map);
		}
		
		public void SaveMap (string filename)
        {
			if (_map)
            {
				// Positions of objects moved on the grid are copied back into their map objects so
				// the written JSON matches what is shown.
				foreach(GridObject gridObject in grid)
                {
					gridObject.UpdateMapObjectPosition();
				}
				
				string mapJson = _map.ToJSON().ToString ();
				
				if (File.Exists (filename))
                {
					File.Delete (filename);
				}
				
				File.WriteAllText (filename, mapJson);
			}
		}
		
		public void SpawnMapObjects ()
        {
			foreach(MapObject mapObject in _map)
            {
				GridObject gridBuilding = SpawnMapObject (mapObject);
				// Only buildings that actually spawned are put on the PlayerUnit layer.
				if (gridBuilding)
					gridBuilding.gameObject.layer = LayerMask.NameToLayer("PlayerUnit");
			}
		}

		private GridObject SpawnMapObject(MapObject mapObject)
        {
			GridObject gridBuilding = null;
			
			UnitDatabase unitDb = UnitDatabase.instance;
			// An unknown id logs an error and returns null; the map object stays in the map but
			// has no grid object.
			UnitDefinition unitDef = unitDb.GetUnitById(mapObject.idString);
			if (unitDef) {
				GameObject building = BuildingPool.Spawn (unitDef, Vector3.zero, Quaternion.identity);
				gridBuilding = building.GetComponent<GridObject> ();
				gridBuilding.transform.parent = grid.transform;
				// The map stores the corner cell, while the transform is centred. For example, a 3
				// by 3 building at x 10, y 4 is placed at (11.5, 0.01, 5.5) before snapping.
				gridBuilding.transform.localPosition = new Vector3 (mapObject.x + gridBuilding.size.x * 0.5f, 0.01f, mapObject.y + gridBuilding.size.y * 0.5f);
				gridBuilding.SnapToGrid ();
				grid.Add (gridBuilding);
				// DontRequireReceiver keeps buildings without an EnterPassiveMode handler from
				// raising an error.
				gridBuilding.SendMessage("EnterPassiveMode", SendMessageOptions.DontRequireReceiver);
				gridBuilding.mapObject = mapObject;
			} else {
				Debug.LogError ("No Building Definition with name: " + mapObject.idString);
			}
			
			return gridBuilding;
		}
		
		public void RemoveGridObject (GridObject gridObject)
        {
			grid.Remove (gridObject);
			// An object that was never committed has no map object, so it only leaves the grid
			// before being destroyed.
			if (gridObject.mapObject != null) {
				map.Remove (gridObject.mapObject);
			}
			Destroy (gridObject.gameObject);
		}
		
		public void ClearMapObjects ()
        {
			// Only grid objects are cleared; the map data is untouched.
			grid.Clear ();
		}
		
		public void ClearTroopsCount ()
        {
			MapEditTroopCounter[] troopCounters = FindObjectsOfType<MapEditTroopCounter>();
			foreach( MapEditTroopCounter troopCounter in troopCounters ) {
				// Every troop counter in the scene goes back to count 0 and level 1.
				troopCounter.count = 0;
				troopCounter.levelCount = 1;
				troopCounter.UpdateLabel();
				troopCounter.UpdateCount();
			}
		}
		
		public void UpdateTroopsCount ()
        {
			MapEditTroopCounter[] troopCounters = FindObjectsOfType<MapEditTroopCounter>();
			foreach( MapEditTroopCounter troopCounter in troopCounters ) {
				troopCounter.RefreshCount();
				troopCounter.UpdateLabel();
			}
		}
		
		public void CommitBuilding()
        {
			// Turns the object held by the grid cursor into map data: it creates a level 1 map
			// object with zero construction time, adds it to the map, links it and releases the
			// cursor. A missing object, an already committed object or an unknown unit id only
			// logs an error.
			GridObject gridObject = GridCursor.instance.gridObject;
			
			if (gridObject)
            {
				if (!gridObject.mapObject)
                {
					UnitDefinition unitDefinition = UnitDatabase.instance.GetUnitById(gridObject.unitId);
					if (unitDefinition)
                    {
						MapObject mapObject = new MapObject (4);
						mapObject.level = 1;
						mapObject.idString = unitDefinition.idString;
						mapObject.constructionTime = 0;
						
						map.Add (mapObject);
						gridObject.mapObject = mapObject;
						
						GridCursor.instance.Detach();
					} 
                    else
                    {
						Debug.LogError ("The definition for " + this.name + " is missing.");
					}
				} 
                else
                {
					Debug.LogError ("Trying to commit building that already has a map object");
				}
			} 
            else
            {
				Debug.LogError ("Trying to commit null building");
			}
		}

        //--------------------------------------
		// SceneController Interface
		//--------------------------------------	
		
        /// <summary>
        /// Returns the available troops
        /// </summary>
        public override int GetTroops(UnitDefinition unitDefinition)
        {
            // The editor keeps no troop stock, so these overrides return fixed values: 0 troops,
            // no consumption, level 1, and no altar heroes.
            return 0;
        }

        /// <summary>
        /// Sets the count of (available) troops.
        /// </summary>
        public override void SetTroops(UnitDefinition unitDefinition, int count)
        {
        }

        /// <summary>
        /// Consumes the specified count of troops and returns true when the troops are available.
        /// </summary>
        public override bool ConsumeTroops(UnitDefinition unitDefinition, int count)
        {
            return false;
        }
        
        /// <summary>
        /// Returns default troop level
        /// </summary>
        public override int GetTroopLevel(UnitDefinition unitDefintion)
        {
            return 1;
        }

        /// <summary>
        /// Returns the hero instance for the specified altar id.
        /// </summary>
        public override HeroInstance GetHeroForAltarId(int altarId)
        {
			return null;
        }

        /// <summary>
        /// Returns a list of altar heroes.
        /// </summary>
        public override List<HeroInstance> GetAltarHeroes()
        {
			return null;
        }

        /// <summary>
		/// Sets the hero unique id to altar
		/// </summary>
        public override bool SetHeroToAltar(int uniqueId, int altarId)
        {
            return false;
        }
    }
}
