/*
 * Gives Apex pathfinding diagonal-distance costs built from a per-cell move cost and keeps a Grid
 * reference; both overrides return the DiagonalDistance results unchanged.
 */
using UnityEngine;
using Apex.PathFinding.MoveCost;
using Apex.WorldGeometry;

public class GridMoveCost : DiagonalDistance {
    Grid grid;
    public GridMoveCost(int cellMoveCost, Grid grid) : base(cellMoveCost) {
        this.grid = grid;
    }
    public override int GetHeuristic(IPositioned current, IPositioned goal) {
        return base.GetHeuristic(current, goal);
    }

    public override int GetMoveCost(IPositioned current, IPositioned other) {
        return base.GetMoveCost(current, other);
    }
}
