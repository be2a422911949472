// Stand-in for NGUI's UIGrid: Reposition lays the active children out in order (by name when sorting is Alphabetic)
// at cellWidth/cellHeight steps, maxPerLine to a line (0 = one line); repositionNow does it on the next Update.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;

    void Start() => Reposition();

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform c in transform) if (c != null && c.gameObject.activeSelf) list.Add(c);
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }

    public void AddChild(Transform child)
    {
        if (child == null) return;
        child.parent = transform;
        Reposition();
    }

    public void Reposition()
    {
        var list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i, line = maxPerLine > 0 ? i / maxPerLine : 0;
            var t = list[i];
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * along, -line * cellHeight, t.localPosition.z)
                : new Vector3(cellWidth * line, -along * cellHeight, t.localPosition.z);
        }
    }
}
