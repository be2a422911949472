// Stand-in for Apex's path finding and steering: a path request is answered with the straight line to the destination
// (through the grid's cells); the unit then walks it at its speed component's speed over game time and reports arrival
// on the message bus.
using System.Collections.Generic;
using UnityEngine;
using Apex.Common;
using Apex.Messages;
using Apex.PathFinding;
using Apex.Services;
using Apex.WorldGeometry;

namespace Apex.PathFinding
{
    public enum PathingStatus { Complete, NoRouteExists }

    public class Path
    {
        readonly List<IPositioned> points;
        internal Path(List<IPositioned> points) { this.points = points; }
        public int count => points.Count;
        public IPositioned PeekFront(int index) => points[index];
    }

    public class PathResult
    {
        public PathingStatus status;
        public Path path;
    }
}

namespace Apex.PathFinding.MoveCost
{
    // Cost of moving between positions when diagonal steps are allowed: straight steps cost cellMoveCost, diagonal ones √2 times that.
    public class DiagonalDistance
    {
        readonly int cellMoveCost, diagonalCost;

        public DiagonalDistance(int cellMoveCost)
        {
            this.cellMoveCost = cellMoveCost;
            diagonalCost = Mathf.RoundToInt(cellMoveCost * Mathf.Sqrt(2f));
        }

        public virtual int GetHeuristic(IPositioned current, IPositioned goal) => GetMoveCost(current, goal);

        public virtual int GetMoveCost(IPositioned current, IPositioned other)
        {
            int dx = Mathf.RoundToInt(Mathf.Abs(current.position.x - other.position.x));
            int dz = Mathf.RoundToInt(Mathf.Abs(current.position.z - other.position.z));
            return cellMoveCost * (dx + dz) + (diagonalCost - 2 * cellMoveCost) * Mathf.Min(dx, dz);
        }
    }
}

namespace Apex.Messages
{
    public class UnitNavigationEventMessage
    {
        public enum Event { DestinationReached, StoppedNoRouteExists }
        public GameObject entity;
        public Event eventCode;
    }

    public class UnitDeathMessage
    {
        public Component unit;
    }
}

namespace Apex.Steering
{
    public interface IMovable
    {
        void MoveTo(Vector3 position, bool append);
    }
}

namespace Apex.Steering.Components
{
    public class HumanoidSpeedComponent : MonoBehaviour
    {
        public float walkSpeed = 2f;
        public float runSpeed = 4f;
        public float preferredSpeed { get; private set; }

        void Awake() => Refresh();

        // Applies a change of walkSpeed/runSpeed to the speed the unit moves at.
        public void Refresh() => preferredSpeed = walkSpeed;
    }

    // A component that sees each path result before the unit follows it; returning true means it handled it (the unit does not follow).
    public abstract class SteerForPathResultProcessorComponent : MonoBehaviour
    {
        public abstract bool HandleResult(PathResult result, SteerForPathComponent steerer);
    }

    public class SteerForPathComponent : MonoBehaviour, IMovable
    {
        readonly List<Vector3> destinations = new List<Vector3>();
        bool requested;
        Path path;
        int next;

        public AttributeMask attributes { get { var u = GetComponent<IHaveAttributes>(); return u != null ? u.attributes : AttributeMask.None; } }

        public void MoveTo(Vector3 position, bool append)
        {
            if (!append) { Stop(); requested = true; }
            else if (path == null) requested = true;
            destinations.Add(position);
        }

        public void Stop()
        {
            destinations.Clear();
            requested = false;
            path = null;
        }

        void Update()
        {
            if (requested && destinations.Count > 0) Resolve();
            if (path == null) return;
            var speed = GetComponent<HumanoidSpeedComponent>();
            float step = (speed ? speed.preferredSpeed : 2f) * Time.deltaTime;
            Vector3 p = transform.position;
            while (path != null && step > 0)
            {
                Vector3 target = path.PeekFront(next).position;
                target.y = p.y;
                float d = Vector3.Distance(p, target);
                if (d > step) { p += (target - p) * (step / d); step = 0; }
                else
                {
                    p = target; step -= d;
                    if (++next >= path.count) Arrived();
                }
            }
            transform.position = p;
        }

        void Arrived()
        {
            path = null;
            destinations.RemoveAt(0);
            requested = destinations.Count > 0;
            if (!requested)
                GameServices.messageBus.Post(new UnitNavigationEventMessage { entity = gameObject, eventCode = UnitNavigationEventMessage.Event.DestinationReached });
        }

        // Answers the request for the first destination: the cells on the straight line there (from the next one), or no route when it lies off every grid.
        void Resolve()
        {
            requested = false;
            Vector3 from = transform.position, to = destinations[0];
            var grid = GridManager.instance.GetGrid(to) as CellGrid;
            var result = new PathResult { status = grid == null && GridManager.instance.grids.Count > 0 ? PathingStatus.NoRouteExists : PathingStatus.Complete };
            if (result.status == PathingStatus.Complete)
            {
                var points = new List<IPositioned>();
                if (grid != null)
                {
                    float length = Vector3.Distance(new Vector3(from.x, 0, from.z), new Vector3(to.x, 0, to.z));
                    for (float s = 0.5f; s < length; s += 0.5f)
                    {
                        var cell = grid.GetCell(Vector3.Lerp(from, to, s / length));
                        if (cell != grid.GetCell(from) && (points.Count == 0 || points[points.Count - 1] != cell)) points.Add(cell);
                    }
                    if (points.Count > 0 && points[points.Count - 1] == grid.GetCell(to)) points.RemoveAt(points.Count - 1);
                }
                points.Add(new Point(to));
                result.path = new Path(points);
            }
            foreach (var processor in GetComponents<SteerForPathResultProcessorComponent>())
                if (processor.enabled && processor.HandleResult(result, this)) return;
            if (result.status == PathingStatus.Complete) { path = result.path; next = 0; }
            else
            {
                Stop();
                GameServices.messageBus.Post(new UnitNavigationEventMessage { entity = gameObject, eventCode = UnitNavigationEventMessage.Event.StoppedNoRouteExists });
            }
        }

        class Point : IPositioned
        {
            public Point(Vector3 p) { position = p; }
            public Vector3 position { get; }
        }
    }
}
