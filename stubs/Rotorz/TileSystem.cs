// Stand-in for Rotorz Tile System (TileSystem, Brush, TileIndex, TileData): a grid of rows and columns of unit cells
// that keeps the tiles painted on it; draws nothing. Rows run down the system's local -Y axis and columns along +X,
// from the system's transform (as Rotorz lays them out). Painting or erasing outside the grid does nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Rotorz.Tile
{
	public class TileSystem : MonoBehaviour
	{
		public int rowCount;
		public int columnCount;

		readonly Dictionary<(int, int), TileData> tiles = new Dictionary<(int, int), TileData>();

		public bool InBounds(TileIndex index)
		{
			return index.row >= 0 && index.row < rowCount && index.column >= 0 && index.column < columnCount;
		}

		public TileIndex ClosestTileIndexFromWorld(Vector3 worldPosition)
		{
			Vector3 local = transform.InverseTransformPoint(worldPosition);
			TileIndex index;
			index.row = Mathf.Clamp(Mathf.FloorToInt(-local.y), 0, Mathf.Max(rowCount - 1, 0));
			index.column = Mathf.Clamp(Mathf.FloorToInt(local.x), 0, Mathf.Max(columnCount - 1, 0));
			return index;
		}

		public TileData GetTile(TileIndex index)
		{
			TileData tile;
			return tiles.TryGetValue((index.row, index.column), out tile) ? tile : null;
		}

		internal TileData SetTile(TileIndex index, TileData tile)
		{
			if (!InBounds(index)) return null;
			tiles[(index.row, index.column)] = tile;
			return tile;
		}

		public void EraseTile(TileIndex index) { tiles.Remove((index.row, index.column)); }

		public void EraseAllTiles() { tiles.Clear(); }

		// Rotorz re-picks the look of the neighbouring tiles here; with nothing drawn there is nothing to change.
		public void RefreshSurroundingTiles(TileIndex index) { }
	}

	public class Brush : ScriptableObject
	{
		public TileData Paint(TileSystem system, TileIndex index)
		{
			return system.SetTile(index, new TileData { brush = this });
		}
	}

	public struct TileIndex
	{
		public int row;
		public int column;
	}

	public class TileData
	{
		public Brush brush;
	}
}
