/*
 * Spawns one wall piece under this tile, chosen by which of the four orthogonal neighbours in the
 * parent GridObject's grid share this object's unitId. The piece is rotated about Y to face those
 * neighbours. Awake caches the parent GridObject, and Start builds only when the tile has no
 * children. RefreshDynamicTile clears the children and builds again.
 */
using System;
using UnityEngine;

namespace OBREZA {
	public class DynamicTile : MonoBehaviour {

		[SerializeField]
		private GameObject prefabO;
		
		[SerializeField]
		private GameObject prefabQ;
		
		[SerializeField]
		private GameObject prefabI;
		
		[SerializeField]
		private GameObject prefabL;
		
		[SerializeField]
		private GameObject prefabT;
		
		[SerializeField]
		private GameObject prefabX;

		private GridObject gridObject;
		
		// Use this for initialization
		void Awake () {
			// The tile must sit under a parent that has a GridObject; otherwise the grid lookup in
			// Instantiate fails.
			gridObject = transform.parent.GetComponent<GridObject>();
		}
		
		void Start () {
			// A child that is already present is kept as the tile's piece, so the piece is not
			// doubled.
			if(transform.childCount == 0) {
				Instantiate();
			}
		}
		
		/// <summary>
		/// The parameterless call resolves to this method, while the calls below that pass
		/// arguments go to UnityEngine.Object.Instantiate.
		/// </summary>
		private void Instantiate() {
			Grid grid = gridObject.grid;

			Vector2 left = new Vector2(-1f, 0f);
			Vector2 right = new Vector2(1f, 0f);
			Vector2 up = new Vector2(0f, 1f);
			Vector2 down = new Vector2(0f, -1f);
			
			bool hasLeft = false;
			bool hasRight = false;
			bool hasUp = false;
			bool hasDown = false;
			
			// Only grid objects with the same unitId count as neighbours, so walls of different
			// units don't join. For example, a neighbour at (4,7) minus this object at (3,7) gives
			// (1,0), which sets hasRight. This object's own entry gives (0,0) and sets nothing.
			foreach(GridObject go in grid) {
				if(go.unitId.Equals(gridObject.unitId)) {

					Vector2 delta = go.gridPosition - gridObject.gridPosition;
					if(delta == left) {
						hasLeft = true;
					}
					if(delta == right) {
						hasRight = true;
					}
					if(delta == up) {
						hasUp = true;
					}
					if(delta == down) {
						hasDown = true;
					}
				}
			}
			
			// Each condition fixes all four flags, so at most one branch runs. No neighbours gives
			// O; one gives Q; two opposite give I; two adjacent give L; three give T; four give X.
			// Rotations are 0, 90, 180 or 270 degrees about Y. If the matching prefab is
			// unassigned, nothing is spawned.
			GameObject newWallObject = null;
			
			if(prefabO && !hasLeft && !hasRight && !hasUp && !hasDown) {
				newWallObject = Instantiate(prefabO, transform.position, Quaternion.identity) as GameObject;
			}
			if(prefabQ && !hasLeft && hasRight && !hasUp && !hasDown) {
				newWallObject = Instantiate(prefabQ, transform.position, Quaternion.identity) as GameObject;
			}
			if(prefabQ && !hasLeft && !hasRight && !hasUp && hasDown) {
				newWallObject = Instantiate(prefabQ, transform.position, Quaternion.Euler(0f, 90f, 0f)) as GameObject;
			}
			if(prefabQ && hasLeft && !hasRight && !hasUp && !hasDown) {
				newWallObject = Instantiate(prefabQ, transform.position, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
			}
			if(prefabQ && !hasLeft && !hasRight && hasUp && !hasDown) {
				newWallObject = Instantiate(prefabQ, transform.position, Quaternion.Euler(0f, 270f, 0f)) as GameObject;
			}
			if(prefabI && hasLeft && hasRight && !hasUp && !hasDown) {
				newWallObject = Instantiate(prefabI, transform.position, Quaternion.identity) as GameObject;
			}
			if(prefabI && !hasLeft && !hasRight && hasUp && hasDown) {
				newWallObject = Instantiate(prefabI, transform.position, Quaternion.Euler(0f, 90f, 0f)) as GameObject;
			}
			if(prefabL && !hasLeft && hasRight && hasUp && !hasDown) {
				newWallObject = Instantiate(prefabL, transform.position, Quaternion.identity) as GameObject;
			}
			if(prefabL && !hasLeft && hasRight && !hasUp && hasDown) {
				newWallObject = Instantiate(prefabL, transform.position, Quaternion.Euler(0f, 90f, 0f)) as GameObject;
			}
			if(prefabL && hasLeft && !hasRight && !hasUp && hasDown) {
				newWallObject = Instantiate(prefabL, transform.position, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
			}
			if(prefabL && hasLeft && !hasRight && hasUp && !hasDown) {
				newWallObject = Instantiate(prefabL, transform.position, Quaternion.Euler(0f, 270f, 0f)) as GameObject;
			}
			if(prefabT && hasLeft && hasRight && hasUp && !hasDown) {
				newWallObject = Instantiate(prefabT, transform.position, Quaternion.identity) as GameObject;
			}
			if(prefabT && !hasLeft && hasRight && hasUp && hasDown) {
				newWallObject = Instantiate(prefabT, transform.position, Quaternion.Euler(0f, 90f, 0f)) as GameObject;
			}
			if(prefabT && hasLeft && hasRight && !hasUp && hasDown) {
				newWallObject = Instantiate(prefabT, transform.position, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
			}
			if(prefabT && hasLeft && !hasRight && hasUp && hasDown) {
				newWallObject = Instantiate(prefabT, transform.position, Quaternion.Euler(0f, 270f, 0f)) as GameObject;
			}
			if(prefabX && hasLeft && hasRight && hasUp && hasDown) {
				newWallObject = Instantiate(prefabX, transform.position, Quaternion.identity) as GameObject;
			}
			
			if(newWallObject) {
				// Parenting makes the piece a child, which Start's childCount check and
				// RefreshDynamicTile's loop rely on.
				newWallObject.transform.parent = transform;
			}
		}
		
		private void RefreshDynamicTile() {
			// Destroy takes effect at the end of the frame, so the old children still exist while
			// the new piece is added.
			foreach(Transform t in transform) {
				Destroy(t.gameObject);
			}
			Instantiate();
		}
	}
}
