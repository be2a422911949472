#define COMMANDHEX
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rotorz.Tile;
using Apex.Services;
using System;
using Apex.WorldGeometry;

[RequireComponent (typeof(MeshRenderer))]
[RequireComponent (typeof(MeshFilter))]
public class Grid: MonoBehaviour, IEnumerable, Apex.Services.IHandleMessage<MapMessage> {
	
	// Design choice for zoneTileSystem and zoneBrush:
	// Assign from Editor, to allow for easier debugging
	public TileSystem zoneTileSystem;
	public Brush zoneBrush;
	
	// This could be a function of the zoneTileSystem, rather than stored here.
	public bool zoneIsRed = false;
	
	public bool zoneAutoUpdate = false;

	// singleton hack
	private static Grid _instance;
	public static Grid instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<Grid>();
			}
			return _instance;
		}
	}
	
	Apex.WorldGeometry.GridComponent _gridComponent = null;
	public Apex.WorldGeometry.GridComponent gridComponent {
		get {
			if (_gridComponent == null) {
				_gridComponent = GetComponent<Apex.WorldGeometry.GridComponent>();
			}
			return _gridComponent;
		}
	}
	
	// Fast access to meshFilter and meshRenderer.
	MeshFilter _meshFilter = null;
	public MeshFilter meshFilter {
		get {
			if (_meshFilter == null) {
				_meshFilter = GetComponent<MeshFilter>();
			}
			return _meshFilter;
		}
	}

	MeshRenderer _meshRenderer = null;
	public MeshRenderer meshRenderer {
		get {
			if (_meshRenderer == null) {
				_meshRenderer = GetComponent<MeshRenderer>();
			}
			return _meshRenderer;
		}
	}
	
	Mesh _mesh = null;
	public Mesh mesh {
		get {
			if (_mesh == null) {
				_mesh = new Mesh();
			}
			return _mesh;
		}
		set {
			_mesh = value;
		}
	}

	// Contains the number of GridObjects overlapping each zoneTileSystem grid tile
	// (Used to avoid removing tiles from the zoneTileSystem when other GridObjects occupy the same cell)
	int[,] tileOccupation;
	
	// Contains a reference to the GridObject occupying each cell in the grid.
	GridObject[,] cells;

	public Vector2 gridSize = Vector2.one;
	public Vector2 chunkSize = Vector2.one;
	public Vector2 tileSize = Vector2.one;

	void Awake () {
		// singleton hack
		_instance = this;

		tileOccupation = new int[(int)gridSize.y, (int)gridSize.x];
		cells = new GridObject[(int)gridSize.x, (int)gridSize.y];
	}
	
	void OnEnable() {
		if (zoneAutoUpdate) {
			GameServices.messageBus.Subscribe<MapMessage>(this);
		}
	}
	
	void OnDisable() {
		if (zoneAutoUpdate) {
			GameServices.messageBus.Unsubscribe<MapMessage>(this);
		}
	}
	
	void Start() {
	}
	
	public void Handle (MapMessage mapMessage) {
		switch (mapMessage.type) {
			case MapMessage.Type.DidMoveMapObject:
				break;
		}
	}

	// Add a GridObject and compute the available moves from the positions it occupies
	public void Add(GridObject gridObject) {
		gridObject.transform.parent = this.transform;
		gridObject.SnapToGrid();

		// Iterate over squares within size
		Vector2 I = gridObject.gridPosition;
		Vector2 S = gridObject.size;
		for (int x = (int)I.x; x < I.x+S.x; x++) {
			for (int y = (int)I.y; y < I.y+S.y; y++) {
				if (x < 0 || x >= gridSize.x || y < 0 || y >= gridSize.y) {
					continue;
				}
				cells[x, y] = gridObject;
			}
		}
		
		// We also need to update the cost
		if (gridComponent != null && gridObject.setCellCost) {
			IEnumerable<Apex.WorldGeometry.Cell> cells = gridComponent.grid.GetCellRange(gridObject.transform.position, gridObject.size.x * 0.5f);
			foreach (var cell in cells) {
				cell.cost = (int)gridObject.traversalCost;
			}
		}

		if (gridObject.includeInZone) {
			AddObjectZone(gridObject);
		}
	}
	
	
	public void Remove(GridObject gridObject) {
		// Iterate over squares within size
		Vector2 I = gridObject.gridPosition;
		Vector2 S = gridObject.size;
		for (int x = (int)I.x; x < I.x+S.x; x++) {
			for (int y = (int)I.y; y < I.y+S.y; y++) {
				if (x < 0 || x >= gridSize.x || y < 0 || y >= gridSize.y) {
					continue;
				}
				cells[x, y] = null;
			}
		}
		
		if (gridComponent != null && gridObject.setCellCost) {
			IEnumerable<Apex.WorldGeometry.Cell> cells = gridComponent.grid.GetCellRange(gridObject.transform.position, gridObject.size.x * 0.5f);
			foreach (var cell in cells) {
				cell.cost = 0;
			}
		}

		if (gridObject.includeInZone) {
			RemoveObjectZone(gridObject);
		}
	}
	
	
	public void UpdateTraversalCost(GridObject gridObject) {
		// If this GridObject's transform is not a child of this grid, return
		if (gridObject.transform.parent != this.transform) {
			return;
		}
		
		if (gridComponent != null && gridObject.setCellCost) {
			IEnumerable<Apex.WorldGeometry.Cell> cells = gridComponent.grid.GetCellRange(gridObject.transform.position, gridObject.size.x * 0.5f);
			foreach (var cell in cells) {
				cell.cost = (int)gridObject.traversalCost;
			}
		}
	}

	public void ClearCells(GridObject gridObject) {
		// Iterate over squares within size
		Vector2 I = gridObject.gridPosition;
		Vector2 S = gridObject.size;
		for (int x = (int)I.x; x < I.x+S.x; x++) {
			for (int y = (int)I.y; y < I.y+S.y; y++) {
				if (x < 0 || x >= gridSize.x || y < 0 || y >= gridSize.y) {
					continue;
				}
				cells[x, y] = null;
			}
		}
	}

	public GridObject[] GetGridObjects() {
		return gameObject.GetComponentsInChildren<GridObject>();
	}

	public int objectCount {
		get { return transform.childCount; }
	}

	// Iterates over all "GridObjects" parented to this Grid
	public IEnumerator GetEnumerator() {
		foreach (Transform childTransform in transform) {
			GridObject gridObject = childTransform.gameObject.GetComponent<GridObject>();
			if (gridObject) {
				yield return gridObject;
			}
		}
	}

	public void Clear() {	
		
		GridObject[] gridObjs = gameObject.GetComponentsInChildren<GridObject>();
		for (int i = 0; i < gridObjs.Length; i++) {
			Destroy (gridObjs[i].gameObject);
		}
		
		ClearZone();
	}

	public GridObject SpawnGridObject(GameObject prefab) {
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
		Vector3 point = RayToGridPoint(ray);
		return SpawnGridObjectAt(prefab, point);
	}

	// This is the main function that spawns a GridObject prefab, given its parameters.
	public GridObject SpawnGridObjectAt(GameObject prefab, Vector3 position, bool moveToEmptySlot=true) {
		
		// Deal with art in Grid coordinates
		Vector3 gridPos = position;
		gridPos.y = 0;
		
		// Create art
		GameObject go = Instantiate(prefab, gridPos, Quaternion.identity) as GameObject;
		
		GridObject gridObject = go.GetComponent<GridObject>();

		if (moveToEmptySlot) {
			MoveGridObjectToEmptyLot(gridObject);
		}

		// Parent into the grid
		Add(gridObject);
		gridObject.SendMessage("EnterPassiveMode", SendMessageOptions.DontRequireReceiver);
		return gridObject;
	}
	
	// Spawns a GridObject iff it fits at that location
	public GridObject SpawnGridObjectIfVacant(GameObject prefab, Vector3 position) {
		GridObject go = null;
		
		if (prefab) {
			GridObject gridObject = prefab.GetComponent<GridObject>();
			if (gridObject) {
				if (IsVacant(position, gridObject.size)) {
					go = SpawnGridObjectAt (prefab, position, false);
				}
			}
		}
		return go;
	}
	
	
	public void MoveGridObjectToEmptyLot(GridObject gridObject, Vector3 offset = new Vector3()) {
		Vector3 pos = gridObject.transform.position + offset;
		
		Vector3 closestPoint = pos;
		float closestDistance = Mathf.Infinity;
		
		float ymin = gridObject.size.y*0.5f;
		float xmin = gridObject.size.x*0.5f;
		
		for (float y=ymin; y < gridSize.y; y+=1.0f) {
			for (float x=xmin; x < gridSize.x; x+=1.0f) {
				Vector3 pt = new Vector3(x, 0, y);
				gridObject.transform.position = pt;
				
				if (IsValidPosition(gridObject)) {
					float distance = Vector3.Distance(pt, pos);
					if (distance < closestDistance) {
						closestDistance = distance;
						closestPoint = pt;
					}
				}
			}
		}
		gridObject.transform.position = closestPoint;
	}
	
	// Gets center-screen point in Grid-space
	public Vector3 GetCenteredGridPoint() {
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
		
		Vector3 point = RayToGridPoint(ray);

		// SNAP to allow for even-sized GridObjects to be centered
		point.x = Mathf.Round(point.x);
		point.z = Mathf.Round(point.z);
		
		return point;			
	}
	
	private Vector3 RayToGridPoint(Ray ray) {
		float t = (-ray.origin.y)/ray.direction.y;
		Vector3 point = ray.GetPoint(t);

		return transform.TransformPoint(point);
	}
	
	// Given a (2D) grid position "pt", return the GridObject occupying its bounds
	// Note that bounds are inclusive for the min bound and exclusive for max bound.
	// e.g. objectAtPosition(Vector2(0,0)) is any GridObject that occupies (0,0), 
	// whereas objectAtPosition(Vector2(0.5f, 0))
	public GridObject objectAtPosition(Vector2 gridPosition) {
		if (!IsOnGrid(gridPosition)) {
			return null;
		}
		return cells[(int)gridPosition.x, (int)gridPosition.y];
	}

	// Compares the input point to gridSize bounds with the inclusion scheme described in objectAtPosition above.
	public bool IsOnGrid(Vector2 pt) {
		if (pt.x >= 0 && pt.x < gridSize.x && pt.y >= 0 && pt.y < gridSize.y) {
			return true;
		}
		return false;
	}
	
	// Checks if a GridObject is on the grid (i.e. its bounds do not exceed the grid bounds.)
	// For the input rect to be on the grid, we only need to check whether rect.min and rect.max are strictly contained in grid bounds.
	public bool IsOnGrid(GridObject gridObject) {
		// We convert bounds from a Rect to enable direct comparison
		Rect rect = gridObject.rect;
		Rect bounds = new Rect(0, 0, gridSize.x, gridSize.y);
		bool isOnGrid = (rect.xMin >= bounds.xMin && rect.xMax <= bounds.xMax && rect.yMin >= bounds.yMin && rect.yMax <= bounds.yMax);
		
		return isOnGrid;
	}

	public bool IsValidPosition(GridObject gridObject) {
		bool isValid = true;
		if (IsOnGrid(gridObject)) {
			Rect rect = gridObject.rect;
			foreach(GridObject go in this) {
				if (go != gridObject && go.rect.Overlaps(rect)) {
					isValid = false;
					break;
				}
			}
		} else {
			isValid = false;
		}
		
		return isValid;
	}
	
	// For two-dimensional sizing, we pass position as a Vector3 with the y coordinate equal to the z coordinate, by convention.
	// (This is required by the design where trailers pass Vector3 position and Vector2 size to Grid to deploy gridObjects.
	public bool IsVacant(Vector3 position, Vector2 size) {
		bool isVacant = true;
		
		Vector2 min = new Vector2(position.x - size.x * 0.5f, position.z - size.y * 0.5f);
		Rect rect = new Rect(min.x, min.y, size.x, size.y);
		
		if (IsOnGrid(min) && rect.xMax <= gridSize.x && rect.yMax <= gridSize.y) {
			foreach(GridObject go in this) {
				Rect r2 = go.rect;
				if (r2.Overlaps(rect)) {
					// Found another gridObject. :(
					isVacant = false;
					break;
				}
			}
		} else {
			isVacant = false;
		}
		
		return isVacant;
	}

	[ContextMenu("Build")]
	void Build() {
		if (meshFilter == null) {
			Debug.Log("Cannot build mesh on GridObject with no meshFilter");
			return;
		}

		List<Vector2> uvs = new List<Vector2>();
		List<Vector3> vertices = new List<Vector3>();
		List<int> indices = new List<int>();
		
		float xm = gridSize.x / chunkSize.x;
		float ym = gridSize.y / chunkSize.y;
		int id = 0;
		float csx = chunkSize.x * tileSize.x;
		float csy = chunkSize.y * tileSize.y;
		for (float y = 0; y < ym; y++) {
			for (float x = 0; x < xm; x++) {
				Vector3[] verts = new Vector3[4];
				
				indices.Add(0 + 4 * id);
				indices.Add(1 + 4 * id);
				indices.Add(2 + 4 * id);
				indices.Add(2 + 4 * id);
				indices.Add(3 + 4 * id);
				indices.Add(0 + 4 * id);
				
				id++;
				
				verts[0] = new Vector3(0, 0, 0);
				verts[1] = new Vector3(0, 0, csy);
				verts[2] = new Vector3(csx, 0, csy);
				verts[3] = new Vector3(csx, 0, 0);
				
				Vector2 offset = new Vector2(x * csx, y * csy);
				for (int i = 0; i < verts.Length; i++) {
					verts[i].x += offset.x;
					verts[i].z += offset.y;
				}
				vertices.AddRange(verts);

				Vector2[] cellUvs = new Vector2[4];
				cellUvs[0] = new Vector2(0, 0);
				cellUvs[1] = new Vector2(0, 1);
				cellUvs[2] = new Vector2(1, 1);
				cellUvs[3] = new Vector2(1, 0);

				uvs.AddRange(cellUvs);
			}
		}

		mesh.vertices = vertices.ToArray();
		mesh.triangles = indices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.Optimize();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		meshFilter.sharedMesh = mesh;
	}
	
	public bool CanPlaceTroopAt(Vector3 position) {
		bool canPostTroop = true;
		if (zoneTileSystem && position.x >= 0 && position.z >= 0) {
			TileIndex index;
			index = new TileIndex();
			index.column = (int)position.x;
			index.row = (int)position.z;
			if (zoneTileSystem.InBounds(index)) {
				TileIndex tileIndex = zoneTileSystem.ClosestTileIndexFromWorld(position);
				TileData tile = zoneTileSystem.GetTile(tileIndex);
				if (tile != null) {
					// If the tile has data, we can't post a troop there.
					canPostTroop = false;
				}
			}
		}
		return canPostTroop;
	}

	// i.e.: grid.FindPath (start, goal, delegate (List<Vector2> path) {EZ.AnimatePath (mover, path, 1.0f);});
	public void FindPath (Vector2 start, Vector2 goal, Action<List<Vector2>> onFinish) {
		StartCoroutine(_FindPath(start, goal, onFinish));
	}

	IEnumerator _FindPath (Vector2 start, Vector2 goal, Action<List<Vector2>> onFinish) {
		List<Vector2> closedSet = new List<Vector2>();
		List<Vector2> openSet = new List<Vector2>();

		Dictionary<Vector2, Vector2> cameFrom = new Dictionary<Vector2, Vector2>();

		Dictionary<Vector2, float> fScore = new Dictionary<Vector2, float>();
		Dictionary<Vector2, float> gScore = new Dictionary<Vector2, float>();
		gScore[start] = 0;
		fScore[start] = gScore[start] + Vector2.Distance(start, goal);

		openSet.Add(start);

		List<Vector2> path = new List<Vector2>();

		GridObject goalObject = objectAtPosition(goal);

		float lastYield = Time.realtimeSinceStartup;

		while (openSet.Count > 0) {
			Vector2 current = FindLowestFScore(openSet, fScore);

			if (cameFrom.ContainsKey(current)) {
				Vector2 previous = cameFrom[current];
				Debug.DrawLine(new Vector3(current.x, 0, current.y), new Vector3(previous.x, 0, previous.y), Color.blue, 60.0f);
			}

			if (current == goal) {
				path.Add(goal);
				while (current != start && cameFrom[current] != start) {
					path.Insert(0, cameFrom[current]);
					current = cameFrom[current];
				}
				path.Insert(0, start);

				onFinish(path);
				yield break;
			}

			openSet.Remove(current);
			closedSet.Add(current);

			List<Vector2> neighbors = FindNeighbors(current);
			foreach (var neighbor in neighbors) {
				float tempGScore = gScore[current] + ManhattanDistance(current, neighbor);

				// This is a fix to allow an "imaginary" path to a current goal for path drawing purposes only.
				GridObject traverseObject = objectAtPosition(neighbor);
				if (goalObject == null || goalObject != traverseObject) {
					tempGScore += TraversalCost(neighbor);
				}

				float tempFScore = tempGScore + ManhattanDistance(neighbor, goal);

				if (closedSet.Contains(neighbor)) {
					continue;
				}
				
				bool openSetContains = openSet.Contains(neighbor);
				if ((!openSetContains) || (gScore.ContainsKey(neighbor) && tempGScore < gScore[neighbor])) {
					cameFrom[neighbor] = current;
					gScore[neighbor] = tempGScore;
					fScore[neighbor] = tempFScore;

					if (!openSetContains) {
						openSet.Add(neighbor);
					}
				}
			}

			if (Time.realtimeSinceStartup - lastYield > 0.05f) {
				lastYield = Time.realtimeSinceStartup;
				yield return null;
			}
		}

		yield return null;

		onFinish(path);
	}

	float TraversalCost(Vector2 pt) {
		if (!IsOnGrid(pt)) {
			return 2;
		}
		GridObject go = cells[(int)pt.x, (int)pt.y];
		if (go != null)
			return go.traversalCost;
		else
			return 1;
	}
	
	float ManhattanDistance(Vector2 pt1, Vector2 pt2) {
		return Mathf.Abs(pt2.x - pt1.x) + Mathf.Abs(pt2.y - pt1.y);
	}

	List<Vector2> FindNeighbors (Vector2 pt) {
		List<Vector2> neighbors = new List<Vector2>();

		for (float y = pt.y - 1; y <= pt.y + 1; y++) {	
			for (float x = pt.x - 1; x <= pt.x + 1; x++) {
				Vector2 neighbor = new Vector2(x, y);
				if (!IsOnGrid(neighbor)) {
					continue;
				}
				if (neighbor != pt) {
					neighbors.Add (neighbor);
				}
			}
		}

		return neighbors;
	}

	List<Vector2> FindSuccessors (Vector2 current, Vector2 start, Vector2 goal) {
		List<Vector2> successors = new List<Vector2>();

		List<Vector2> neighbors = FindNeighbors(current);
		foreach (var neighbor in neighbors) {
			Vector2 dir = Vector2.zero;
			dir.x = Mathf.Clamp(neighbor.x - current.x, -1, 1);
			dir.y = Mathf.Clamp(neighbor.y - current.y, -1, 1);

			Vector2 jumpTo = Vector2.zero;
			if (Jump(current, dir, start, goal, out jumpTo)) {
				successors.Add(jumpTo);
			}
		}

		return successors;
	}

	bool Jump(Vector2 current, Vector2 dir, Vector2 start, Vector2 goal, out Vector2 jumpTo) {
		jumpTo = current + dir;
		if (jumpTo == goal) {
			return true;
		}

		GridObject goalObject = objectAtPosition(goal);

		GridObject jumpToObject = cells[(int)jumpTo.x, (int)jumpTo.y];
		if (jumpToObject != null) {
			if (jumpToObject == goalObject) {
				return true;
			}
			return false;
		}

		return false;
	}

	Vector2 FindLowestFScore(List<Vector2> openset, Dictionary<Vector2, float> fScore) {
		bool first = true;
		Vector2 low = (Vector2)Vector3.zero;
		float lowVal = System.Single.MaxValue;
		foreach (Vector2 pt in openset) {
			float val = fScore[pt];
			if (first || val < lowVal) {
				first = false;
				low = pt;
				lowVal = val;
			}
		}
		return low;
	}
	

	// Is any point along the GridObject's border "listed" at pt's
	// i.e. is pt on a GridObject's border
	public bool PathMightExistTo(Vector2 pt) {
		GridObject go = objectAtPosition(pt);
		if (go == null) {
			return true;
		}
		Vector2 size = go.size;
		
		GridObject go2 = null;
		
		// For horizontal borders, size.x provides edge thickness
		// For vertical borders, size.y provides edge thickness
		// In both cases it is used to loop across the entire horizontal or vertical border.
		
		for (int i = 0; i < size.x; i++) {
			if (pt.y - 1 >= 0) {
				go2 = cells[(int)(pt.x + i), (int)(pt.y - 1)];
				if (go2 == null || go2.nonBlocking || go2.collider.isTrigger) {
					return true;
				}
			}
			if (pt.y + size.y < gridSize.y) {
				go2 = cells[(int)(pt.x + i), (int)(pt.y + size.y)];
				if (go2 == null || go2.nonBlocking || go2.collider.isTrigger) {
					return true;
				}
			}
		}
		
		for (int i = 0; i < size.y; i++) {
			if (pt.x - 1 >= 0) {
				go2 = cells[(int)(pt.x - 1), (int)(pt.y + i)];
				if (go2 == null || go2.nonBlocking || go2.collider.isTrigger) {
					return true;
				}
			}
			if (pt.x + size.x < gridSize.x) {
				go2 = cells[(int)(pt.x + size.x), (int)(pt.y + i)];
				if (go2 == null || go2.nonBlocking || go2.collider.isTrigger) {
					return true;
				}
			}
		}
		return false;
	}
	
	
	// Touch up, splash zone / zoneTileSystem properties:
	void ClearZone() {
		// This function seems to be only called when we want to clear every Grid object in the scene (e.g. exit project or new level start)
		if (zoneTileSystem == null)
			return;
		// Game logic requests that the GridSplashZone be updated without checking if it's on (also, it's left off forever in ProdMode)
		if (!zoneTileSystem.gameObject.activeSelf)
			return;
		
		zoneTileSystem.EraseAllTiles();

		tileOccupation = new int[(int)gridSize.y, (int)gridSize.x];
	}

	// Touch up, splash zone / zoneTileSystem properties:
	void AddObjectZone(GridObject gridObj) {
		
		// This function seems to be only called when we want to add an object to the Grid (e.g. a gridObject is deployed)
		if (zoneTileSystem == null)
			return;
		if (zoneBrush == null)
			return;
		// Game logic requests that the GridSplashZone be updated without checking if it's on (also, it's left off forever in ProdMode)
		if (!zoneTileSystem.gameObject.activeSelf)
			return;	

		Vector2 pos = gridObj.gridPosition;
			
		for (float c = -1; c < (gridObj.size.y)+1 ; c+= 1) {
			for (float r = -1; r <  (gridObj.size.x) +1; r+=1) {
					
				TileIndex ind;
				ind.row = Mathf.FloorToInt(gridSize.y - pos.y - c)-1;
				ind.column = Mathf.FloorToInt(pos.x + r);

				// Something is placed straddling the edge of the grid, don't paint a tile there:
				if (ind.row < 0 || ind.row >= gridSize.y || ind.column < 0 || ind.column >= gridSize.x) {
					continue;
				}
				
				tileOccupation[ind.row, ind.column]++;
				zoneBrush.Paint(zoneTileSystem,  ind);
				zoneTileSystem.RefreshSurroundingTiles(ind);
			}						
		}
	}

	void RemoveObjectZone(GridObject gridObj) {
		if (zoneTileSystem == null)
			return;
		// Game logic requests that the GridSplashZone be updated without checking if it's on (also, it's left off forever in ProdMode)
		if (!zoneTileSystem.gameObject.activeSelf)
			return;
		
		Vector2 pos = gridObj.gridPosition;
		
		for (float c = -1; c < (gridObj.size.y)+1 ; c+= 1) {
			for (float r = -1; r <  (gridObj.size.x) +1; r+=1) {
					
				TileIndex ind;
				ind.row = Mathf.FloorToInt(gridSize.y - pos.y - c)-1; 
				ind.column = Mathf.FloorToInt(pos.x + r);

				// Something is placed straddling the edge of the grid, don't unpaint the tile there (it was never painted in AddObjectZone)
				if (ind.row < 0 || ind.row >= gridSize.y || ind.column < 0 || ind.column >= gridSize.x) {
					continue;
				}
				
				tileOccupation[ind.row, ind.column]--;
				if (tileOccupation[ind.row, ind.column] <= 0) {	
					zoneTileSystem.EraseTile(ind);
					zoneTileSystem.RefreshSurroundingTiles(ind);
				}
			}						
		}
	}
	
#if COMMANDHEX
	// Long-running action, extracted from UpdateZone.
	IEnumerator UpdateZoneLongRunningAction() {	
		// Check if Grid is assigned zone tile system and brush:
		if (zoneTileSystem && zoneBrush) {
			
			// Clear all zone tiles:
			zoneTileSystem.EraseAllTiles();
			
			// Update and display progressive paint job:
			yield return null;
			
			// Implement new paint job on grid:
			foreach (GridObject gridObject in this) {
				
				// Get minimum column and row from grid position:
				Vector2 gridPosition = gridObject.gridPosition;
				
				for (float y = -1; y < (gridObject.size.y)+1; y+=1)
				{
					for (float x = -1; x < (gridObject.size.x)+1; x+=1)
					{
						// Tile index:
						TileIndex tileIndex;
						tileIndex.row = Mathf.FloorToInt(gridSize.y - gridPosition.y - y)-1;
						tileIndex.column = Mathf.FloorToInt(gridPosition.x + x);
						
						
						
						try {
							// Fill tile:
							zoneBrush.Paint(zoneTileSystem, tileIndex);
							// Update surrounding tile variations:
							zoneTileSystem.RefreshSurroundingTiles(tileIndex);
						}
						catch {
							Debug.Log("Invalid tile index: " + tileIndex.ToString());
						}
					}
				}
				yield return null;
			}
		}
	}
#endif
	
	// This function is to be used to flash the Deployable ready highlight.
	public void FlashZone() {
		// The "Flash" trigger should always be accompanied by "Is Red" setting the bool. (Alternatively, reset "Is Red" after setting the trigger.)
		if (zoneTileSystem)
		{
			var ani = zoneTileSystem.gameObject.GetComponent<Animator>();
			if (ani) // I'm not sure what environment requires TileSystems but not Animators... gamejam hack xDD
				ani.SetTrigger("Flash");
		}
	}
	// This function is to be used to leave the Deployable ready highlight.
	public void RedZone() {
		// The "Flash" trigger should always be accompanied by "Is Red" setting the bool. (Alternatively, reset "Is Red" after setting the trigger.)
		if (zoneTileSystem)
		{
			var ani = zoneTileSystem.gameObject.GetComponent<Animator>();
			if (ani) // I'm not sure what environment requires TileSystems but not Animators... gamejam hack xDD
				ani.SetBool("Is Red", true);
		}
	}
} // class Grid
