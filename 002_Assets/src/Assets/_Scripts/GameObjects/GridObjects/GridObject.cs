/*
 * Ties one placed building or obstacle on the map grid to its server record, its colliders, its
 * sprites and the player's touch input. Awake registers the instance and takes its footprint from
 * the unit definition, and Start then builds colliders, grass base and structure sprite in that
 * order. Each frame Update counts down construction, asks the server for the finished record, and
 * shows or hides the timer and status popups. Dragging lifts the object out of the grid, snaps it
 * to whole cells and on release either commits the move to the server or puts it back. Static
 * lists hold every live instance and the current multi-selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OBREZA;
using Apex;
using Apex.Units;
using Apex.WorldGeometry;
using Apex.Messages;
using Apex.Services;
using PathologicalGames;

using SimpleJSON;
using GameSparks.Core;

public class GridObject : MonoBehaviour, IGameObjectComponent, Apex.Units.ISelectable, IPositioned, IUnitInstance
{
    #region Static Members and properties
    /// <summary>
    /// Holds the objects selected through the selected setter, which adds and removes entries;
    /// OnDestroy also removes the instance here.
    /// </summary>
    public static List<GridObject> selectedObjects = new List<GridObject>();

    private static List<GridObject> instances = new List<GridObject>();
    public static List<GridObject> AllInstances { get { return instances; } }

    /// <summary>
    /// Returns the multi-selection when it is not empty; otherwise returns the object attached to
    /// the grid cursor, or an empty array when none is attached.
    /// </summary>
    public static GridObject[] GetSelection() {
        if (selectedObjects.Count > 0) {
            return selectedObjects.ToArray();
        }
        
        List<GridObject> list = new List<GridObject>();
        if (GridCursor.instance.gridObject != null) {
            list.Add(GridCursor.instance.gridObject);
        }
        return list.ToArray();
    }
    
    public static void ClearSelection() {
        if (OBREZA.InputReceiver.instance != null) {
            OBREZA.InputReceiver.instance.ClearSelection();
        }
        if (GridCursor.instance != null) {
            GridCursor.instance.Detach();
        }
    }
    
    /// <summary>
    /// Uses the same rule as GetSelection: true if the multi-selection has entries or the cursor
    /// holds an object.
    /// </summary>
    public static bool HasSelection {
        get {
            return (selectedObjects.Count > 0 || GridCursor.instance.gridObject != null);
        }
    }
    
    /// <summary>
    /// The grass renderer decides when it exists; the structure renderer is checked only when there
    /// is no grass, and with neither the object counts as visible.
    /// </summary>
    public bool isVisible {
        get {
            if (baseSprite != null) {
                return baseSprite.enabled;
            }
            if (structureSprite != null) {
                return structureSpriteRenderer.enabled;
            }
            return true;
        }
    }
	
	#endregion
	
    private Transform constructionEffect;
    
    public bool nonBlocking;
    
    /// <summary>
    /// Footprint in grid cells, x across and y along world z; Awake and BuildBase overwrite it from
    /// the unit definition's width and height.
    /// </summary>
    public UnityEngine.Vector2 size = UnityEngine.Vector2.one;
    
    public bool noGrass;
    
	public Animation artRootAnimation;
	
    public bool selectable = true;
    
    public bool awardStar;
    
    public bool includeInBattleCalculation = true;
    public bool includeInZone = true;
    
    #region Unit Data
    [UnitIndex]
    public string unitId;
    
    public string clickSfx = "se_026";
    
    /// <summary>
    /// A map object with a non-empty id string supplies its own unit; otherwise the unit is looked
    /// up by unitId.
    /// </summary>
    public UnitDefinition unitDefinition {
        get {
            if (mapObject != null && !string.IsNullOrEmpty(mapObject.idString)) {
                return mapObject.unit;
            }
            return UnitDatabase.instance.GetUnitById(unitId);
        }
    }
    
    /// <summary>
    /// Without a map object the level is treated as 1.
    /// </summary>
    public int level {
        get { return mapObject ? mapObject.level : 1; }
    }
    
    public float maxHitpoints {
        get {
            float value = 0.0f;
            unitDefinition.TryGetProperty(UnitPropertyType.Hitpoints, level, out value);
            return value;
        }
    }
    
    /// <summary>
    /// Assigning a map object at once refreshes the structure sprite, so the view follows the
    /// record's level and state.
    /// </summary>
    public MapObject mapObject
    {
        get { return _mapObject;  }
        set 
		{ 
			_mapObject = value;
			UpdateBuildingView();
		}
    }
    
    private MapObject _mapObject;

    public bool drawStructureUnderModels;
    #endregion
    
    #region public properties

    public Transform artRootTransform;
    
    /// <summary>
    /// The transform sits at the footprint's centre, so the lower-left corner is the centre minus
    /// half the size. Example: x 5.5 with size.x 3 gives corner x 4.
    /// </summary>
    public Vector2 gridPosition { get { return new Vector2(transform.position.x - size.x * 0.5f, transform.position.z - size.y * 0.5f); } }
    public Rect rect { 
        get {
            Vector2 availablePosition = gridPosition;
            return new Rect (availablePosition.x, availablePosition.y, size.x, size.y);
        }
    }

    //For animating click on unit thru UI, to be edited in inspector 
    public UITweener[] clickedAnimations;
    
    private MeshFilter _meshFilter;
    public MeshFilter meshFilter {
        get {
            if (!_meshFilter) {
                _meshFilter = GetComponent<MeshFilter>();
            }
            return _meshFilter;
        }
    }
    
    private MeshRenderer _meshRenderer;
    public MeshRenderer meshRenderer {
        get {
            if (!_meshRenderer) {
                _meshRenderer = GetComponent<MeshRenderer>();
            }
            return _meshRenderer;
        }
    }
    
    private Mesh _mesh;
    /// <summary>
    /// A new empty Mesh is created on first read if none was assigned.
    /// </summary>
    public Mesh mesh { 
        get {
            if (!_mesh) {
                _mesh = new Mesh();
            }
            return _mesh;
        }
        set {
            _mesh = value;
        }
    }
    
    private BoxCollider[] _boxColliders;
    public BoxCollider[] boxColliders { 
        get {
            if (_boxColliders == null) {
                _boxColliders = GetComponents<BoxCollider>();
            }
            return _boxColliders;
        }
    }
    
    private Grid _grid;
    /// <summary>
    /// Prefers a Grid on the parent and falls back to searching the scene; the result is cached
    /// only once one is found.
    /// </summary>
    public Grid grid { 
        get {
            if (_grid == null) {
                if (transform.parent != null) {
                    _grid = transform.parent.GetComponent<Grid>();
                } else {
                    _grid = FindObjectOfType<Grid>();
                }
            }
            return _grid;
        }
    }
    
    private float _traversalCost;
    /// <summary>
    /// Negative costs are raised to 0, and every assignment is passed on to the grid.
    /// </summary>
    public float traversalCost {
        get {
            return _traversalCost;
        }
        set {
            _traversalCost = Mathf.Max(0, value);
            grid.UpdateTraversalCost(this);
        }
    }
    
    //Various other public variables
    
    public bool setCellCost;
    public SpriteRenderer baseSprite {
        get { return grassSpriteRenderer; }
    } 
    public SpriteRenderer structureSprite { 
        get { return structureSpriteRenderer; }
    }
    
    private SpriteRenderer grassSpriteRenderer;
    private SpriteRenderer structureSpriteRenderer;
    
    private Vector3 dragStartPosition;
    private Vector3 dragStartGridPoint;
    #endregion
    
    private Apex.WorldGeometry.IDynamicObstacle dynamicObstacle;
    private PathologicalGames.Targetable targetable;
    #region componets and initializers
    /// <summary>
    /// Adds the instance to the static list at once so it is listed before Start runs; OnDestroy
    /// removes it.
    /// </summary>
    void Awake () {
        instances.Add(this);
        
        dynamicObstacle = GetComponent<Apex.WorldGeometry.DynamicObstacle>();
        targetable = GetComponent<PathologicalGames.Targetable>();
        
        if (unitDefinition != null) {
            size.x = unitDefinition.width;
            size.y = unitDefinition.height;
        } else {
            Debug.Log("UnitDefinition null for unitId " + unitId);
        }
        
        if (selectable) {
            SetupMultiselection();
        }
        
        // The line renderer is only fetched in the map editor, so extrude dragging does nothing
        // elsewhere.
        if (MapEditorController.instance) {
            lineRenderer = GetComponent<LineRenderer>();
        }
    }
    
    // Use this for initialization
    void Start () {
		// Listens for server replies to the map unit request that RequestMapObjectUpdate sends;
		// MapObjectUpdate filters them by unique id.
		GameClient.SubscribeEvent(MapObjectUpdate,"MAP_GET_UNIT");
		
        if (rigidbody) {
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            rigidbody.useGravity = false;
        }
        
        if (artRootTransform != null) {
            artRootAnimation = artRootTransform.GetComponent<Animation>();
        }
        // BuildBase runs first because it sets size, which AddGrass needs for its sprite path and
        // placement.
        BuildBase();
        AddGrass();
        AddStructure();
	}
    
    /// <summary>
    /// Leaves both static lists and the server event, posts a death message with this unit, and
    /// returns the status popup.
    /// </summary>
    void OnDestroy() {
        instances.Remove(this);
        selectedObjects.Remove(this);
        GameClient.UnsubscribeEvent(MapObjectUpdate,"MAP_GET_UNIT");
        
        UnitDeathMessage message = new UnitDeathMessage();
        message.unit = this;
        GameServices.messageBus.Post(message);
        
        ReleaseStatusPopup();
    }
  #endregion
    
    /// <summary>
    /// Three states: under construction counts down and finishes, otherwise a selected object gets
    /// a status popup, and an unselected one releases it.
    /// </summary>
    void Update() {
        if (mapObject != null && mapObject.underConstruction) {
            if (hudTimer == null) {
                SetupTimerPopup();
            }
            
            // The remaining time lives on the map object, so it is reduced by each frame's delta
            // here.
            mapObject.constructionTime -= Time.deltaTime;
            
            if (mapObject.constructionTime > 0) {
                hudTimer.time = mapObject.constructionTime;
                hudTimer.rate = mapObject.completionRate;
                // During an online battle the timer popup is kept hidden.
                if (!hudTimer.isShowingTimer  && OnlineBattleController.instance == null) {
                    hudTimer.ShowTimer();
                }
                
                // The pooled construction effect is spawned once and parented so it moves and dies
                // with this object.
                if (constructionEffect == null) {
                    constructionEffect = PoolManager.Pools["main"].Spawn("Building_Under_Construction", transform.position, Quaternion.identity);
                    constructionEffect.parent = this.transform;
                }
            } else {
                // In an online battle finishing is not done here; the countdown just keeps running
                // below zero.
                if (OnlineBattleController.instance != null) {
                    return;
                }
                
                
                Debug.Log("Finishing Construction... ");
                // Asks the server for the finished record before finishing locally; the reply
                // comes back through MapObjectUpdate.
                RequestMapObjectUpdate();
                
                mapObject.FinishConstruction();
                
                UpdateBuildingView();
                
                ReleaseTimerPopup();
                if (hudStatus != null) {
                    hudStatus.UpdateLabel();
                }
                
                MasterAudio.PlaySoundAndForget("se_021");
                
                try {
                    ContextWidget.UpdateDisplay();
                }catch {
                    Debug.LogError("Context Widget Exception");
                }
				
				// The finish burst only plays when a construction effect was spawned, that is,
				// when the countdown ran on this object.
				if(constructionEffect != null)
                {
                    Destroy(constructionEffect.gameObject);
                    ShowFinishBuildingEffect(transform.position);
                }
			}
        } else if (this.selected) {
            if (hudStatus == null) {
                SetupStatusPopup();
                hudStatus.gridObject = this;
                hudStatus.ShowSelected();
            }
        } else {
            if (hudStatus != null) {
                ReleaseStatusPopup();
            }
        }
    }
    
    /// <summary>
    /// Spawns three pooled effects scattered up to 2 units across x, 1 to 4 above and up to 1
    /// across z.
    /// </summary>
    public void ShowFinishBuildingEffect(Vector3 pos)
    {
        for(int i = 0; i < 3; i++)
        {
            Vector3 thePos = new Vector3(pos.x + UnityEngine.Random.Range(-2f, 2f), pos.y + UnityEngine.Random.Range(1f, 4f), pos.z + UnityEngine.Random.Range(-1f, 1f));
            PathologicalGames.PoolManager.Pools["main"].Spawn("Finished_Contruction", thePos, Quaternion.identity);
        }
    }
    
    public void RequestMapObjectUpdate() {
        GSRequestData requestData = new GSRequestData();
        requestData.AddNumber("uniqueId", mapObject.uniqueId);
        GameClient.SendEventRequest("MAP_GET_UNIT", "unitData", requestData);
    }
    
    /// <summary>
    /// Drops replies for other units by comparing unique ids, then loads the record from its JSON
    /// and redraws the building.
    /// </summary>
    private void MapObjectUpdate(GSData data) {
        if (data == null) {
            Debug.Log("MapObjectUpdate data is null");
            return;
        }
        if (mapObject == null) {
            return;
        }
        
        int? uniqueId = data.GetInt("uniqueId");
        if (mapObject.uniqueId != uniqueId) {
            return;
        }
        
        GSData jsonMapObject = data.GetObject("mapObject");
        if (jsonMapObject == null) {
            Debug.Log("data.mapObject is null");
            return;
        }
        string jsonString = jsonMapObject.JSON;
        JSONNode jsonNode = JSON.Parse(jsonString);
        mapObject.FromJSON(jsonNode);
        
        // The level is read separately as a float and cast to int after FromJSON has run.
        mapObject.level = (int)jsonMapObject.GetFloat("level");
        UpdateBuildingView();
        // Lets other components on this object react to the new record; having no receiver is not
        // an error.
        gameObject.SendMessage("OnMapObjectUpdated", SendMessageOptions.DontRequireReceiver);
    }
    
    /// <summary>
    /// Sends the map object's stored x and y, so UpdateMapObjectPosition must run first; in editor
    /// mode or without a map object nothing is sent.
    /// </summary>
    private void RequestMapObjectMoved() {
        if (mapObject == null || Game.editorMode) {
            return;
        }
        GSRequestData requestData = new GSRequestData();
        requestData.AddNumber("uniqueId", mapObject.uniqueId);
        requestData.AddNumber("x", mapObject.x);
        requestData.AddNumber("y", mapObject.y);
        GameClient.SendEventRequest("MAP_MOVE_UNIT", "MOVED_UNIT_DATA", requestData);
    }

    public PopupStatus hudStatus {
        get {
            return _hudStatus;
        }
    }

    public PopupTimer hudTimer {
        get {
            return _hudTimer;
        }
    }

    /// <summary>
    /// Created on first use as a child pivot at height width times 0.5, and shared by both popups
    /// as their follow target.
    /// </summary>
    public GameObject followTarget {
        get {
            if (_followTarget == null) {
                _followTarget = new GameObject("PopupTimerPivot");
                _followTarget.transform.parent = transform;
                _followTarget.transform.localPosition = new Vector3(0f, unitDefinition.width * 0.5f, 0f);
            }

            return _followTarget;
        }
    }
    
    private PopupStatus _hudStatus;
    private PopupTimer _hudTimer;
    private GameObject _followTarget;

    private bool destroyed;

    #region building status and timer

    /// <summary>
    /// Takes a status popup from the popup root only if none is held; ReleaseStatusPopup gives it
    /// back and clears the field.
    /// </summary>
    public void SetupStatusPopup() {
        if (_hudStatus == null) {
            _hudStatus = PopupHudRoot.GetNewStatusPopup();
            _hudStatus.gridObject = this;
            _hudStatus.SetFollowTarget(followTarget.transform);
        }
    }

    public void ReleaseStatusPopup() {
        if (_hudStatus != null) {
            _hudStatus.Despawn();
            _hudStatus = null;
        }
    }

    /// <summary>
    /// Same pattern for the construction timer popup, which Update creates and releases.
    /// </summary>
    public void SetupTimerPopup() {
        if (_hudTimer == null) {
            _hudTimer = PopupHudRoot.GetNewTimerPopup();
            _hudTimer.SetFollowTarget(followTarget.transform);
        }
    }

    public void ReleaseTimerPopup() {
        if (_hudTimer != null) {
            _hudTimer.Despawn();
            _hudTimer = null;
        }
    }

    #endregion
    /// <summary>
    /// An object without a map object also counts as constructing.
    /// </summary>
    public bool IsConstructing
    {
        get
        {
            return !mapObject || mapObject.underConstruction;
        }
    }

    #region position
    /// <summary>
    /// Writes the lower-left grid corner back into the map object.
    /// </summary>
    public void UpdateMapObjectPosition() {
        if (mapObject) {
            mapObject.Move(gridPosition.x, gridPosition.y, true);
        }
    }
    
    /// <summary>
    /// Inverse of gridPosition: the map object stores the corner, so the centre is corner plus half
    /// size. Example: x 4 with size.x 3 puts the transform at 5.5.
    /// </summary>
    public void RevertToMapObjectPosition() {
        var localPosition = transform.localPosition;
        localPosition.x = mapObject.x + size.x * 0.5f;
        localPosition.z = mapObject.y + size.y * 0.5f;
        transform.localPosition = localPosition;
    }
    #endregion
    
    #region other state things
    // Called by battle controller when the unit is defeated and is destructed
    public void Destruct() {
        // Only solid colliders are turned off; trigger colliders stay enabled.
        var colliders = GetComponentsInChildren<Collider>();
        foreach (var col in colliders) {
            if (!col.isTrigger) {
                col.enabled = false;
            }
        }
        
        if (dynamicObstacle != null) {
            dynamicObstacle.Toggle(false);
        }
        
        if (targetable) {
            targetable.isTargetable = false;
        }
        
        // Smoke is only spawned for footprints wider than one cell.
        if (size.x > 1) {
            PathologicalGames.PoolManager.Pools["main"].Spawn("BuildingDestructSmoke", transform.position, Quaternion.identity);
        }
        
        var wall = GetComponent<Wall>();
        var bossTower = GetComponent<BossTower>();
        if (wall != null) {
            PathologicalGames.PoolManager.Pools["main"].Spawn("Wall_Destroyed", transform.position, Quaternion.identity);
        } else if (bossTower != null) {
            StartCoroutine(BossTowerDestroyed());
        } else {
            PathologicalGames.PoolManager.Pools["main"].Spawn("Building_Destroyed", transform.position, Quaternion.identity);
        }
        
        MasterAudio.PlaySoundAndForget("se_082");
        
        // Frees the grid cells before the view switches to its destroyed sprite.
        grid.ClearCells(this);
        
        destroyed = true;
        UpdateBuildingView();
    }
    
    /// <summary>
    /// Spawns the boss tower burst three times, 0.5 seconds apart, then the normal destroyed
    /// effect.
    /// </summary>
    private System.Collections.IEnumerator BossTowerDestroyed() {
        for (int i = 1; i < 4; i++) {
            PathologicalGames.PoolManager.Pools["main"].Spawn("BossTower_Destroyed", transform.position, Quaternion.identity);
            yield return new WaitForSeconds(0.5f);
        }
        PathologicalGames.PoolManager.Pools["main"].Spawn("Building_Destroyed", transform.position, Quaternion.identity);
    }
    
    #endregion
    
    /// <summary>
    /// Redraws the structure sprite; a boss tower's own sprite is updated only while not destroyed.
    /// </summary>
    public void UpdateBuildingView() {
        AddStructure();
        if (!destroyed) {
            var tower = GetComponent<BossTower>();
            if (tower != null) {
                tower.UpdateTowerSprite();
            }
        }
    }
    
    [ContextMenu("SnapToGrid")]
    public void SnapToGrid() {
        if (grid == null) {
            return;
        }
        
        var localPosition = transform.position;
        // Rounds the lower-left corner to a whole cell and adds back half the size. Example: x 5.2
        // with size.x 3 gives corner 3.7, rounded to 4, so centre 5.5.
        localPosition.x = Mathf.RoundToInt(localPosition.x - size.x * 0.5f) + size.x * 0.5f;
        localPosition.z = Mathf.RoundToInt(localPosition.z - size.y * 0.5f) + size.y * 0.5f;
        
        // Clamps the footprint inside 0 to gridSize on each axis; a footprint larger than the grid
        // ends up pinned to the far edge.
        if (localPosition.x - size.x * 0.5f < 0) {
            localPosition.x = size.x * 0.5f;
        } else if (localPosition.x + size.x * 0.5f > grid.gridSize.x) {
            localPosition.x = grid.gridSize.x - size.x * 0.5f;
        }
        
        if (localPosition.z - size.y * 0.5f < 0 ) {
            localPosition.z = size.y * 0.5f;
        } else if (localPosition.z + size.y * 0.5f > grid.gridSize.y) {
            localPosition.z = grid.gridSize.y - size.y * 0.5f;
        }
        
        transform.position = localPosition;
        
        // lastSnapPosition starts as NaN, so the first snap always counts as a move; later calls
        // react only when the snapped position changes.
        if (float.IsNaN(lastSnapPosition.x) || lastSnapPosition != localPosition) {
            lastSnapPosition = localPosition;
            DidSnapTile();
        }
    }
    
    /// <summary>
    /// The snap sound plays only for the object on the cursor; every child is told to refresh its
    /// dynamic tile.
    /// </summary>
    private void DidSnapTile() {
        if (GridCursor.instance && GridCursor.instance.gridObject == this) {
            MasterAudio.PlaySoundAndForget("Unit Snap");
        }
        gameObject.BroadcastMessage("RefreshDynamicTile", SendMessageOptions.DontRequireReceiver);
    }
    
    [ContextMenu("CenterChildren")]
    public void CenterChildren() {
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();
        
        foreach (var child in children) {
            if (child.gameObject != this.gameObject
                && child.parent == transform) {
                child.localPosition = new Vector3(0f, child.localPosition.y, 0f);
            }
        }
    }
    
    [ContextMenu("Build")]
    private void BuildBase() {
        size.x = unitDefinition.width;
        size.y = unitDefinition.height;
        _boxColliders = GetComponents<BoxCollider>();
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
        
        //for now we hard code a selectable has upper, lower and mid collider
        if (selectable) {
            if (sphereCollider != null) sphereCollider.enabled = false;
            //force the existence of up to three box colliders
            int numCollidersToAdd = (boxColliders == null ? 3 : ((boxColliders.Length < 3) ? 3 - boxColliders.Length : 0));
            while (numCollidersToAdd-- > 0) {
                gameObject.AddComponent<BoxCollider>();
            }
            _boxColliders = GetComponents<BoxCollider>();
            
            
            Vector3 center = Vector3.zero;
            // Thickness shrinks by 0.01 for each cell of width beyond the first. Example: size.x 3
            // gives height 0.11 and bottom 0.091.
            float height = 0.13f;
            float bottom = 0.111f;
            height -= (size.x-1) * 0.01f;
            bottom -= (size.x - 1) * 0.01f;
            
            //collider to check if it is hovering above
            boxColliders[1].size = new Vector3(size.x + 2, bottom, size.y);
            boxColliders[1].center = center;

            //collider to check if it is hovering below
            boxColliders[2].size = new Vector3(size.x, bottom, size.y + 2);
            boxColliders[2].center = center;
            
            //collider to activate the select
            
            boxColliders[0].size = new Vector3(size.x, height, size.y);
            boxColliders[0].center = center;
            
        } else {
            // A non-selectable object with a sphere collider keeps its colliders unchanged and
            // also gets no dynamic obstacle.
            if (sphereCollider != null) {
                return;
            }
            float xSize = size.x;
            float ySize = size.y;
            
            // Multi-cell sides lose a whole cell and single-cell sides lose 0.2. Example: 3 by 1
            // becomes 2 by 0.8.
            if (xSize > 1) xSize -= 1;
            else xSize -= 0.2f;
            
            if (ySize > 1) ySize -= 1;
            else ySize -= 0.2f;
            
            boxColliders[0].size = new Vector3(xSize, 0.1f, ySize);
            boxColliders[0].center = Vector3.zero;
            
            // Only the first box collider is kept; all others are destroyed.
            for (int i = 1; i < boxColliders.Length; i++) {
                Debug.Log(name + " Destroying Collider " + i);
                Destroy(boxColliders[i]);
            }
            _boxColliders = GetComponents<BoxCollider>();
        }
        
        if (dynamicObstacle == null) {
            // Ids containing "wall" get no dynamic obstacle added here.
            if (!unitDefinition.idString.Contains("wall")) {
                var ob = gameObject.AddComponent<DynamicObstacle>();
                ob.velocityPredictionFactor = 0f;
                dynamicObstacle = ob;
                dynamicObstacle.Toggle(true);
            }
        }
        
    }
    
    /// <summary>
    /// Loads the base sprite named by the footprint, for example "Bases/base_3x3", and builds a
    /// tilted Grass child with it; if no sprite is found nothing is added.
    /// </summary>
    private void AddGrass() {
        if (noGrass) {
            return;
        }
        string path = "Bases/base_" + size.x + "x" + size.y;
        SpriteRenderer grassSprite = Resources.Load<SpriteRenderer>(path);
        Sprite gSprite = null;
        if (grassSprite != null) {
            gSprite = grassSprite.sprite;
        }
        
        if (gSprite) {
            GameObject go = new GameObject("Grass");
            Transform goTransform = go.transform;
            goTransform.parent = transform;
            goTransform.localPosition = new Vector3(.5f * size.x, 0, -.5f * size.y);
            goTransform.localRotation = Quaternion.Euler(47, -45, 0);
            goTransform.localScale = Vector3.one;
            grassSpriteRenderer = go.AddComponent<SpriteRenderer>();
            grassSpriteRenderer.sprite = gSprite;
            
            path = "Bases/Grass";
            Material material = Resources.Load<Material>(path);
            if (material) {
                grassSpriteRenderer.material = material;
            }
            
            // Once a grass sprite exists, the object's own mesh renderer is switched off.
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer) {
                Debug.LogWarning("Disabling obsolete mesh renderer on " + name + ".");
                meshRenderer.enabled = false;
            }
        }
    }
    
    /// <summary>
    /// A DynamicTile4 on the art root draws the structure while the object stands; otherwise the
    /// sprite comes from the unit definition by level, or from the destroyed prefab matching the
    /// footprint.
    /// </summary>
    public void AddStructure() {
        if (artRootTransform) {
            var tile4 = artRootTransform.GetComponent<DynamicTile4>();
            
            if (tile4 != null && !destroyed) {
                structureSpriteRenderer = tile4.spriteRenderer;
                tile4.RefreshDynamicTile();
            } else {
                Sprite gSprite = null;
                
                if (!destroyed) {
                    if (mapObject == null) {
                        // Without a map object the level-1 sprite is used with the second flag
                        // false.
                        gSprite = unitDefinition.LoadStructureSprite(1, false);
                    } else {
                        gSprite = unitDefinition.LoadStructureSprite(mapObject.level, mapObject.isTakenoko);
                    }
                    
                } else {
                    if (destroyed) {
                        if (tile4 != null) {
                            tile4.enabled = false;
                        }
                    }
                    
                    int w = unitDefinition.width;
                    int h = unitDefinition.height;

                    // Destroyed art is picked by footprint, for example "Buildings/destroyed_2x2".
                    string path = "Buildings/destroyed_" + w + "x" + h;
                    GameObject prefab = Resources.Load<GameObject>(path);
                    
                    if (prefab) {
                        SpriteRenderer destroyedSprite = prefab.GetComponent<SpriteRenderer>();
                        if (destroyedSprite != null && destroyedSprite.sprite != null){
                            gSprite = destroyedSprite.sprite;
                            
                        }else{
                            Debug.Log(name + " cannot load sprite renderer at " + path);
                        }
                    }
                }
                
                
                
                if (gSprite) {
                    // An existing renderer only swaps its sprite, and a destroyed one also
                    // switches to the grass material.
                    if (structureSpriteRenderer) {
                        structureSpriteRenderer.sprite = gSprite;
                        
                        if (destroyed) {
                            var stringPath = "Bases/Grass";
                            Material material = Resources.Load<Material>(stringPath);
                            if (material) {
                                structureSpriteRenderer.material = material;
                            }
                        }
                        
                    } else {
                        // The Structure child is created once; the art root is tilted at the same
                        // time so the sprite faces the camera.
                        GameObject structureObject = new GameObject("Structure");
                        Transform t = structureObject.transform;
                        t.parent = artRootTransform;
                        t.localScale = Vector3.one;
                        t.localPosition = new Vector3(0, -.5f * size.y, 0);
                        t.localRotation = Quaternion.identity;
                        artRootTransform.localRotation = Quaternion.Euler(45, -45, 0);
                        
                        structureSpriteRenderer = structureObject.AddComponent<SpriteRenderer>();
                        structureSpriteRenderer.sprite = gSprite;
                        
                        
                        // drawStructureUnderModels picks the grass material instead of the
                        // structure material.
                        string stringPath = (drawStructureUnderModels ? "Bases/Grass" : "Buildings/Structure" );
                        Material material = Resources.Load<Material>(stringPath);
                        if (material) {
                            structureSpriteRenderer.material = material;
                        }
                        

                    }
                } else {
                    Debug.Log(name + " Sprite does not exist");
                }
            }
        } else {
            Debug.Log(name + " has no art root");
        }
    }
    
    /// <summary>
    /// Raises both sprites by 10 in sort order and 1000 in render queue while dragging;
    /// MoveDownLayer undoes exactly these steps, so the two must be called in pairs.
    /// </summary>
    public void MoveUpLayer() {
        if (structureSpriteRenderer != null) {
            structureSpriteRenderer.sortingOrder += 10;
            structureSpriteRenderer.sortingLayerID = 1;
            if (drawStructureUnderModels) {
                // The render queue of the structure sprite only changes when
                // drawStructureUnderModels is set, matching MoveDownLayer.
                structureSpriteRenderer.renderer.material.renderQueue += 1000;
            }
        }
        if (grassSpriteRenderer != null) {
            grassSpriteRenderer.sortingOrder += 10;
            grassSpriteRenderer.renderer.material.renderQueue += 1000;
        }
    }
    
    public void MoveDownLayer() {
        if (structureSpriteRenderer != null) {
            structureSpriteRenderer.sortingOrder -= 10;
            structureSpriteRenderer.sortingLayerID = 0;
            if (drawStructureUnderModels) {
                structureSpriteRenderer.renderer.material.renderQueue -= 1000;
            }
        }
        if (grassSpriteRenderer != null) {
            grassSpriteRenderer.sortingOrder -= 10;
            grassSpriteRenderer.renderer.material.renderQueue -= 1000;
        }
    }
    
    /// <summary>
    /// Rebuilds colliders and obstacle from the current size and selectable flag.
    /// </summary>
    public void EnterAttackMode() {
        BuildBase();
    }

    public void CheckValidPosition() {
        //could check for validity here
    }
    
    #region IPositioned interface properties
    public Vector3 position {
        get { return transform.position; }
    }
    #endregion
    
    #region IGameObjectComponent interface properties
    GameObject IGameObjectComponent.gameObject {
        get { return base.gameObject; }
    }
    #endregion
    
    #region multiselection
    private bool _isSelected;
    
    /// <summary>
    /// Attachment to the grid cursor makes the object read as selected whatever the flag holds, but
    /// the setter only changes the flag.
    /// </summary>
    public bool selected {
        get {
            if (GridCursor.instance != null && GridCursor.instance.gridObject == this) {
                return true;
            }
            return _isSelected;
        }
        set {
            // Any pending state is cleared, so the next MarkSelectPending call always repaints.
            _selectPending = null;
            
            // Setting the same value twice does nothing, so the static list never gets duplicates
            // from this setter.
            if (_isSelected != value) {
                _isSelected = value;
                
                if (_isSelected) {
                    selectedObjects.Add(this);
                } else {
                    selectedObjects.Remove(this);
                }
                
                if (grassSpriteRenderer != null) {
                    grassSpriteRenderer.color = (_isSelected ? Color.red : Color.white);
                }
                if (structureSpriteRenderer != null) {
                    structureSpriteRenderer.color = (_isSelected ? Color.red : Color.white);
                }
            }
        }
    }
    
    /// <summary>
    /// Nullable so the first call paints even when passed false, since null differs from both
    /// values.
    /// </summary>
    private bool? _selectPending;
    public void MarkSelectPending(bool pending) {
        if (pending != _selectPending) {
            _selectPending = pending;
            
            if (grassSpriteRenderer != null) {
                grassSpriteRenderer.color = (pending ? Color.red : Color.white);
            }
            if (structureSpriteRenderer != null) {
                structureSpriteRenderer.color = (pending ? Color.red : Color.white);
            }
        }
    }
    
    private void SetupMultiselection() {
        GameServices.gameStateManager.RegisterSelectable(this);
    }
    
    #endregion
    
    #region drag controls
    private bool dragging = false;
    private Vector3 lastSnapPosition = new Vector3(float.NaN, float.NaN, float.NaN);
    private Vector3 prevSnapPoint = Vector3.zero;
    /// <summary>
    /// Holding E while pressing and dragging switches to extrude mode, which draws a line to spawn
    /// copies instead of moving.
    /// </summary>
    private bool extrude { get { return Input.GetKey(KeyCode.E); } }
    
    /// <summary>
    /// Plays every click tween from its start, attaches to the cursor and plays the click sound,
    /// but only when selectable, not extruding and the cursor may detach.
    /// </summary>
    public void OnClick() {
        if (selectable && !extrude && GridCursor.instance.canDetach) {
            for (int i = 0; i < clickedAnimations.Length; i++) {
                clickedAnimations [i].ResetToBeginning ();
                clickedAnimations [i].PlayForward();
            }
            
            GridCursor.instance.Attach(this);
            MasterAudio.PlaySoundAndForget(clickSfx);
        }
    }
    
    /// <summary>
    /// Records the start position and the ground point under the pointer; OnDrag moves the object
    /// by the difference between later ground points and this one.
    /// </summary>
    private void OnPress(bool isDown) {
        if (isDown) {
            dragStartPosition = transform.localPosition;
            dragStartGridPoint = RayToGridPoint(UICamera.currentRay);
            
            if (extrude && lineRenderer) {
                lineRenderer.enabled = true;
                lineRenderer.SetPosition(1, Vector3.zero);
            }
        }
    }
    
    /// <summary>
    /// Keeps only the larger of x and z, so a line runs along one grid axis. Example: (2.6, 0,
    /// -1.2) becomes (2.6, 0, 0).
    /// </summary>
    private Vector3 Orthogonalize(Vector3 vector) {
        if (Mathf.Abs(vector.x) > Mathf.Abs(vector.z)) {
            vector.z = 0;
        } else {
            vector.x = 0;
        }
        return vector;
    }
    
    /// <summary>
    /// Rounds x and z to whole cells; after Orthogonalize (2.6, 0, 0) becomes (3, 0, 0).
    /// </summary>
    private Vector3 Quantize(Vector3 vector) {
        vector.x = Mathf.Round(vector.x);
        vector.z = Mathf.Round(vector.z);
        return vector;
    }
    
    private void OnDrag(Vector2 screenTouchDelta) {
        if (extrude && lineRenderer) {
            dragging = true;
            Vector3 gridPoint = RayToGridPoint(UICamera.currentRay)-dragStartGridPoint;
            Vector3 line = Quantize(Orthogonalize(gridPoint));
            lineRenderer.SetPosition(1, line);
        } else if(GridCursor.instance.gridObject == this) { //Add this check for long tapping bug fix
            if (!dragging) {
                dragging = true;
                // On the first drag frame the object leaves the grid and rises a layer; OnDragEnd
                // adds it back and lowers it again.
                grid.Remove(this);
                
                MoveUpLayer();
                prevSnapPoint = transform.localPosition;
            }
            
            Vector3 snapPoint = RayToGridPoint(UICamera.currentRay);
            
            // If the start point is not a number, it is taken again from the current ray instead
            // of moving this frame.
            if (float.IsNaN(dragStartGridPoint.x) || float.IsNaN(dragStartGridPoint.y) || float.IsNaN(dragStartGridPoint.z)) {
                dragStartGridPoint = RayToGridPoint(UICamera.currentRay);
            } else {
                Vector3 localPosition = dragStartPosition + (snapPoint-dragStartGridPoint);
                // Keeps the current height so only x and z follow the pointer.
                localPosition.y = transform.localPosition.y;
                transform.localPosition = localPosition;
                SnapToGrid();
                CheckValidPosition();
            }
            // The move sound plays only when the snapped position changed.
            if (prevSnapPoint != transform.localPosition) {
                MasterAudio.PlaySoundAndForget("se_013");
                prevSnapPoint = transform.localPosition;
            }

        }
        // The base turns red while the spot is invalid, which also happens in extrude mode.
        if (grassSpriteRenderer != null) {
            if (!grid.IsValidPosition(this)) {
                grassSpriteRenderer.color = Color.red;
            } else {
                grassSpriteRenderer.color = Color.white;
            }
        }
    }
    
    /// <summary>
    /// Steps one unit at a time along the line and fills each vacant cell, one per frame. Example:
    /// length 3 spawns at distances 1, 2 and 3; lines of 0.5 or less spawn nothing.
    /// </summary>
    private System.Collections.IEnumerator SpawnLineCoroutine(Vector3 line) {
        var length = line.magnitude;
        
        if (length > 0.5f) {
            Vector3 position = transform.position;
            Vector3 direction = line / length;
            
            for (float distance = 1; distance < length + 0.5f; ++distance) {
                position += direction;
                GridObject newGridObject = grid.SpawnGridObjectIfVacant(unitDefinition.prefab, position);
                if (newGridObject) {
                    // Each new object is attached to the cursor before the editor commits it, and
                    // attached again afterwards.
                    GridCursor.instance.Attach(newGridObject);
                    MapEditorController.instance.CommitBuilding();
                    GridCursor.instance.Attach(newGridObject);
                }
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Extrude mode spawns along the quantised line. A normal drag commits a valid spot to the map
    /// object and server, or snaps back to dragStartPosition; either way the object rejoins the
    /// grid and its layer drops.
    /// </summary>
    void OnDragEnd () {
        if (extrude && lineRenderer) {
            lineRenderer.enabled = false;
            lineRenderer.SetPosition(1, Vector3.zero);
            Vector3 line = Quantize(Orthogonalize(RayToGridPoint(UICamera.currentRay)-dragStartGridPoint));
            StartCoroutine(SpawnLineCoroutine(line));
        } else if (dragging) {
            MasterAudio.PlaySoundAndForget("se_006");
            if (grid.IsValidPosition(this)) {
                UpdateMapObjectPosition();
                
                RequestMapObjectMoved();
                
                PathologicalGames.PoolManager.Pools["main"].Spawn("Building_Moved", transform.position, Quaternion.identity);
                PlayArtRootAnimation("SisetsuMoved");
                
            } else {
                transform.localPosition = dragStartPosition;
                if (grassSpriteRenderer != null) {
                    grassSpriteRenderer.color = Color.white;
                }
            }
            
            // The object is added back whether it moved or reverted, balancing the remove done on
            // the first drag frame.
            grid.Add(this);
            
            grid.gameObject.BroadcastMessage("RefreshDynamicTile", SendMessageOptions.DontRequireReceiver);

            MoveDownLayer();

        }
        
        // Cleared after every drag end, including extrude, so the next drag lifts the object
        // again.
        dragging = false;
    }
    
    #endregion
    
    public void PlayArtRootAnimation(string name) {
        if(artRootAnimation != null)
        {
            artRootAnimation.Play(name);
        }
    }
    
    /// <summary>
    /// Intersects the ray with the ground plane y = 0. Example: origin y 10 and direction y -0.5
    /// give distance 20; a level ray gives a non-finite point.
    /// </summary>
    private Vector3 RayToGridPoint(Ray ray) {
        float distance = -ray.origin.y / ray.direction.y;
        Vector3 point = ray.GetPoint(distance);
        return point;
    }
    
    public Bounds bounds {
        get {
            // Box centred on the transform with the footprint size and a fixed height of 1.
            return new Bounds(transform.position, new Vector3(size.x, 1, size.y));
        }
    }
    private LineRenderer lineRenderer;
}
