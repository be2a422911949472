// Stand-in for Apex's world geometry: grids of square cells over the XZ plane (GridComponent, found through GridManager)
// and dynamic obstacles that make the cells under them unwalkable.
using System.Collections.Generic;
using UnityEngine;
using Apex.Common;

namespace Apex.WorldGeometry
{
    public interface IPositioned
    {
        Vector3 position { get; }
    }

    public class Cell : IPositioned
    {
        public readonly int matrixPosX, matrixPosZ;
        public Vector3 position { get; }
        public int cost;

        internal Cell(int x, int z, Vector3 position) { matrixPosX = x; matrixPosZ = z; this.position = position; }

        internal bool isWalkable => !DynamicObstacle.Blocks(position);
    }

    public interface IGrid
    {
        Cell GetNearestWalkableCell(Vector3 position, Vector3 from, bool requireWalkableFromPosition, int maxCellDistance, AttributeMask attributes);
        IEnumerable<Cell> GetCellRange(Vector3 center, float radius);
    }

    internal class CellGrid : IGrid
    {
        readonly Cell[,] cells;
        readonly Vector3 origin;
        readonly float cellSize;
        readonly int sizeX, sizeZ;

        public CellGrid(Vector3 origin, int sizeX, int sizeZ, float cellSize)
        {
            this.origin = origin; this.sizeX = sizeX; this.sizeZ = sizeZ; this.cellSize = cellSize;
            cells = new Cell[sizeX, sizeZ];
            for (int x = 0; x < sizeX; x++)
                for (int z = 0; z < sizeZ; z++)
                    cells[x, z] = new Cell(x, z, origin + new Vector3((x + 0.5f) * cellSize, 0, (z + 0.5f) * cellSize));
        }

        public bool Contains(Vector3 p) =>
            p.x >= origin.x && p.z >= origin.z && p.x <= origin.x + sizeX * cellSize && p.z <= origin.z + sizeZ * cellSize;

        // The cell under a position, clamped to the grid's edge.
        public Cell GetCell(Vector3 p) =>
            cells[Mathf.Clamp(Mathf.FloorToInt((p.x - origin.x) / cellSize), 0, sizeX - 1), Mathf.Clamp(Mathf.FloorToInt((p.z - origin.z) / cellSize), 0, sizeZ - 1)];

        // Searches rings of cells around the position's cell, nearest first, for one no obstacle covers.
        public Cell GetNearestWalkableCell(Vector3 position, Vector3 from, bool requireWalkableFromPosition, int maxCellDistance, AttributeMask attributes)
        {
            // This stub ignores from, requireWalkableFromPosition and attributes, so unlike Apex
            // it checks neither reachability from the given position nor attribute masks; it only
            // asks whether a dynamic obstacle covers a cell.
            var c = GetCell(position);
            int maxRing = Mathf.Min(maxCellDistance, Mathf.Max(sizeX, sizeZ));
            for (int r = 0; r <= maxRing; r++)
            {
                Cell best = null;
                float bestD = float.MaxValue;
                for (int x = c.matrixPosX - r; x <= c.matrixPosX + r; x++)
                    for (int z = c.matrixPosZ - r; z <= c.matrixPosZ + r; z++)
                    {
                        if (x < 0 || z < 0 || x >= sizeX || z >= sizeZ || (Mathf.Abs(x - c.matrixPosX) != r && Mathf.Abs(z - c.matrixPosZ) != r)) continue;
                        var cell = cells[x, z];
                        float d = (cell.position - position).sqrMagnitude;
                        if (d < bestD && cell.isWalkable) { best = cell; bestD = d; }
                    }
                if (best != null) return best;
            }
            return null;
        }

        public IEnumerable<Cell> GetCellRange(Vector3 center, float radius)
        {
            var lo = GetCell(center - new Vector3(radius, 0, radius));
            var hi = GetCell(center + new Vector3(radius, 0, radius));
            for (int x = lo.matrixPosX; x <= hi.matrixPosX; x++)
                for (int z = lo.matrixPosZ; z <= hi.matrixPosZ; z++)
                    yield return cells[x, z];
        }
    }

    public class GridManager
    {
        public static readonly GridManager instance = new GridManager();
        internal readonly List<GridComponent> grids = new List<GridComponent>();

        // The grid that covers the position, or null.
        public IGrid GetGrid(Vector3 position)
        {
            foreach (var g in grids)
                if (g && ((CellGrid)g.grid).Contains(position)) return g.grid;
            return null;
        }
    }

    // A grid whose corner lies at the object's position plus origin, sizeX by sizeZ cells of cellSize.
    public class GridComponent : MonoBehaviour
    {
        public Vector3 origin = Vector3.zero;
        public int sizeX = 44, sizeZ = 44;
        public float cellSize = 1f;
        CellGrid _grid;
        (Vector3, int, int, float) built;

        public IGrid grid
        {
            get
            {
                var key = (transform.position + origin, sizeX, sizeZ, cellSize);
                if (_grid == null || built != key) { _grid = new CellGrid(key.Item1, sizeX, sizeZ, cellSize); built = key; }
                return _grid;
            }
        }

        void OnEnable() => GridManager.instance.grids.Add(this);
        void OnDisable() => GridManager.instance.grids.Remove(this);
    }

    public interface IDynamicObstacle
    {
        void Toggle(bool active);
    }

    // Covers the cells under its BoxCollider (or, without one, the cell it stands on) while toggled on.
    public class DynamicObstacle : MonoBehaviour, IDynamicObstacle
    {
        static readonly List<DynamicObstacle> active = new List<DynamicObstacle>();
        /// <summary>
        /// velocityPredictionFactor is stored but never read in this stub, whereas Apex uses it to
        /// place the obstacle ahead along its velocity.
        /// </summary>
        public float velocityPredictionFactor = 1f;
        bool on = true;

        public void Toggle(bool active) => on = active;

        void OnEnable() => active.Add(this);
        void OnDisable() => active.Remove(this);

        internal static bool Blocks(Vector3 p)
        {
            foreach (var o in active)
            {
                if (!o || !o.on) continue;
                var box = o.GetComponent<BoxCollider>();
                Vector3 c = o.transform.position, half = new Vector3(0.5f, 0, 0.5f);
                if (box) { c += box.center; half = box.size * 0.5f; }
                if (Mathf.Abs(p.x - c.x) < half.x && Mathf.Abs(p.z - c.z) < half.z) return true;
            }
            return false;
        }
    }
}
