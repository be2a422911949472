// Stand-in for Apex's input: the selection rectangle and the controller that selects the registered selectable units
// whose screen positions fall inside a rectangle (or near a point).
using UnityEngine;
using Apex.Services;
using Apex.Units;

namespace Apex.Input
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class InputReceiverAttribute : System.Attribute { }

    public class SelectionRectangleComponent : MonoBehaviour
    {
        public float minSize = 5f;
        public bool selecting { get; private set; }

        public void StartSelect() => selecting = true;
        public void EndSelect() => selecting = false;

        public bool HasSelection(Vector3 startScreen, Vector3 endScreen) =>
            Mathf.Abs(endScreen.x - startScreen.x) >= minSize && Mathf.Abs(endScreen.y - startScreen.y) >= minSize;
    }

    public class InputController
    {
        const float pickRadius = 32f;

        static bool InRect(ISelectable s, Vector3 a, Vector3 b, Camera cam)
        {
            Vector3 p = cam.WorldToScreenPoint(s.position);
            return p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y);
        }

        static ISelectable[] Units() =>
            GameServices.gameStateManager.selectables.FindAll(s => !(s is Object o && o == null)).ToArray();

        public void SelectUnitRange(Vector3 startScreen, Vector3 endScreen, bool append)
        {
            var cam = Camera.main;
            foreach (var s in Units())
            {
                s.MarkSelectPending(false);
                bool inside = cam != null && InRect(s, startScreen, endScreen, cam);
                if (inside || !append) s.selected = inside;
            }
        }

        public void SelectUnitRangeTentative(Vector3 startScreen, Vector3 endScreen, bool append)
        {
            var cam = Camera.main;
            foreach (var s in Units())
                s.MarkSelectPending(cam != null && (InRect(s, startScreen, endScreen, cam) || append && s.selected));
        }

        // Selects the unit drawn nearest the screen point (within pickRadius pixels).
        public void SelectUnit(Vector3 screenPos, bool append)
        {
            var cam = Camera.main;
            ISelectable pick = null;
            float best = pickRadius;
            foreach (var s in Units())
            {
                if (cam == null) break;
                Vector3 p = cam.WorldToScreenPoint(s.position);
                float d = new Vector2(p.x - screenPos.x, p.y - screenPos.y).magnitude;
                if (d <= best) { best = d; pick = s; }
            }
            foreach (var s in Units())
            {
                s.MarkSelectPending(false);
                if (s == pick) s.selected = append ? !s.selected : true;
                else if (!append) s.selected = false;
            }
        }
    }
}
