/*
 * Picks a building sprite for a grid tile from whether its left and top neighbours match it, and
 * loads it from Resources into a child SpriteRenderer that is created on demand. On Start,
 * RefreshDynamicTile first asks the right and lower neighbour tiles to recompute through
 * DominoUpdateTile, then computes its own sprite. DominoUpdateTile makes the same choice but
 * touches no neighbours, so the update stops after one step.
 */
using UnityEngine;

namespace OBREZA
{
public class DynamicTile4 : MonoBehaviour {
		GridObject gridObject;
		SpriteRenderer _spriteRenderer;

		/**
		 * Euler rotation of the sprite.
		 * 
		 * @type Vector3
		 */	
		[SerializeField]
		private Vector3 eulerRotation = new Vector3(45, -45, 0);
		/// <summary>
		/// Holds the last sprite variant chosen, 1 to 4, or -1 until a refresh has run.
		/// </summary>
		private int currentIndex = -1;
		
		/// <summary>
		/// Creates the child renderer lazily, so the first access builds the child sprite object.
		/// </summary>
		public SpriteRenderer spriteRenderer
		{
			get
			{
				if (_spriteRenderer == null)
				{
					CreateSpriteRenderer();
				}
				return _spriteRenderer;
			}
		}

		void Awake() {
			// Needs a parent with a GridObject; Awake runs before Start, so gridObject is set
			// before the first refresh.
			gridObject = transform.parent.GetComponent<GridObject>();
		}

		void Start () {
			RefreshDynamicTile();
		}


		
		void CreateSpriteRenderer()
		{
			GameObject spriteRendererGO = new GameObject("DynamicTileSprite");
			spriteRendererGO.transform.parent = transform;
			spriteRendererGO.transform.localScale = Vector3.one;
			// Offsets the sprite half a cell in x and minus half in z, then tilts it by
			// eulerRotation.
			spriteRendererGO.transform.localPosition = new Vector3(0.5f, 0, -0.5f);
			spriteRendererGO.transform.localEulerAngles = eulerRotation;
			
			_spriteRenderer = spriteRendererGO.AddComponent<SpriteRenderer>();
		}

		
		public void RefreshDynamicTile() {
			if (spriteRenderer == null)
				CreateSpriteRenderer();
			
			Grid grid = gridObject.grid;
			Vector2 gridPositionLeft = (Vector2.left) + gridObject.gridPosition;
			Vector2 gridPositionTop = (Vector2.up) + gridObject.gridPosition;
			Vector2 gridPositionRight = (Vector2.right) + gridObject.gridPosition;
			Vector2 gridPositionDown = (Vector2.down) + gridObject.gridPosition;
			bool leftHasSameId = false;
			bool topHasSameId = false;
			
			// Get neighbours
			GridObject objLeft = Grid.instance.objectAtPosition(gridPositionLeft);
			GridObject objTop = Grid.instance.objectAtPosition(gridPositionTop);
			GridObject objRight = Grid.instance.objectAtPosition(gridPositionRight);
			GridObject objDown = Grid.instance.objectAtPosition(gridPositionDown);
			

			//------------------------------
			// 隣接するオブジェクトのタイルカットアルゴリズム
			if(objRight != null)
			{
				// The right and lower tiles have this tile as their left or top neighbour, so
				// their sprite index may change when this tile appears.
				DynamicTile4 tile = objRight.gameObject.GetComponent<DynamicTile4>();
				if(tile != null) {

					tile.DominoUpdateTile();
				} 
			} 
			
			if(objDown != null)
			{
				DynamicTile4 tile = objDown.gameObject.GetComponent<DynamicTile4>();
				if(tile != null) {

					tile.DominoUpdateTile();
				} 
			} 
			
			
			//------------------------------
			// 自分のオブジェクトのタイルカットアルゴリズム
			
			// Check left and top obj	
			if (objLeft != null && objLeft.unitId.Equals(gridObject.unitId)){
				leftHasSameId = true;	
			}
			// The left neighbour is matched by unitId but the top one by unitDefinition.idString,
			// and each counts only when that neighbour exists.
			if (objTop != null && objTop.unitDefinition.idString.Equals(gridObject.unitDefinition.idString)){
				topHasSameId = true;	
			}

			// Find index based on upper rules
		
			int index = 1;
			
			// Index 1 means no match, 2 left only, 3 top only, 4 both.
			if(leftHasSameId == true && topHasSameId == false){
				index = 2;
			}else if(leftHasSameId == false && topHasSameId == true){
				index = 3;
			}else if(leftHasSameId == true && topHasSameId == true){
				index = 4;
			}

			currentIndex = index;

			// Level 0 is written as 01. For example, idString X at level 3 with only a left match
			// gives X_03_02, and level 0 with both matches gives X_01_04.
			string path = gridObject.unitDefinition.idString + "_" + (gridObject.level.ToString("00") == "00" ? "01" : gridObject.level.ToString("00")) + "_" + index.ToString("00");

			// Takenoko map objects load from TakenokoBuildings and all others from Buildings.
			if (gridObject.mapObject != null && gridObject.mapObject.isTakenoko) {
				path = "TakenokoBuildings/" + path;
			}
			else {
				path = "Buildings/" + path;
			}

			// Loads the resource as a SpriteRenderer and copies only its sprite; if nothing is
			// found it logs and returns before the material is set.
			SpriteRenderer load = Resources.Load<SpriteRenderer>(path);
			
			if (load == null) {
				Debug.LogError("Could not find sprite at path: " + path);
				return;
			}

			Sprite sprite = load.sprite;
			if (sprite != null)
				spriteRenderer.sprite = sprite;
			else
				Debug.LogError("Could not find sprite at path: " + path);

			
			string path2 = "Buildings/Structure";
			// The Structure material replaces the renderer's material only when it loads.
			Material load2 = Resources.Load<Material>(path2);
			if(load2){
				spriteRenderer.material = load2;
			}
		}
		
		
		/// <summary>
		/// Uses the same index and path rules as RefreshDynamicTile but reads only the left and top
		/// neighbours and notifies no other tile, which ends the chain.
		/// </summary>
		public void DominoUpdateTile() {
			if (spriteRenderer == null)
				CreateSpriteRenderer();
			
			Grid grid = gridObject.grid;
			Vector2 gridPositionLeft = (Vector2.left) + gridObject.gridPosition;
			Vector2 gridPositionTop = (Vector2.up) + gridObject.gridPosition;
			Vector2 gridPositionRight = (Vector2.right) + gridObject.gridPosition;
			Vector2 gridPositionDown = (Vector2.down) + gridObject.gridPosition;
			bool leftHasSameId = false;
			bool topHasSameId = false;
			
			// Get neighbours
			GridObject objLeft = Grid.instance.objectAtPosition(gridPositionLeft);
			GridObject objTop = Grid.instance.objectAtPosition(gridPositionTop);
			
			// Check left and top obj	
			if (objLeft != null && objLeft.unitId.Equals(gridObject.unitId)){
				leftHasSameId = true;	
			}
			if (objTop != null && objTop.unitDefinition.idString.Equals(gridObject.unitDefinition.idString)){
				topHasSameId = true;	
			}

			// Find index based on upper rules
			
			
			int index = 1;
			
			if(leftHasSameId == true && topHasSameId == false){
				index = 2;
			}else if(leftHasSameId == false && topHasSameId == true){
				index = 3;
			}else if(leftHasSameId == true && topHasSameId == true){
				index = 4;
			}

			currentIndex = index;

			string path = gridObject.unitDefinition.idString + "_" + (gridObject.level.ToString("00") == "00" ? "01" : gridObject.level.ToString("00")) + "_" + index.ToString("00");

			if (gridObject.mapObject != null && gridObject.mapObject.isTakenoko) {
				path = "TakenokoBuildings/" + path;
			}
			else {
				path = "Buildings/" + path;
			}

			SpriteRenderer load = Resources.Load<SpriteRenderer>(path);
			
			if (load == null) {
				Debug.LogError("Could not find sprite at path: " + path);
				return;
			}

			Sprite sprite = load.sprite;
			
			if (sprite != null)
				spriteRenderer.sprite = sprite;
			else
				Debug.LogError("Could not find sprite at path: " + path);
			
			string path2 = "Buildings/Structure";
			Material load2 = Resources.Load<Material>(path2);
			if(load2){
				spriteRenderer.material = load2;
			}
		}
	}
}
